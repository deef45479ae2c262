/*
 * Deals area damage from a networked explosion for explosionDuration seconds, then despawns it.
 * Update fires a damage pulse on the first frame and then roughly once per damageInterval. Each
 * pulse gathers colliders in a sphere of the given radius and gives every one with a NetworkObject
 * a damage amount from its distance band plus a random bonus. ApplyDamage passes that amount and
 * shooterName to any spaceship or monster component found on the collider.
 */
using Fusion;
using UnityEngine;

public class NuclearExplosion : NetworkBehaviour
{
    public string shooterName;
    public float explosionDuration = 5f; // Duration of the explosion in seconds
    public float radius = 2000f; // Explosion radius

    public int damageCloseRange = 500; // Damage applied near the explosion
    public int damageMidRange = 200; // Damage applied mid-range
    public int damageFarRange = 50; // Damage applied at the edge of the radius

    private float elapsedTime = 0f; // Tracks how long the explosion has existed
    private float damageInterval = 1f;
    /// <summary>
    /// Starts at zero, so the first Update already meets the threshold and damages at once. Each
    /// pulse then advances the threshold by one interval.
    /// </summary>
    private float nextDamageTime = 0f;

    private void Start()
    {
        Debug.Log($"[NuclearExplosion] Script started on: {gameObject.name}");
    }

    void Update()
    {
        if (elapsedTime < explosionDuration)
        {
            elapsedTime += Time.deltaTime;

            if (elapsedTime >= nextDamageTime)
            {
                ApplyDamageByDistance(transform.position);
                nextDamageTime += damageInterval;
            }
        }
        else
        {
            Debug.Log($"[NuclearExplosion] Explosion ended after {explosionDuration} seconds.");
            // Once the duration has passed, no further pulses run and the object despawns itself.
            Runner.Despawn(Object);
        }
    }

    void ApplyDamageByDistance(Vector3 explosionPosition)
    {
        // Find objects in a radius around the explosion position
        Collider[] colliders = Physics.OverlapSphere(explosionPosition, radius);
        Debug.Log($"[Explosion] Found {colliders.Length} objects within radius {radius}");

        foreach (Collider comp in colliders)
        {
            NetworkObject networkObject = comp.GetComponent<NetworkObject>();

            if (networkObject != null)
            {
                float distance = Vector3.Distance(comp.transform.position, explosionPosition);
                // The bonus shrinks toward the edge. At distance 300 with radius 2000, it lies
                // between 0 and 1700, giving a close-range total between 500 and 2200 after
                // truncation to int.
                float randomValue = Random.Range(0, radius - distance); // Random value between 0 and the distance left to the radius's edge
                int damageAmount = 0;

                // The band limits of 500, 1000 and 2000 are fixed and do not follow the radius
                // field.
                if (distance <= 500)
                {
                    damageAmount = (int)(damageCloseRange + randomValue);
                }
                else if (distance <= 1000)
                {
                    damageAmount = (int)(damageMidRange + randomValue);
                }
                else if (distance <= 2000)
                {
                    damageAmount = (int)(damageFarRange + randomValue);
                }

                // Apply damage if within range
                if (damageAmount > 0)
                {
                    ApplyDamage(comp, damageAmount, explosionPosition, distance);
                }
            }
        }
    }

    void ApplyDamage(Collider hit, int damageAmount, Vector3 explosionPosition, float distance)
    {
        Debug.Log($"[Damage] Applying {damageAmount} to {hit.name} at {explosionPosition}, Distance: {distance}");

        // Check if it's a spaceship
        SpaceshipController spaceship = hit.GetComponent<SpaceshipController>();
        // These checks are independent, so a collider carrying several of these components is
        // damaged once by each.
        if (spaceship != null)
        {
            bool isDamageApplied = spaceship.TakeDamage(damageAmount,shooterName);
            Debug.Log($"[Damage] {isDamageApplied} applied to {hit.name}, Amount: {damageAmount}");
        }

        // Check if it's a StoneMonster
        StoneMonster stoneMonster = hit.GetComponent<StoneMonster>();
        if(stoneMonster != null)
        {
            bool isDamageApplied = stoneMonster.TakeDamage(damageAmount, shooterName);
            Debug.Log($"[Damage] {isDamageApplied} applied to {hit.name}, Amount: {damageAmount}");
        }

        // Check if it's a SpaceshipMonster
        SpaceshipMonster spaceshipMonster = hit.GetComponent<SpaceshipMonster>();
        if (spaceshipMonster != null)
        {
            bool isDamageApplied = spaceshipMonster.TakeDamage(damageAmount, shooterName);
            Debug.Log($"[Damage] {isDamageApplied} applied to {hit.name}, Amount: {damageAmount}");
        }
    }
}
