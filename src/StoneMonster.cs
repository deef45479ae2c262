/*
 * Runs a networked chase-and-shoot enemy: every frame it targets the closest "Player"-tagged
 * object, closes in while that object is within detectionRange, and shoots once it is within
 * attackRange and attackCooldown has passed. It starts at full health, turns only about the
 * vertical axis, grows its lasers with level and drops coins in pairs, with more pairs at higher
 * levels. Shots and coin drops are RPCs that the state authority runs alone. TakeDamage despawns
 * the object one second after health reaches zero.
 */
using Fusion;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI; // Make sure this is included for UI Image component

public class StoneMonster : NetworkBehaviour
{
    /// <summary>
    /// Networked value; Start raises it to MaxHealth, and only TakeDamage lowers it after that.
    /// </summary>
    [Networked]
    public float health { get; set; } = 100f;


    public float detectionRange = 10f;
    public float attackRange = 2f;
    public float moveSpeed = 3.5f;
    public float attackCooldown = 2f;
    private Transform closestSpaceship;

    private bool SendDetectedLog = false;

    private bool isFollowing = false;
    private bool isAttacking = false;
    private float lastAttackTime = 0f;
    private float lastShotTime = 0f;

    public float MaxHealth; // Store the maximum health of the monster

    public string monsterName = "StoneMonster"; // Default name
    public Image healthBarFill; // Reference to the UI Image component used as health bar fill

  
    /// <summary>
    /// Adds to move and turn speed, scales laser size, damage and speed, and sets how many coins
    /// drop; clips play only while it is 10 or less.
    /// </summary>
    public float LVL = 1f;


    private Animation anim;
    public const string IDLE = "Anim_Idle";
    public const string RUN = "Anim_Run";
    public const string ATTACK = "Anim_Attack";
    public const string DAMAGE = "Anim_Damage";
    public const string DEATH = "Anim_Death";

    public Transform laserSpawnPoint; // Reference to monster's laser spawn point

    public GameObject laserPrefab; // Reference to the laser prefab to be fired by the monster


    public GameObject coinPrefab; // Reference to the coin prefab dropped by the monster

    // Define a TextMeshPro component for monster name and health
    public TextMeshPro nameText;
    public TextMeshPro healthText;

    void Start()
    {
        // Cached once for the CrossFade calls, which run only while LVL is 10 or less.
        anim = GetComponent<Animation>();

        MaxHealth = health + (10f * LVL); // Set max health based on initial health
        // Health is raised to the full maximum, so with LVL 1 both are 110 and the bar starts
        // full.
        health = MaxHealth;
        
        UpdateUI();
    }
    public void AddLog(string log)
    {
        Debug.Log(log);
    }

    void Update()
    {       

        // Repeated every frame, so the monster always chases whichever player ship is currently
        // nearest.
        FindClosestSpaceship();

        if (closestSpaceship != null)
        {
            float distance = Vector3.Distance(transform.position, closestSpaceship.position);

            if (distance <= detectionRange)
            {
                FollowSpaceship();

                // A shot needs both range and cooldown: with attackCooldown 2, a shot at 5.0 s
                // blocks the next until 7.0 s, even if the target stays in range.
                if (distance <= attackRange && Time.time >= lastAttackTime + attackCooldown)
                {
                    AttackSpaceship();
                    lastAttackTime = Time.time;
                }
              
            }
            else
            {
                StopFollowingSpaceship();
            }
        }
        else
        {
            StopFollowingSpaceship();
        }

        UpdateUI();
    }

    private void FindClosestSpaceship()
    {
        GameObject[] spaceships = GameObject.FindGameObjectsWithTag("Player");
        float closestDistance = Mathf.Infinity;

        // Reset each scan, so when no tagged object exists the monster drops its target.
        closestSpaceship = null;

        foreach (GameObject spaceship in spaceships)
        {
            float distance = Vector3.Distance(transform.position, spaceship.transform.position);

            // Strict less-than keeps the earlier object on an exact distance tie.
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestSpaceship = spaceship.transform;
            }
        }
    }
    private void FollowSpaceship()
    {
        if (closestSpaceship == null)
            return;
        isFollowing = true;

        // Move the StoneMonster towards the closest spaceship
        Vector3 newPosition = Vector3.MoveTowards(transform.position, closestSpaceship.position, (moveSpeed + LVL) * Time.deltaTime);
        // The position is sent first with the rotation left from the previous frame; the turn
        // below goes out in a second Teleport.
        GetComponent<NetworkTransform>().Teleport(newPosition, transform.rotation);

        // Rotate the StoneMonster to face the player
        Vector3 lookDirection = (closestSpaceship.position - transform.position);
        lookDirection.y = 0f; // Lock the monster's rotation around the Y-axis
        // Flattening y keeps the monster upright when the target is above or below it; a target
        // straight overhead leaves a zero vector, and the turn is skipped.
        if (lookDirection != Vector3.zero)
        {
            Quaternion lookRotation = Quaternion.LookRotation(lookDirection);
            // Turn speed scales with moveSpeed + LVL; at 3.5 and LVL 1 the fraction is 4.5 ×
            // deltaTime, and Slerp clamps it at 1.
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * (moveSpeed + LVL));
            GetComponent<NetworkTransform>().Teleport(transform.position, transform.rotation);
        }

        SpaceshipController spaceshipController = closestSpaceship.GetComponent<SpaceshipController>();
        if (spaceshipController != null)
        {
            // The detection message is sent once per pursuit; StopFollowingSpaceship clears the
            // flag.
            if (!SendDetectedLog)
            {
                spaceshipController.AddLog(" \r\n Monster Detected Our Spaceship");

            }
            SendDetectedLog = true;
        }

    }

    private void StopFollowingSpaceship()
    {
        if (isFollowing)
        {
            SendDetectedLog = false;

            if (LVL <= 10) // for performance issue, due to build has a limit of 150 networkobj/player, i set 'attacked anim' max to LVL10. LVL10+ will be just a 'cube that runff'
            {
                anim.CrossFade(IDLE);
            }


            
            isFollowing = false; // Set the flag to false when stopping the pursuit
           
        }
    }

    private void AttackSpaceship()
    {
        // Sending is limited to the state authority, and the call runs there alone.
        RPC_FireLaser();

        if (LVL <= 10) // for performance issue, due to build has a limit of 150 networkobj/player, i set 'attacked anim' max to LVL10. LVL10+ will be just a 'cube that runff'
        {
            anim.CrossFade(ATTACK);
        }

        isAttacking = true;
        Debug.Log("StoneMonster is attacking the spaceship!");
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    private void RPC_FireLaser()
    {
        if (laserPrefab == null || laserSpawnPoint == null)
            return;


        // With LVL 3 the laser is scaled to 4, deals 15 damage credited to "Stone Monster LVL3",
        // and flies at 56 units per second.
        float levelMonster = LVL;

        // Spawn the laser instance at the spawnpoint position and rotation
        NetworkObject laserInstance = Runner.Spawn(laserPrefab, laserSpawnPoint.position, laserSpawnPoint.rotation, Object.InputAuthority);

        if (laserInstance != null)
        {
            Rigidbody laserRigidbody = laserInstance.GetComponent<Rigidbody>();
            Laser laserScript = laserInstance.GetComponent<Laser>();



            // Change the size of the laser instance
            Vector3 newSize = new Vector3(1f + levelMonster, 1f + levelMonster, 1f + levelMonster);
            // Uniform scale that replaces the prefab's own scale rather than multiplying it.
            laserInstance.transform.localScale = newSize;

            // Calculate damage based on monster's level
            if (laserScript != null)
            {
                laserScript.SetDamage(levelMonster * 5f, "Stone Monster LVL" + levelMonster);
            }

            if (laserRigidbody != null)
            {
                laserRigidbody.velocity = laserSpawnPoint.forward * (50f + (levelMonster*2)); // Adjust the laser speed as needed
            }
        }

      
    }


    /// <summary>
    /// Spawns one coin at the laser spawn point with this monster's input authority.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    private void RPC_Coin()
    {
        // Spawn a coin at the spawnpoint position and rotation
        Runner.Spawn(coinPrefab, laserSpawnPoint.position, laserSpawnPoint.rotation, Object.InputAuthority);
       
    }

    private void UpdateUI()
    {
        if (nameText != null)
        {
            nameText.text = monsterName;
        }

        if (healthText != null)
        {
            // One decimal place, e.g. 42.0.
            healthText.text = $"{health:F1}";
        }

        // Fill is current over max health: 33 of 110 gives 0.3.
        float healthPercentage = health / MaxHealth;
        healthBarFill.fillAmount = healthPercentage;
    }

    /// <summary>
    /// Subtracts the hit, updates the bar, and returns true when health ends at or below zero;
    /// shooterName is not read here.
    /// </summary>
    public bool TakeDamage(float damageAmount, string shooterName)
    {
        if (health <= 0)
        {
            return true;
        }
        health -= damageAmount;
        UpdateHealthBar();

        // Only the hit that takes health to zero or below enters this branch; a later hit during
        // the despawn delay returns above, so coins drop once and one despawn starts.
        if (health <= 0)
        {
            // One loop per ten whole levels, at least one, with two coins each: LVL 5 gives 2
            // coins, LVL 25 gives 4.
            int coinPairs = Mathf.Max(1, (int)(LVL / 10));
            for (int i = 0; i < coinPairs; i++)
            {
                RPC_Coin();
                RPC_Coin();
            }

            if (LVL <= 10) // for performance issue, due to build has a limit of 150 networkobj/player, i set 'attacked anim' max to LVL10. LVL10+ will be just a 'cube that runff'
            {
                anim.CrossFade(DEATH);
            }
            
            StartCoroutine(DespawnAfterDelay(1f)); // Adjust the delay time as needed
            return true; // Monster has been destroyed
        }
        else
        {
            if (LVL <= 10) // for performance issue, due to build has a limit of 150 networkobj/player, i set 'attacked anim' max to LVL10. LVL10+ will be just a 'cube that runff'
            {
                anim.CrossFade(DAMAGE);
            }
        }

        return false; // Monster is still alive
    }

    private void UpdateHealthBar()
    {
        float healthPercentage = health / MaxHealth;
        healthBarFill.fillAmount = healthPercentage;
    }
  

    private IEnumerator DespawnAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Removes the object through the network runner once the death clip has had its delay.
        Runner.Despawn(Object);
    }

    /// <summary>
    /// Drawn only in the editor while the object is selected: detection and attack spheres, a line
    /// to the target and a line to the laser spawn point.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        // Visualize the detection range and attack range in the Unity editor
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, detectionRange);

        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, attackRange);

        // Visualize the line to the closest spaceship
        if (closestSpaceship != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, closestSpaceship.position);
        }

        // Visualize the laser firing from the spawnpoint
        if (laserSpawnPoint != null)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, laserSpawnPoint.position);
        }
    }
}
