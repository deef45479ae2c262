/*
 * Thrusts the ship forward while Space is held, on the state-authority peer only, logging position
 * and velocity every physics step.
 */
using Fusion;
using UnityEngine;

public class Spaceship : NetworkBehaviour
{
    [SerializeField] private float forceMagnitude = 10f;
    private Rigidbody rb;
    private Vector3 previousPosition;
    private Vector3 previousVelocity;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        if (rb == null)
        {
            Debug.LogError("Rigidbody component not found on " + gameObject.name);
            return;
        }

        // Interpolation smooths the rendered motion between physics steps.
        rb.interpolation = RigidbodyInterpolation.Interpolate;

        previousPosition = transform.position;
        previousVelocity = rb.velocity;
    }

    private void FixedUpdate()
    {
        // Input is read locally through Unity's Input class, so only a key press on the
        // state-authority machine moves the ship.
        if (Object.HasStateAuthority)
        {
            if (Input.GetKey(KeyCode.Space))
            {
                Vector3 forceDirection = transform.forward;
                ApplyForce(forceDirection, forceMagnitude);
            }

            Debug.Log($"Position: {transform.position}, Velocity: {rb.velocity}");
        }
    }

    private void ApplyForce(Vector3 direction, float magnitude)
    {
        if (rb != null)
        {
            // Acceleration mode ignores mass: each step adds magnitude times the fixed timestep,
            // so 10 at a 0.02 step gives 0.2 units per second.
            rb.AddForce(direction * magnitude, ForceMode.Acceleration);
            Debug.Log($"Applied Force: {direction * magnitude}, New Velocity: {rb.velocity}");
        }
        else
        {
            Debug.LogError("Rigidbody is not assigned. Cannot apply force.");
        }
    }
}
