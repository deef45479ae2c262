/*
 * A networked projectile that damages whatever ship or monster it hits and writes the outcome to
 * both the target's and the shooter's logs. The spawner calls SetDamage to store base damage and
 * the shooter's name in networked state. Unity collision and trigger callbacks both route into
 * HandleCollision, which checks each of three damageable components in turn. The first hit
 * schedules the laser's despawn half a second later.
 */
using Fusion;
using System.Collections;
using UnityEngine;
using UnityEngine.UIElements;

public class Laser : NetworkBehaviour
{
    [Networked] public float damage { get; set; }
    /// <summary>
    /// The shooter is identified only by name; HandleCollision compares it with GameObject names
    /// both to skip self-hits and to find the shooter.
    /// </summary>
    [Networked] public NetworkString<_32> shooterName { get; set; }
    [Networked] public bool hasHit { get; set; }

    /// <summary>
    /// Until this runs, damage keeps its default of 0, so a hit deals only the random bonus.
    /// </summary>
    public void SetDamage(float damageValue, string shooter)
    {
        damage = damageValue;
        shooterName = shooter;
        Debug.Log($"Laser set with damage: {damage}, Shooter: {shooterName}");
    }

    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("OnCollisionEnter with: " + collision.gameObject.name);
        HandleCollision(collision.gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("OnTriggerEnter with: " + other.gameObject.name);
        HandleCollision(other.gameObject);
    }

    private void HandleCollision(GameObject other)
    {
        // A laser that has hit already does nothing more; one touching the object named after its
        // shooter does nothing and is not despawned.
        if (hasHit || other.name == shooterName.ToString())
        {
           
            return;
        }

        SpaceshipController player = other.GetComponent<SpaceshipController>();
        if (player != null)
        {

            // Unity's float Random.Range includes both ends, so with damage 20 the hit deals 21 to
            // 30.
            float randomValue = Random.Range(1f, 10f);  // Generate a random value between 1 and 10
            float result = damage + randomValue;
         
            // Damage is applied before the health check below, so health there already reflects
            // this hit.
            player.TakeDamage(result, shooterName.ToString());
            GameObject shooter = GameObject.Find(shooterName.ToString());
            if (shooter != null)
            {
                SpaceshipController spaceship = shooter.GetComponent<SpaceshipController>();
                if (spaceship != null)
                {
                    // Health of zero or less after this hit counts as a kill; otherwise both sides
                    // log the amount dealt.
                    if (player.health <= 0)
                    {
                        player.AddLog($" \r\n  Our Spaceship Destroyed by {shooterName}");
                                   
                        spaceship.AddLog($" \r\n " + player.NetworkPlayerName + " Spaceship Destroy ");
                    }
                    else
                    {
                        // :F1 prints one decimal place, so 25.37 shows as 25.4.
                        player.AddLog($" \r\n  Our Spaceship Hitted by {shooterName} Deal {result :F1}");

                        spaceship.AddLog($" \r\n {player.NetworkPlayerName} Take {result :F1} ");
                    }

                }
                else
                {
                    Debug.LogError("Shooter's SpaceshipController component not found!");
                }
            }
            else
            {
                Debug.LogError("Shooter GameObject not found!");
            }

            hasHit = true;
            // Despawn is delayed 0.5 s, so the laser object stays in the scene for that time after
            // a hit.
            StartCoroutine(DespawnAfterDelay(0.5f));
        }


        // The three target checks are separate ifs, not else-ifs, so an object with more than one
        // of these components is damaged once per component. An object with none is ignored and
        // the laser is not despawned.
        StoneMonster stoneMonster = other.GetComponent<StoneMonster>();
        if (stoneMonster != null)
        {

            float randomValue = Random.Range(1f, 10f);  // Generate a random value between 1 and 10
            float result = damage + randomValue;

            stoneMonster.TakeDamage(result, shooterName.ToString());
            GameObject shooter = GameObject.Find(shooterName.ToString());
            if (shooter != null)
            {
                SpaceshipController spaceship = shooter.GetComponent<SpaceshipController>();
                if (spaceship != null)
                {

                    // Same kill test as for ships, using the monster's health after TakeDamage.
                    if (stoneMonster.health <= 0)
                    {
                        stoneMonster.AddLog($" \r\n  Our monster Destroyed by {shooterName}");

                        spaceship.AddLog($" \r\n "+stoneMonster.monsterName+" monster Destroy ");
                    }
                    else
                    {
                        stoneMonster.AddLog($" \r\n  Our monster Hitted by {shooterName} Deal {result :F1}");

                        spaceship.AddLog($" \r\n {stoneMonster.monsterName} Take {result :F1} ");
                    }

                }
                else
                {
                    Debug.Log("Shooter's SpaceshipController component not found!");
                }
            }
            else
            {
                Debug.Log("Shooter GameObject not found!");
            }

            hasHit = true;
            StartCoroutine(DespawnAfterDelay(0.5f));
        }


        SpaceshipMonster spaceshipMonster = other.GetComponent<SpaceshipMonster>();
        if (spaceshipMonster != null)
        {

            float randomValue = Random.Range(1f, 10f);  // Generate a random value between 1 and 10
            float result = damage + randomValue;

            spaceshipMonster.TakeDamage(result, shooterName.ToString());
            GameObject shooter = GameObject.Find(shooterName.ToString());
            if (shooter != null)
            {
                SpaceshipController spaceship = shooter.GetComponent<SpaceshipController>();
                if (spaceship != null)
                {

                    if (spaceshipMonster.health <= 0)
                    {
                        spaceshipMonster.AddLog($" \r\n  Our monster Destroyed by {shooterName}");

                        spaceship.AddLog($" \r\n " + spaceshipMonster.monsterName + " monster Destroy ");
                    }
                    else
                    {
                        spaceshipMonster.AddLog($" \r\n  Our monster Hitted by {shooterName} Deal {result :F1}");

                        spaceship.AddLog($" \r\n {spaceshipMonster.monsterName} Take {result :F1} ");
                    }

                }
                else
                {
                    Debug.Log("Shooter's SpaceshipController component not found!");
                }
            }
            else
            {
                Debug.Log("Shooter GameObject not found!");
            }

            hasHit = true;
            StartCoroutine(DespawnAfterDelay(0.5f));
        }
    }

    private IEnumerator DespawnAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Skips the despawn when the network object is already gone by the time the delay ends.
        if (Object != null)
        { 
            Runner.Despawn(Object);
        }
    }
}
