using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    private Transform mainCamera;

    void Awake()
    {
        // Caching the main camera to avoid the expensive Camera.main lookup every frame.
        mainCamera = Camera.main.transform;
    }

    void Update()
    {
        // Use the cached main camera reference to keep the text facing the camera: its forward
        // axis points away from the camera, so the readable side is the one the camera sees.
        transform.rotation = Quaternion.LookRotation(transform.position - mainCamera.position);
    }
}
