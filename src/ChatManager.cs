/*
 * Sends chat lines over the network. Start sends a join notice built from the parent ship's
 * networked name. FireMessage asks every peer, by RPC, to spawn a carrier object at the ship's
 * laser spawn point, and that object is handed the name-prefixed text. MessageReach appends
 * received text to the history.
 */
using Fusion;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatManager : NetworkBehaviour
{
    public InputField chatInputField;
    public Text chatHistoryText;
    private List<string> chatMessages = new List<string>();

    private string playerName;
    public NetworkObject ChatObjectCollider;

    private void Start()
    {
       
        playerName = GetPlayerName();
        chatInputField.text = " \r\n <color=#87CEEB>" + playerName + " In Galaxy</color>";
        // The notice goes into the input field first because the RPC reads that field's text, not
        // a parameter.
        FireMessage();
    }

    public void MessageReach(string message)
    {
       

        chatHistoryText.text = chatHistoryText.text + " " + message;
    }

    public void FireMessage()
    {
        
        RPC_FireMsg();
        chatInputField.text = "";
    }

    private string GetPlayerName()
    {
        
        SpaceshipController spaceship = GetComponentInParent<SpaceshipController>();
        if (spaceship != null)
        {
            return spaceship.NetworkPlayerName.ToString(); 
        }
        return "Unknown Player"; 
    }

    [Rpc(sources: RpcSources.InputAuthority, targets: RpcTargets.All)]
    private void RPC_FireMsg()
    {
        // Empty text sends nothing, so FireMessage on an empty field only clears it.
        if (chatInputField.text != "")
        {

            SpaceshipController spaceship = GetComponentInParent<SpaceshipController>();
           var   objToSpawn = Runner.Spawn(ChatObjectCollider, spaceship.laserSpawnPoint.position, spaceship.laserSpawnPoint.rotation, Object.InputAuthority);
            objToSpawn.GetComponent<SendMsgToAllPlayer>().SetMSG( playerName + " : " + chatInputField.text);
        }

    }



}
