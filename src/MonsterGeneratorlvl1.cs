/*
 * Spawns monster prefabs at random points inside a collider's bounding box. Four spawn when the
 * network object is spawned, then one each time the timer passes spawnSecond while a Player-tagged
 * collider is inside this object's trigger. The timer keeps counting while no player is present,
 * so a spawn can happen as soon as a player enters. It resets only when a spawn is made.
 */
using Fusion;
using UnityEngine;

public class MonsterGeneratorlvl1 : NetworkBehaviour
{
    /// <summary>
    /// Seconds since the last timed spawn. With spawnSecond at 40, a player who stays inside gets
    /// one monster roughly every 40 seconds.
    /// </summary>
    public float oneminut;
    public float spawnSecond = 40f;

    public GameObject monsterPrefab;
    public Collider spawnArea;
    public bool isPlayerInside = false;

    public override void Spawned()
    {
        //rpc call for spawning 4 monster for start.
        Vector3 spawnPosition = GetRandomPositionWithinCollider();
        RPC_SpawnMonster(spawnPosition);

        spawnPosition = GetRandomPositionWithinCollider();
        RPC_SpawnMonster(spawnPosition);

        spawnPosition = GetRandomPositionWithinCollider();
        RPC_SpawnMonster(spawnPosition);

        spawnPosition = GetRandomPositionWithinCollider();
        RPC_SpawnMonster(spawnPosition);
    }

    void Update()
    {
        oneminut += Time.deltaTime;
        if (oneminut > spawnSecond && isPlayerInside)
        {
            Debug.Log($"oneminut exceeded spawnSecond ({spawnSecond}). Spawning monster.");

            // Immediately invoke the RPC for spawning the monster.
            Vector3 spawnPosition = GetRandomPositionWithinCollider();
            RPC_SpawnMonster(spawnPosition);
            oneminut = 0;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // This is a single flag, not a count: if two players are inside and one leaves, timed
            // spawning stops.
            isPlayerInside = true;
            Debug.Log("Player entered the spawn area.");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerInside = false;
            Debug.Log("Player exited the spawn area.");
        }
    }

    /// <summary>
    /// Uses the axis-aligned bounds rather than the collider's exact shape, so with a non-box
    /// collider a point can fall outside the shape but inside its box.
    /// </summary>
    private Vector3 GetRandomPositionWithinCollider()
    {
        Bounds bounds = spawnArea.bounds;
        float x = Random.Range(bounds.min.x, bounds.max.x);
        float y = Random.Range(bounds.min.y, bounds.max.y);
        float z = Random.Range(bounds.min.z, bounds.max.z);

        Debug.Log($"Random position generated within collider: ({x}, {y}, {z})");
        return new Vector3(x, y, z);
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.StateAuthority)]
    private void RPC_SpawnMonster(Vector3 spawnPosition)
    {
        Debug.Log($"RPC called to spawn monster at position: {spawnPosition}");

        // Spawn logic...
        if (Runner.Spawn(monsterPrefab, spawnPosition, Quaternion.identity, Object.InputAuthority) != null)
        {
            Debug.Log("Monster successfully spawned.");
        }
        else
        {
            Debug.LogError("Monster spawn failed.");
        }
    }
}
