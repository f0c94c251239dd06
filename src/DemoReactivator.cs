/*
 * Every TimeDelayToReactivate seconds, starting at once, switches this object and its active
 * descendants off and on again, so their disable and enable callbacks run again.
 */
using UnityEngine;

public class DemoReactivator : MonoBehaviour
{

    public float TimeDelayToReactivate = 3f;

    void Start()
    {
        // The repeat rate is read only here, so changing the field later has no effect.
        InvokeRepeating("Reactivate", 0f, TimeDelayToReactivate);
    }

    void Reactivate()
    {
        Transform[] CurrentTransforms = GetComponentsInChildren<Transform>();
        foreach (Transform child in CurrentTransforms)
        {
            child.gameObject.SetActive(false);
            child.gameObject.SetActive(true);
        }
    }
}
