/*
 * A long-lived beam that damages everything inside its trigger volume once per damageInterval
 * until lifetime runs out. Trigger enter and exit keep a list of the colliders currently inside.
 * Update counts time and sweeps that list, and each collider receives a freshly randomized amount
 * applied to any ship or monster component it carries. Start schedules the despawn, so the beam
 * removes itself even if SetDamage is never called.
 */
using Fusion;
using UnityEngine;
using System.Collections.Generic;

public class LaserForSerBigMagic : NetworkBehaviour
{
    public float damageAmount = 1000f;
    public float damageInterval = 1f;
    public float lifetime = 10f;
    public string shooterName = "LaserForSerBigMagic";
    public Collider laserCollider;

    private float timeSinceLastDamage = 0f;
    private List<Collider> objectsInLaser = new List<Collider>();

    private void Start()
    {
        Invoke(nameof(DespawnLaser), lifetime);
    }

    public void SetDamage(float damageValue, string shooter)
    {
        // Adds to the current amount rather than replacing it: with the default 1000,
        // SetDamage(50, ...) gives 1050, and a second call gives 1100.
        damageAmount = damageValue + damageAmount;
        shooterName = shooter;
        Debug.Log($"Laser set with damage: {damageAmount}, Shooter: {shooterName}");
    }

    private void Update()
    {
        timeSinceLastDamage += Time.deltaTime;

        if (timeSinceLastDamage >= damageInterval)
        {
            ApplyDamageToAllInLaser();
            // The timer is reset to zero rather than reduced by the interval, so any time past the
            // interval is dropped.
            timeSinceLastDamage = 0f;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The Contains check keeps each collider listed once, so it is damaged once per tick.
        if (!objectsInLaser.Contains(other))
        {
            objectsInLaser.Add(other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (objectsInLaser.Contains(other))
        {
            objectsInLaser.Remove(other);
        }
    }

    private void ApplyDamageToAllInLaser()
    {
        // A collider destroyed inside the beam gets no trigger exit, so it is dropped here.
        objectsInLaser.RemoveAll(other => other == null);
        foreach (Collider other in objectsInLaser)
        {
            ApplyDamage(other);
        }
    }

    private void ApplyDamage(Collider other)
    {
        // Skip the shooter
        if (other.name == shooterName)
        {
            Debug.Log($"[Laser] Skipping damage to shooter: {shooterName}");
            return;
        }

        // Generate a random damage value within ±200
        float randomizedDamage = damageAmount + Random.Range(-200f, 200f);
        Debug.Log($"[Laser] Applying randomized damage: {randomizedDamage} to {other.name}.");

        // Apply damage to SpaceshipController
        SpaceshipController player = other.GetComponent<SpaceshipController>();
        if (player != null)
        {
            bool damageApplied = player.TakeDamage(randomizedDamage, shooterName);
            Debug.Log($"[Laser] Damage applied to {other.name}: {damageApplied}, Amount: {randomizedDamage}");
        }

        // Apply damage to StoneMonster
        StoneMonster stonemonster = other.GetComponent<StoneMonster>();
        if (stonemonster != null)
        {
            bool damageApplied = stonemonster.TakeDamage(randomizedDamage, shooterName);
            Debug.Log($"[Laser] Damage applied to {other.name}: {damageApplied}, Amount: {randomizedDamage}");
        }

        // Apply damage to SpaceshipMonster
        SpaceshipMonster spaceshipMonster = other.GetComponent<SpaceshipMonster>();
        if (spaceshipMonster != null)
        {
            bool damageApplied = spaceshipMonster.TakeDamage(randomizedDamage, shooterName);
            Debug.Log($"[Laser] Damage applied to {other.name}: {damageApplied}, Amount: {randomizedDamage}");
        }
    }

    private void DespawnLaser()
    {
        Runner.Despawn(Object);
    }
}
