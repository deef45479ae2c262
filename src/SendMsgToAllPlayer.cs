/*
 * Delivers one chat line to every player when the object starts, then removes itself about a
 * second later. Start finds the ChatManager and calls SendMessageToPlayers, which appends message
 * in green to each Player-tagged object's SpaceshipController log and then reports it to
 * ChatManager.MessageReach. The text sent is whatever message holds at Start, so SetMSG has to run
 * before then.
 */
using Fusion;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class SendMsgToAllPlayer: NetworkBehaviour
{
    [Networked] public NetworkString<_64> message { get; set; }
    private ChatManager chatManager;
    private float elapsedTime = 0f;
    private float messageInterval = 1.0f; // メッセージ送信の間隔
    private float nextMessageTime = 0f;

    void Start()
    {
        Debug.Log("[SendMsgToAllPlayer] Script started on: " + this.gameObject.name);
        chatManager = FindObjectOfType<ChatManager>();
        SendMessageToPlayers();
    }

    void Update()
    {
        // elapsedTime grows by frame time until it reaches messageInterval, at which point the
        // object destroys itself.
        if (elapsedTime < messageInterval)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= nextMessageTime)
            {
                nextMessageTime += messageInterval;
            }
        }
        else
        {
            Debug.Log("[SendMsgToAllPlayer] Message sending complete.");
            Destroy(gameObject);
        }
    }

    public void SetMSG(string msg)
    {
        message = msg;
        Debug.Log($"[SendMsgToAllPlayer] Message set: {message}");
    }

    void SendMessageToPlayers()
    {
        List<string> sentPlayers = new List<string>();

        NetworkObject[] networkObjects = FindObjectsOfType<NetworkObject>();
        Debug.Log($"[SendMsgToAllPlayer] Sending message to all players. Found {networkObjects.Length} network objects.");

        foreach (NetworkObject obj in networkObjects)
        {
            if (obj.CompareTag("Player"))
            {
                Debug.Log($"[SendMsgToAllPlayer] Adding message to: {obj.name} Message: {message}");

                // Players are matched by object name, so two objects sharing a name receive the
                // line only once.
                if (!sentPlayers.Contains(obj.name))
                {
                    var spaceshipController = obj.GetComponent<SpaceshipController>();
                    if (spaceshipController != null)
                    {
                        spaceshipController.AddLog("\r\n <color=green>" + message.ToString() + " </color>");
                        Debug.Log("[SendMsgToAllPlayer] Message sent to " + obj.name);
                        sentPlayers.Add(obj.name);
                    }
                }
            }
        }
        // Runs once, however many players were found.
        chatManager.MessageReach(message.ToString());
    }
}
