/*
 * Rotates this transform from mouse movement, relative to its rotation at Start. Pitch, held in
 * rotationX and driven by vertical mouse motion, is clamped to ±80 degrees. Yaw, held in rotationY
 * and driven by horizontal motion, stays within ±360.
 */
using UnityEngine;

public class MouseLook : MonoBehaviour
{
    private Quaternion originalRotation = Quaternion.identity;
    public bool lookX = true;
    public bool lookY = true;
    public bool invert;
    private float rotationX = 0f;
    private float rotationY = 0f;

    void Start()
    {
        originalRotation = transform.localRotation;
    }

    void Update()
    {
        var mouseDelta = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        // Invert flips both axes, not only the vertical one.
        mouseDelta *= (invert ? -1 : 1);
        // Each unit of mouse delta turns mouseSensitivity × 2 degrees scaled by timeScale:
        // sensitivity 1 and delta 1 give 2 degrees, and a timeScale of 0 stops looking.
        if (lookX)
            rotationX = rotationX + mouseDelta.y * Options.mouseSensitivity * 20f * 0.1f * Time.timeScale;
        if (lookY)
            rotationY = rotationY - mouseDelta.x * Options.mouseSensitivity * 20f * 0.1f * Time.timeScale;
        rotationX = ClampAngle(rotationX, -80, 80);
        rotationY = ClampAngle(rotationY, -360, 360);
        Quaternion xQuaternion = Quaternion.AngleAxis(rotationX, Vector3.right);
        Quaternion yQuaternion = Quaternion.AngleAxis(rotationY, Vector3.up);
        // Yaw is applied before pitch, so pitch turns about the already-yawed right axis and no
        // roll appears.
        transform.localRotation = originalRotation * yQuaternion * xQuaternion;
    }

    public float ClampAngle(float angle, float min, float max)
    {
        // The remainder keeps the sign, so 370 becomes 10 and -370 becomes -10 before the clamp to
        // min and max.
        angle = angle % 360;
        if ((angle >= -360F) && (angle <= 360F))
        {
            if (angle < -360F)
            {
                angle += 360F;
            }
            if (angle > 360F)
            {
                angle -= 360F;
            }
        }
        return Mathf.Clamp(angle, min, max);
    }
}
