/*
 * Drives a networked homing missile. After SetMissileProperties supplies damage, shooter name and
 * target, it steers toward the target every physics step and detects hits by proximity, collision
 * or trigger. Each hit path leads into HandleCollision, which applies damage plus a random bonus
 * to a spaceship or either monster type and writes log lines for the victim and the shooter. The
 * missile is removed by DespawnAfterTimeout, which acts only on the state authority, or by
 * RPC_MiniExplosion when it touches another missile. Both spawn the explosion prefab and despawn
 * the missile, and a 30-second timeout covers misses.
 */
using Fusion;
using System.Collections;
using UnityEngine;

public class MilitaryMissile : NetworkBehaviour
{
    [Networked] public float damage { get; set; } = 10f;
    /// <summary>
    /// Matched against GameObject names elsewhere in this class. It must equal the shooter's
    /// GameObject name for the self-hit skip and the shooter's log lines to work.
    /// </summary>
    [Networked] public NetworkString<_32> shooterName { get; set; }

    public float missileSpeed = 50f;
    public float turnSpeed = 0.3f;
    public float hitDistance = 5f;

    public GameObject ExplPrefab;

    /// <summary>
    /// Not networked, so it is set only on the peer that calls SetMissileProperties. While it stays
    /// null, FixedUpdate never steers or checks proximity.
    /// </summary>
    private NetworkObject target;
    private bool hasHit;
    private Rigidbody rb;

    public void SetMissileProperties(float damageValue, string shooter, NetworkObject targetObject)
    {
        damage = damageValue;
        shooterName = shooter;
        target = targetObject;
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Starts the lifetime clock: a missile that never hits explodes and despawns after 30
        // seconds.
        StartCoroutine(DespawnAfterTimeout(30f)); 
    }

    private void FixedUpdate()
    {
        if (target != null)
        {
            HomingMissileLogic();
        }
    }

    private void HomingMissileLogic()
    {
        Quaternion targetRotation = Quaternion.LookRotation((target.transform.position - transform.position).normalized);
        // Turns only a fraction of the remaining angle per step. With turnSpeed 0.3 and a 0.02 s
        // fixed step, t is 0.006, so each step closes 0.6% of the gap. Velocity is then rewritten
        // along the current facing, which keeps speed at missileSpeed.
        rb.rotation = Quaternion.Slerp(transform.rotation, targetRotation, turnSpeed * Time.fixedDeltaTime);
        rb.velocity = transform.forward * missileSpeed;

        // A proximity hit needs no physical contact, only the target within hitDistance (5 units
        // by default). If the target carries none of the damageable components, hasHit stays false
        // and this check repeats each step without effect.
        if (Vector3.Distance(transform.position, target.transform.position) < hitDistance)
        {
            HandleCollision(target.gameObject);
        }
    }

    private void HandleCollision(GameObject other)
    {

        NetworkObject networkObject = other.GetComponent<NetworkObject>();
        // hasHit lets one missile deal damage at most once, even if proximity, collision and
        // trigger events all fire.
        if (networkObject == null || hasHit)
        {
            return;
        }

        // The comparison uses the GameObject name, so the shooter cannot be hit by its own
        // missile.
        if (networkObject.name == shooterName.ToString())
        {
            return;
        }

        // Check if it's a player spaceship
        SpaceshipController player = other.GetComponent<SpaceshipController>();
        // These checks are independent rather than else-if, so an object carrying several of these
        // components takes damage from each. hasHit is set before damage is applied.
        if (player != null)
        {
            hasHit = true;
            ApplyDamageToSpaceship(player);
        }

        // Check if it's StoneMonster
        StoneMonster stoneMonster = other.GetComponent<StoneMonster>();
        if (stoneMonster != null)
        {
            hasHit = true;
            ApplyDamageToMonster(stoneMonster);
        }

        // Check if it's SpaceshipMonster
        SpaceshipMonster spaceshipMonster = other.GetComponent<SpaceshipMonster>();
        if (spaceshipMonster != null)
        {
            hasHit = true;
            ApplyDamageToMonster(spaceshipMonster);
        }
    }

    private void ApplyDamageToSpaceship(SpaceshipController player)
    {
        //Random bonus damage 1-10
        float randomBonusDamage = Random.Range(1f, 10f);
        // With the default damage of 10 and a bonus drawn from 1 to 10, the total ranges from 11
        // to 20. For example, a bonus of 4.5 gives 14.5.
        float totalDamage = damage + randomBonusDamage;

        player.TakeDamage(totalDamage, shooterName.ToString());

        LogDamageToSpaceship(player, totalDamage);
    }

    /// <summary>
    /// The shooter is located by GameObject name. If it is missing or lacks a SpaceshipController,
    /// no log lines are written, but the explosion is still scheduled 0.1 s later.
    /// </summary>
    private void LogDamageToSpaceship(SpaceshipController player, float totalDamage)
    {
        GameObject shooterSpaceship = GameObject.Find(shooterName.ToString());

        if (shooterSpaceship != null)
        {
            SpaceshipController shooterScript = shooterSpaceship.GetComponent<SpaceshipController>();
            if (shooterScript != null)
            {
                // Health is read after TakeDamage, so the destroyed message appears whenever the
                // victim's health is at or below zero after this hit.
                if (player.health <= 0)
                {
                    player.AddLog($"\r\n Our Spaceship was destroyed by {shooterName}");
                    shooterScript.AddLog($"\r\n {player.NetworkPlayerName} Spaceship destroyed");
                }
                else
                {
                    player.AddLog($"\r\n Our Spaceship was hit by {shooterName}, taking {totalDamage:F1} damage");
                    shooterScript.AddLog($"\r\n {player.NetworkPlayerName} took {totalDamage:F1} damage");
                }
            }
        }

        // Missile Explosion 
        StartCoroutine(DespawnAfterTimeout(0.1f));
    }

    private void ApplyDamageToMonster(StoneMonster monster)
    {
        // Random bonus damage 1-10
        float randomBonusDamage = Random.Range(1f, 10f);
        float totalDamage = damage + randomBonusDamage;

        monster.TakeDamage(totalDamage, shooterName.ToString());

        LogDamageToMonster(monster, totalDamage);
    }

    /// <summary>
    /// Uses the same damage rule as the StoneMonster overload and differs only in the component
    /// type it passes on.
    /// </summary>
    private void ApplyDamageToMonster(SpaceshipMonster monster)
    {
        // Random bonus damage 1-10
        float randomBonusDamage = Random.Range(1f, 10f);
        float totalDamage = damage + randomBonusDamage;

        monster.TakeDamage(totalDamage, shooterName.ToString());

        LogDamageToMonster(monster, totalDamage);
    }

    private void LogDamageToMonster(StoneMonster monster, float totalDamage)
    {
        GameObject shooterSpaceship = GameObject.Find(shooterName.ToString());

        if (shooterSpaceship != null)
        {
            SpaceshipController shooterScript = shooterSpaceship.GetComponent<SpaceshipController>();
            if (shooterScript != null)
            {
                // As with spaceships, this check reads health after TakeDamage. Only the shooter
                // gets a log line, because monsters have no log.
                if (monster.health <= 0)
                {
                    shooterScript.AddLog($"\r\n {monster.monsterName} monster destroyed");
                }
                else
                {
                    shooterScript.AddLog($"\r\n {monster.monsterName} took {totalDamage:F1} damage");
                }
            }
        }

        // Missile explosion
        StartCoroutine(DespawnAfterTimeout(0.1f));
    }

    private void LogDamageToMonster(SpaceshipMonster monster, float totalDamage)
    {
        GameObject shooterSpaceship = GameObject.Find(shooterName.ToString());

        if (shooterSpaceship != null)
        {
            SpaceshipController shooterScript = shooterSpaceship.GetComponent<SpaceshipController>();
            if (shooterScript != null)
            {
                if (monster.health <= 0)
                {
                    shooterScript.AddLog($"\r\n {monster.monsterName} monster destroyed");
                }
                else
                {
                    shooterScript.AddLog($"\r\n {monster.monsterName} took {totalDamage:F1} damage");
                }
            }
        }

        // Missile explosion
        StartCoroutine(DespawnAfterTimeout(0.1f));
    }

    //Despawn Missiles On Colliision
    private void OnCollisionEnter(Collision collision)
    {
        // Objects whose name contains this text are skipped entirely, so touching them neither
        // damages nor detonates the missile.
        if (collision.gameObject.name.Contains("MonsterGeneration"))
        {
            return;
        }
        HandleCollision(collision.gameObject);
    }

    
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("MonsterGeneration"))
        {
            return;
        }

        // Check if it's another missile
        if (other.gameObject.name.Contains("Missile"))
        {
            StartCoroutine(DespawnAfterTimeout(0.1f));
            // On the server, the RPC explodes and despawns the missile immediately. The scheduled
            // timeout still runs and acts only where the peer holds state authority.
            if (Runner.IsServer)
            {
                RPC_MiniExplosion();
            }
            return;
        }
        HandleCollision(other.gameObject);
    }


    /// <summary>
    /// Sent from and to the state authority, so the call runs locally on the state authority.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    private void RPC_MiniExplosion()
    {
        NetworkTransform networkTransformComponent = GetComponent<NetworkTransform>();

        // Without a NetworkTransform the missile is neither exploded nor despawned here.
        if (networkTransformComponent != null)
        {
            // Spawn explosion
            Runner.Spawn(ExplPrefab,
            networkTransformComponent.transform.position,
            networkTransformComponent.transform.rotation,
           Object.InputAuthority);

            // Despawn missile
            Runner.Despawn(GetComponent<NetworkObject>());
        }
    }

    IEnumerator DespawnAfterTimeout(float timeout)
    {
        yield return new WaitForSeconds(timeout);
        NetworkObject networkObject = GetComponent<NetworkObject>();
        NetworkTransform networkTransformComponent = GetComponent<NetworkTransform>();

        // Only the state authority spawns the explosion and despawns the missile; every other peer
        // exits here. The explosion inherits the missile's input authority.
        if (networkObject == null || !Object.HasStateAuthority)
        {
            yield break;
        }

        // Spawn explosion
        Runner.Spawn(ExplPrefab,
            networkTransformComponent.transform.position,
            networkTransformComponent.transform.rotation,
           Object.InputAuthority);

        // Despawn missile
        Runner.Despawn(GetComponent<NetworkObject>());
    }
}
