/*
 * Spins its object continuously at fixed per-axis degrees per second, independent of frame rate.
 */
using Fusion;
using UnityEngine;
using UnityEngine.UI;

public class RotateObject:MonoBehaviour
{
    Vector3 rotationSpeed = new Vector3(10f, 20f, 5f);

    private void Update()
    {
        transform.Rotate(rotationSpeed * Time.deltaTime);
    }
}
