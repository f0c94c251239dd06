/*
 * Camera behaviour whose Start, FixedUpdate and Update do nothing.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private void Start()
    {
        
    }

    void FixedUpdate()
    {
       
    }

    void Update()
    {
        
    }
}
