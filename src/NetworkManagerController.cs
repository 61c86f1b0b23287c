/*
 * Sits on the network manager object and joins Steam to Netcode: it starts Steam, lists friend
 * invites, hosts a Steam lobby with a Netcode host, joins an invited lobby as a Netcode client and
 * leaves both again. currentLobby is the lobby the user is in.
 */
using Steamworks;
using Steamworks.Data;
using Unity.Netcode;
using UnityEngine;

public class NetworkManagerController : MonoBehaviour
{
    public static NetworkManagerController instance;

    public Lobby? currentLobby;

    [Space]
    public Lobby invitedLobby;
    public SteamId invitedSteamId;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }

        instance = this;

        // 480 is Steam's test app id
        SteamClient.Init(480);
    }

    void Start()
    {
        SteamMatchmaking.OnLobbyInvite += OnLobbyInvite;
    }

    void OnLobbyInvite(Friend _friend, Lobby _lobby)
    {
        MenuManager.active.lastLobbyData = _lobby;
        MenuManager.active.lastSteamData = _friend.Id;

        GameManager.instance.Notification(_friend, _lobby);
    }

    public async void StartHost(int _maxPlayers)
    {
        NetworkManager.Singleton.StartHost();

        currentLobby = await SteamMatchmaking.CreateLobbyAsync(_maxPlayers);
        currentLobby.Value.SetPublic();
        currentLobby.Value.SetJoinable(true);

        GameManager.instance.HostCreated();
        AddMeToLobby();
    }

    public async void JoinInvited()
    {
        RoomEnter result = await invitedLobby.Join();

        if (result != RoomEnter.Success)
        {
            Debug.Log("Could not join the lobby of " + invitedSteamId + ": " + result);
            return;
        }

        currentLobby = invitedLobby;
        NetworkManager.Singleton.StartClient();

        GameManager.instance.ConnectedAsClient();
        AddMeToLobby();
    }

    void AddMeToLobby()
    {
        GameManager.instance.myClientId = NetworkManager.Singleton.LocalClientId;
        NetworkTransmission.instance.AddMeToDictionaryServerRPC(SteamClient.SteamId, SteamClient.Name, NetworkManager.Singleton.LocalClientId);
    }

    public void Disconnected()
    {
        NetworkTransmission.instance.RemoveMeFormDictionaryServerRPC(SteamClient.SteamId);

        currentLobby?.Leave();
        currentLobby = null;

        NetworkManager.Singleton.Shutdown();
        GameManager.instance.Disconnected();
    }
}
