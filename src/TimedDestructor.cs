/*
 * Removes its GameObject a set time after it is enabled. It sits disabled on objects such as a
 * zombie, whose Kill enables it; it then counts game time and, after delay seconds, raises
 * onDestroy and destroys the object.
 */
using UnityEngine;

public class TimedDestructor : MonoBehaviour
{
    public delegate void OnDestroyEvent();

    /// <summary>
    /// Seconds of game time between being enabled and the removal.
    /// </summary>
    public float delay = 10;

    public event OnDestroyEvent onDestroy;

    private float timer;

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= delay)
        {
            // Disabled first so the event and the removal happen once.
            enabled = false;
            if (onDestroy != null) onDestroy();
            Destroy(gameObject);
        }
    }
}
