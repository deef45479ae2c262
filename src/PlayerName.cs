/*
 * Shows a player's nickname on a TextMeshPro label, synchronised through a networked string. The
 * peer with input authority reads the saved name from PlayerPrefs and sends it by RPC to the state
 * authority, which writes NetworkPlayerName. Each change then refreshes the label through the
 * OnChangedRender callback.
 */
using Fusion;
using TMPro;
using UnityEngine;

public class PlayerName : NetworkBehaviour
{
    [SerializeField] private TextMeshPro playerNickNameTM;

    [Networked, OnChangedRender(nameof(NickNameChanged))]
    public NetworkString<_32> NetworkPlayerName { get; set; }

    private void Start()
    {
       if (HasInputAuthority)
       {
            string playerName = PlayerPrefs.GetString("PlayerName");
            RPC_SetPlayerName(playerName);
       }
    }
    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    private void RPC_SetPlayerName(string playerName)
    {
        NetworkPlayerName = playerName;
    }

    private void NickNameChanged()
    {
       UpdateNickNameUI();
    }

    void UpdateNickNameUI()
    {
        playerNickNameTM.text = NetworkPlayerName.ToString();
        Debug.Log("Player name updated: " + NetworkPlayerName.ToString());
    }
    public override void Spawned()
    { 
        // Remote copies that join after the name was set get no change callback for it, so they
        // fill the label here.
        if (!HasInputAuthority)
        {
            if (!string.IsNullOrEmpty(NetworkPlayerName.ToString()))
            {
                UpdateNickNameUI();
            }
        }
    }
}
