/*
 * Spawns the local player's ship into a networked match once that player joins. PlayerJoined picks
 * one of eighteen ship prefabs from two saved preference values: a ship choice of 0, 1 or 2 and a
 * level of 1, 20, 40, 60, 80 or 100. It spawns that prefab at a random point, with the joining
 * player as input authority. Only the Serenity1 branch also spawns a chat manager under the ship's
 * Canvas, and any other pair spawns PlayerPrefab.
 */
using UnityEngine;
using Fusion;

namespace MyGame
{
    public class PlayerSpawner : SimulationBehaviour, IPlayerJoined
    {
        /// <summary>
        /// Fallback prefab, spawned whenever the saved choice and level pair matches none of the
        /// eighteen combinations below.
        /// </summary>
        public GameObject PlayerPrefab;
        /// <summary>
        /// Prefabs are grouped by choice value (0 Serenity, 1 Xwing, 2 Yamato), and each name ends
        /// with the exact level value that selects it.
        /// </summary>
        public GameObject Serenity1;
        public GameObject Serenity20;
        public GameObject Serenity40;
        public GameObject Serenity60;
        public GameObject Serenity80;
        public GameObject Serenity100;


        public GameObject Xwing1;
        public GameObject Xwing20;
        public GameObject Xwing40;
        public GameObject Xwing60;
        public GameObject Xwing80;
        public GameObject Xwing100;

        public GameObject Yamato1;
        public GameObject Yamato20;
        public GameObject Yamato40;
        public GameObject Yamato60;
        public GameObject Yamato80;
        public GameObject Yamato100;

        /// <summary>
        /// Spawned only alongside Serenity1 and attached to that ship's Canvas.
        /// </summary>
        public GameObject chatManagerPrefab;
        


        public void PlayerJoined(PlayerRef player)
        {
            // Fusion calls this for every player who joins, and this check makes each peer spawn a
            // ship only for itself, so other joins do nothing here.
            if (player == Runner.LocalPlayer)
            {
                // The integer overload of Random.Range excludes its maximum, so each axis is a
                // whole number from -250 to 199.
                Vector3 spawnPosition = new Vector3(Random.Range(-250, 200), Random.Range(-250, 200), Random.Range(-250, 200));
                Quaternion spawnRotation = Quaternion.identity;

                // GetFloat returns 0 for an unset key, so a missing choosechar selects the
                // Serenity set, while a missing SLVL gives 0, matches no level and ends in the
                // PlayerPrefab branch.
                float choiceVal = PlayerPrefs.GetFloat("choosechar");
                float levelVal = PlayerPrefs.GetFloat("SLVL");
                // Matching uses exact float equality, so a stored level of 20.5 matches nothing
                // and also reaches the fallback.
                if(choiceVal ==0 && levelVal == 1)
                {
                    //Serenity_______________________________________________________
                    NetworkObject spawnedPlayer = Runner.Spawn(Serenity1, spawnPosition, spawnRotation, player);
                    // Takes the first Canvas found on the spawned ship or in its children.
                    Canvas playerCanvas = spawnedPlayer.GetComponentInChildren<Canvas>();
            
                    if (playerCanvas != null)
                    {
                        // The chat manager is spawned with the same input authority, then parented
                        // with worldPositionStays false, so it keeps its local layout under the
                        // Canvas.
                        NetworkObject chatManager = Runner.Spawn(chatManagerPrefab, Vector3.zero, Quaternion.identity, player);
                        chatManager.transform.SetParent(playerCanvas.transform, false);
                    }
                    else
                    {
                        // Without a Canvas the ship still spawns, but no chat manager is created.
                        Debug.LogWarning("Player's Canvas not found!");
                    }

                    //Serenity_______________________________________________________
                }
                else if (choiceVal ==0 && levelVal == 20)
                {
                    Runner.Spawn(Serenity20, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal ==0 && levelVal == 40)
                {
                    Runner.Spawn(Serenity40, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal ==0 && levelVal == 60)
                {
                    Runner.Spawn(Serenity60, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal ==0 && levelVal == 80)
                {
                    Runner.Spawn(Serenity80, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal ==0 && levelVal == 100)
                {
                    Runner.Spawn(Serenity100, spawnPosition, spawnRotation, player);
                }


                else if (choiceVal == 1 && levelVal == 1)
                {
                    Runner.Spawn(Xwing1, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal == 1 && levelVal == 20)
                {
                    Runner.Spawn(Xwing20, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal == 1 && levelVal == 40)
                {
                    Runner.Spawn(Xwing40, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal == 1 && levelVal == 60)
                {
                    Runner.Spawn(Xwing60, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal == 1 && levelVal == 80)
                {
                    Runner.Spawn(Xwing80, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal == 1 && levelVal == 100)
                {
                    Runner.Spawn(Xwing100, spawnPosition, spawnRotation, player);
                }

                else if (choiceVal == 2 && levelVal == 1)
                {
                    Runner.Spawn(Yamato1, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal == 2 && levelVal == 20)
                {
                    Runner.Spawn(Yamato20, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal == 2 && levelVal == 40)
                {
                    Runner.Spawn(Yamato40, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal == 2 && levelVal == 60)
                {
                    Runner.Spawn(Yamato60, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal == 2 && levelVal == 80)
                {
                    Runner.Spawn(Yamato80, spawnPosition, spawnRotation, player);
                }
                else if (choiceVal == 2 && levelVal == 100)
                {
                    Runner.Spawn(Yamato100, spawnPosition, spawnRotation, player);
                }
                else
                {
                    // Also reached for choice values other than 0, 1 or 2.
                    Runner.Spawn(PlayerPrefab, spawnPosition, spawnRotation, player);
                }
            }
        }
    }
}
