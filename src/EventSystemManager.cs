/*
 * On the local player's ship, turns off every active UI EventSystem at start, then turns on only
 * the one under the object named after the parent ship's networked player name, so input goes to
 * that player's UI. Another player's ship leaves them as they are.
 */
using Fusion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventSystemManager : NetworkBehaviour
{
    void Start()
    {
        Debug.Log("EventSystemManager Start method called.");
        if (!HasInputAuthority)
        {
            return;
        }

        // FindObjectsOfType returns only active objects, which is why the later search must
        // include inactive children.
        EventSystem[] allEventSystems = FindObjectsOfType<EventSystem>();
        Debug.Log($"Total EventSystems found in the scene: {allEventSystems.Length}");

        foreach (EventSystem eventSystem in allEventSystems)
        {
            eventSystem.gameObject.SetActive(false);
            Debug.Log($"Deactivated EventSystem on {eventSystem.gameObject.name}");
        }

        SpaceshipController playerSpaceship = GetComponentInParent<SpaceshipController>();

        if (playerSpaceship != null)
        {
            // The name is trimmed and compared case-insensitively, so "Ship1 " matches an object
            // named "ship1".
            string playerNetworkName = playerSpaceship.NetworkPlayerName.ToString().Trim();
            Debug.Log($"Player's network name: {playerNetworkName}");

            GameObject[] allObjects = FindObjectsOfType<GameObject>();
            foreach (GameObject obj in allObjects)
            {
                if (obj.name.Equals(playerNetworkName, System.StringComparison.OrdinalIgnoreCase))
                {
                    EventSystem eventSystem = obj.GetComponentInChildren<EventSystem>(true);
                    if (eventSystem != null)
                    {
                        eventSystem.gameObject.SetActive(true);
                        Debug.Log($"Activated EventSystem on {obj.name}");
                    }
                    else
                    {
                        Debug.LogWarning($"No EventSystem found on {obj.name} or its children.");
                    }
                    // Stops at the first name match even if that object has no EventSystem. With
                    // no match, or no ship, all EventSystems stay off.
                    return;
                }
            }
        }
        else
        {
            Debug.LogError("SpaceshipController not found on parent object.");
        }
    }
}
