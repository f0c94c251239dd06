/*
 * Rotates a UI image to point toward where damage came from relative to the player's facing, and
 * fades it out until fully transparent, then destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageIndicator : MonoBehaviour
{
    private Transform playerTransform;
    private Vector3 target;
    private Image image;

    void Start()
    {
        image = GetComponent<Image>();
    }

    void UpdateAngle()
    {
        if (image == null)
            image = GetComponent<Image>();

        // Yaw of the rotation from the stored direction to the player's forward, mapped into -180
        // to 180 and applied as the image's Z roll offset by 180.
        float ang = Quaternion.FromToRotation(target, playerTransform.transform.forward).eulerAngles.y;
        if (ang > 180) ang -= 360;
        Vector3 a = image.transform.eulerAngles;
        image.transform.rotation = Quaternion.Euler(a.x, a.y, ang - 180f);
    }

    private void Update()
    {
        UpdateAngle();

        // Alpha falls 0.5 per second, so a fully opaque indicator lasts about two seconds.
        if (image.color.a > 0)
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - Time.deltaTime * 0.5f);
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Must run before the first Update, which reads playerTransform; stores the given transform's
    /// forward direction at call time, not its position.
    /// </summary>
    public void SetTarget(Transform value, Transform player)
    {
        playerTransform = player;
        target = value.forward;
        UpdateAngle();
    }
}
