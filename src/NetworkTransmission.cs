using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NetworkTransmission : NetworkBehaviour // Handles sending/recieving data to do with the game itself
{
    //instance for this script
    public static NetworkTransmission instance;

    //set instance for this script and check for duplicates of itself
    void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
    }

    #region Chat

    [ServerRpc(RequireOwnership = false)]
    public void IWishToSendAChatServerRPC(string _message, ulong _fromwho) // runs on the server
    {
        ChatFromServerClientRPC(_message, _fromwho);
    }

    [ClientRpc]
    void ChatFromServerClientRPC(string _message, ulong _fromwho) // runs on the client
    {
        ChatManager.instance.SendMessageChat(_message, _fromwho, false);
    }
    #endregion


    #region Player Dictionary

    [ServerRpc(RequireOwnership = false)]
    public void AddMeToDictionaryServerRPC(ulong _steamId, string _steamName, ulong _clientId) // runs on the server
    {
        if (ChatManager.instance != null)
        {
            ChatManager.instance.SendMessageChat(_steamName + " has joined", _clientId, true);
        }
        GameManager.instance.AddPlayerToDictionary(_clientId, _steamName, _steamId);
        GameManager.instance.UpdateClients();
    }

    [ServerRpc(RequireOwnership = false)]
    public void RemoveMeFormDictionaryServerRPC(ulong _steamId) // runs on the server
    {
        RemovePlayerFormDictionaryClientRPC(_steamId);
    }

    [ClientRpc]
    void RemovePlayerFormDictionaryClientRPC(ulong _steamId) // runs on the client
    {
        GameManager.instance.RemovePlayerFromDictionary(_steamId);
    }

    [ClientRpc]
    public void UpdateClientsPlayerInfoClientRPC(ulong _steamId, string _steamName, ulong _clientId) // runs on client to send other clients info if it was sent latre
    {
        GameManager.instance.AddPlayerToDictionary(_clientId, _steamName, _steamId);
    }
    #endregion


    #region Ready Up

    [ServerRpc(RequireOwnership = false)]
    public void IsTheClientReadyServerRPC(bool _ready, ulong _clientId) // runs on server to recieve if the player is ready or not
    {
        AClientMightBeReadyClientRPC(_ready, _clientId);
    }

    [ClientRpc]
    void AClientMightBeReadyClientRPC(bool _ready, ulong _clientId) // sends the readied up player to all players
    {
        foreach (KeyValuePair<ulong, GameObject> pInfo in GameManager.instance.playerInfo)
        {
            if (pInfo.Key == _clientId && GameManager.instance.inGame == false)
            {
                pInfo.Value.GetComponent<NetworkPlayer>().isReady = _ready;
                pInfo.Value.GetComponent<NetworkPlayer>().readyImage.SetActive(_ready);

                if (NetworkManager.Singleton.IsHost)
                {
                    Debug.Log(GameManager.instance.CheckIfPlayersAreReady());
                }

            }
        }
    }
    #endregion


    #region GameStart

    [ServerRpc(RequireOwnership = false)]
    public void gameStartingServerRPC() // tells all clients to close the lobby
    {
        closeLobbyClientRPC();
    }
    #endregion


    #region CloseLobby

    [ClientRpc]
    void closeLobbyClientRPC() // shows the main UI, stops new players joining the lobby and moves all players to the origin
    {
        GameManager.instance.mainUI.SetActive(true);

        NetworkManagerController.instance.currentLobby.Value.SetJoinable(false);

        NetworkObject[] networkObjects = FindObjectsOfType<NetworkObject>();

        foreach (NetworkObject netObj in networkObjects)
        {
            if (netObj.CompareTag("Player"))
            {
                netObj.transform.position = Vector3.zero;
            }

        }

    }

    #endregion 


    #region Player Names

    [ServerRpc(RequireOwnership = false)]
    public void UpdateClientsInServerRPC() // asks every client to put the Steam names on the players
    { 
        UpdateClientRPC();
    }

    [ClientRpc]
    void UpdateClientRPC() // runs on the client
    {
        GameManager.instance.CheckForName();
    }
    #endregion


    #region DecideMonster

    [ServerRpc(RequireOwnership = false)]
    public void whoIsMonsterServerRPC(ulong _clientId, string _name) // Server sends clients the monster player and their name
    {
        SelectedMonsterClientRPC(_clientId, _name);
    }

    [ClientRpc]
    void SelectedMonsterClientRPC(ulong _clientId, string _name) // client recieves the server's info
    {

        foreach (NetworkObject netObj in FindObjectsOfType<NetworkObject>())
        {
            if (netObj.OwnerClientId == _clientId)
            {
                if (netObj.CompareTag("Player"))
                {
                    Debug.Log(_name + " turned into a monster");

                    PlayerController player = netObj.GetComponent<PlayerController>();

                    if (player != null)
                    {
                        player.DemonController();
                    }
                }
                else
                {
                    Debug.LogWarning(_name + " is not tagged as a Player");
                }
            }

        }

    }

    #endregion

}
