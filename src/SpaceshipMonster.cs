/*
 * Drives a networked enemy that each frame targets the nearest object tagged "Player", moves and
 * turns toward it while it is inside detectionRange, and fires a level-scaled laser when it is
 * inside attackRange and the cooldown has passed. LVL raises max health, movement and turn speed,
 * laser damage and laser speed. Lasers and coins are spawned through RPCs that the state authority
 * sends to itself alone. TakeDamage takes incoming hits; when health reaches zero it drops a coin,
 * plays the death clip and despawns the object after one second.
 */
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI; // Make sure this is included for UI Image component
using System.Collections;

public class SpaceshipMonster : NetworkBehaviour
{
    public float detectionRange = 10f;
    public float attackRange = 2f;
    public float moveSpeed = 3.5f;
    public float attackCooldown = 2f;

    /// <summary>
    /// Synchronized over the network; Start raises it to MaxHealth, and only TakeDamage lowers it.
    /// </summary>
    [Networked]
    public float health { get; set; } = 100f;


    private Transform closestSpaceship;
    private bool SendDetectedLog = false;
    private bool isFollowing = false;
    private bool isAttacking = false;
    private float lastAttackTime = 0f;
    private float lastShotTime = 0f;

    /// <summary>
    /// Set in Start to the starting health plus 10 per level, so LVL 2 gives 120.
    /// </summary>
    public float MaxHealth; // Store the maximum health of the monster

    public string monsterName = "SpaceshipMonster"; // Default name
    public Image healthBarFill; // Reference to the UI Image component used as health bar fill
   
    /// <summary>
    /// Adds to move and turn speed, scales laser damage and speed, and raises MaxHealth; clips play
    /// only while it is 10 or less.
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
        // Cached once for the CrossFade calls below, which run only while LVL is 10 or less.
        anim = GetComponent<Animation>();

        // Health is raised to the full maximum, so with LVL 1 both are 110 and the bar starts
        // full.
        MaxHealth = health + (10f * LVL); // Set max health based on initial health    
        health = MaxHealth;
        UpdateUI();
    }

    public void AddLog(string log)
    {
        Debug.Log(log);
    }

    void Update()
    {
        float healthPercentage = health / MaxHealth;

        healthBarFill.fillAmount = healthPercentage;


        // Scanned again every frame, so the target switches as soon as another player ship comes
        // closer.
        FindClosestSpaceship();

        if (closestSpaceship != null)
        {
            float distance = Vector3.Distance(transform.position, closestSpaceship.position);

            if (distance <= detectionRange)
            {
                FollowSpaceship();

                // The cooldown counts from the last shot: with attackCooldown 2, a shot at 10.0 s
                // allows the next one at 12.0 s or later, while following goes on every frame.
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

        // Refreshes name, health text and bar each frame, after any change made during this frame.
        UpdateUI();
    }

    private void FindClosestSpaceship()
    {
        GameObject[] spaceships = GameObject.FindGameObjectsWithTag("Player");
        float closestDistance = Mathf.Infinity;

        // Cleared first, so with no tagged objects there is no target and Update takes the stop
        // branch.
        closestSpaceship = null;

        foreach (GameObject spaceship in spaceships)
        {
            float distance = Vector3.Distance(transform.position, spaceship.transform.position);

            // The strict comparison keeps the first object found when two are at the same
            // distance.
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

        // MoveTowards never overshoots the target; with moveSpeed 3.5 and LVL 1 the monster covers
        // 4.5 units per second, about 0.075 per frame at 60 fps.
        Vector3 newPosition = Vector3.MoveTowards(transform.position, closestSpaceship.position, (moveSpeed + LVL) * Time.deltaTime);

        // Rotate the monster to face the player
        Vector3 lookDirection = (closestSpaceship.position - transform.position);
        if (lookDirection != Vector3.zero)
        {
            Quaternion lookRotation = Quaternion.LookRotation(lookDirection);
            // Turn rate also grows with moveSpeed + LVL; Slerp clamps its fraction to 1, so a long
            // frame snaps straight to the target heading.
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * (moveSpeed+LVL));
        }
        // The new position and the rotation just computed are passed together in one
        // NetworkTransform.Teleport call.
        GetComponent<NetworkTransform>().Teleport(newPosition, transform.rotation);

        SpaceshipController spaceshipController = closestSpaceship.GetComponent<SpaceshipController>();              
        if (spaceshipController != null)
        {
            // SendDetectedLog lets the message go out only once until StopFollowingSpaceship
            // clears the flag.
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
        // The Rpc attribute limits sending to the state authority and delivers the call to it
        // alone.
        RPC_FireLaser();
        if (LVL <= 10) // for performance issue, due to build has a limit of 150 networkobj/player, i set 'attacked anim' max to LVL10. LVL10+ will be just a 'cube that runff'
        {
            anim.CrossFade(ATTACK);
        }                  

        isAttacking = true;
        Debug.Log("SpaceshipMonster is attacking the spaceship!");
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    private void RPC_FireLaser()
    {
        if (laserPrefab == null || laserSpawnPoint == null)
            return;


        // With LVL 2 the laser deals 10 damage and leaves the spawn point at 120 units per second.
        float levelMonster = LVL;

        // Spawn the laser instance at the spawnpoint position and rotation
        NetworkObject laserInstance = Runner.Spawn(laserPrefab, laserSpawnPoint.position, laserSpawnPoint.rotation, Object.InputAuthority);

        // Spawned with this monster's input authority; the null check skips setup when no object
        // comes back.
        if (laserInstance != null)
        {
            Rigidbody laserRigidbody = laserInstance.GetComponent<Rigidbody>();
            Laser laserScript = laserInstance.GetComponent<Laser>();

            // Calculate damage based on monster's level
            if (laserScript != null)
            {
                // The monster's display name is passed on as the source of the damage.
                laserScript.SetDamage(levelMonster * 5f, monsterName);
            }

            if (laserRigidbody != null)
            {
                laserRigidbody.velocity = laserSpawnPoint.forward * (100f + (levelMonster * 10)); // Adjust the laser speed as needed
            }
        }

     
        
       
    }


    /// <summary>
    /// Drops one coin at the laser spawn point, which serves as the drop position.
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
            // F1 keeps one decimal, e.g. 87.5 or 100.0.
            healthText.text = $"{health:F1}";
        }

        // Ratio of current to max health: 55 of 110 fills the bar halfway.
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

        // Only the hit that takes health to zero or below gets here; a later hit during the
        // despawn delay returns above, so no other coin drops and no other despawn starts.
        if (health <= 0)
        {
            RPC_Coin();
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
        // Removal goes through the network runner rather than a local Destroy.
        Runner.Despawn(Object);
    }

    /// <summary>
    /// Drawn only in the editor while the object is selected: red detection sphere, blue attack
    /// sphere, green line to the current target, yellow line to the laser spawn point.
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
