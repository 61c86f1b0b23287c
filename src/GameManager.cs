/*
 * Drives the lobby side of a session: it swaps the menu and lobby pages as the local user hosts,
 * joins or leaves, and shows up to maxInvites friend invites with avatars. playerInfo is the
 * shared ready list, keyed by network client id, whose values are instantiated player cards
 * carrying NetworkPlayer data. Other scripts reach it through the static instance:
 * AddPlayerToDictionary fills playerInfo, UpdateClients and CheckForName read it, and
 * CheckIfPlayersAreReady toggles the start button. StartGame, for the host only, marks every
 * NetworkPlayerConfig alive, draws the monster from playerInfo, announces the start and then loads
 * the scene for all clients.
 */
using UnityEngine;
using Steamworks;
using TMPro;
using System.Collections.Generic;

using Steamworks.ServerList;
using Steamworks.Data;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine.TextCore;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    GameObject mainCamera;

    [Space]
    [SerializeField] GameObject loadScreen;
    [SerializeField] GameObject lobbyPage;
    [SerializeField] GameObject menuPage;

    [Header("Player List")]
    [SerializeField] GameObject playerList;
    [SerializeField] GameObject playerCard;
    /// <summary>
    /// Each card's NetworkPlayer holds the Steam id, name and ready flag that the rest of this
    /// class reads.
    /// </summary>
    public Dictionary<ulong, GameObject> playerInfo = new Dictionary<ulong, GameObject>();

    [Space]
    [SerializeField] TMP_Text versionText;
    [SerializeField] GameObject startButton;

    [Header("Invites")]
    [SerializeField] GameObject inviteList;
    [SerializeField] GameObject inviteCard;
    /// <summary>
    /// Notification drops the oldest invite once this many are listed.
    /// </summary>
    [SerializeField] int maxInvites = 3;

    public bool connected;
    public bool inGame = false;
    /// <summary>
    /// Sent with ready requests and compared with trigger owners in MenuManager; nothing in this
    /// class assigns it.
    /// </summary>
    public ulong myClientId;

    [Header("Config")]
    public UserGameState _UserGameState = UserGameState.IsNothing;
    public enum UserGameState
    {
        IsHost, IsClient, IsServer, IsNothing
    }
    /// <summary>
    /// Set by the first accepted StartGame and never cleared here, so every later call does
    /// nothing.
    /// </summary>
    private bool isLoading = false;

    [Header("Ingame")]
    public GameObject mainUI;

    void Awake()
    {
        if (versionText != null)
        {
            versionText.text = "version." + Application.version;
        }

        // Destroy(this) removes only this component from a second GameManager; its GameObject
        // stays.
        if (instance != null)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
        
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
    }

    public void StartGame(string gameScene)
    {
        // Only the host may start, only with a non-empty scene name and only when no load is
        // running; any other call returns silently.
        if (_UserGameState == UserGameState.IsHost && !string.IsNullOrEmpty(gameScene) && !isLoading)
        {
            isLoading = true;
            
            NetworkPlayerConfig[] networkPlayerConfigs = FindObjectsOfType<NetworkPlayerConfig>();
            
            foreach (var networkconfig in networkPlayerConfigs)
            {
                networkconfig.setAliveServerRPC();
            }

            // Runs after every player is marked alive and before the start notice and scene change
            // are sent.
            MonsterManager();

            NetworkTransmission.instance.gameStartingServerRPC();
            // Loading through the Netcode scene manager makes connected clients load the same
            // scene, and LoadSceneMode.Single replaces the current one.
            NetworkManager.Singleton.SceneManager.LoadScene(gameScene, LoadSceneMode.Single);
        }
    }

    public void HostCreated()
    {
        menuPage.SetActive(false);
        lobbyPage.SetActive(true);
        
        // The host turns the menu camera off, while ConnectedAsClient leaves it enabled.
        mainCamera.GetComponent<Camera>().enabled = false;
        
        _UserGameState = GameManager.UserGameState.IsHost;
        connected = true;
    }

    public void ConnectedAsClient()
    {
        menuPage.SetActive(false);
        lobbyPage.SetActive(true);
        
        mainCamera.GetComponent<Camera>().enabled = true;
        
        _UserGameState = GameManager.UserGameState.IsClient;
        connected = true;
    }

    public void Disconnected()
    {

        Cursor.lockState = CursorLockMode.None;

        // Clear the player info dictionary
        playerInfo.Clear();

        // Find and destroy all player card objects
        GameObject[] playerCards = GameObject.FindGameObjectsWithTag("PlayerCard");
        // The cards are found by tag because playerInfo has already been emptied above.
        foreach (var playerCard in playerCards)
        {
            Destroy(playerCard);
        }
        
        // The null checks let the reset continue even when a page or the camera reference is
        // missing.
        if (menuPage != null)
        {
            // Activate the menu page
            menuPage.SetActive(true);
        }

        if (lobbyPage != null)
        {
            // Deactivate the lobby page
            lobbyPage.SetActive(false);
        }

        if (mainCamera != null)
        {
            // Set the main camera to be the active camera
            mainCamera.GetComponent<Camera>().enabled = true;
        }

        // Update user game state and connection status
        _UserGameState = GameManager.UserGameState.IsNothing;
        connected = false;
    }

    /// <summary>
    /// A client id that is already known is ignored, so a repeat call neither adds a second card
    /// nor updates that card's name or Steam id.
    /// </summary>
    public void AddPlayerToDictionary(ulong _clientId, string _steamName, ulong _steamId)
    {
        if (!playerInfo.ContainsKey(_clientId))
        {
            GameObject player = Instantiate(playerCard, playerList.transform);
            NetworkPlayer _attachedPlayer = player.GetComponent<NetworkPlayer>();
            
            _attachedPlayer.steamId = _steamId;
            _attachedPlayer.steamName = _steamName;
            playerInfo.Add(_clientId, player.gameObject);
        }
    }
    /// <summary>
    /// For every entry it pushes the Steam id, name and client id to all clients and then calls
    /// UpdateClientsInServerRPC, so with three players both calls run three times.
    /// </summary>
    public void UpdateClients() 
    {
        foreach (KeyValuePair<ulong, GameObject> queuedClients in playerInfo)
        {
            ulong _steamId = queuedClients.Value.GetComponent<NetworkPlayer>().steamId;
            string _steamName = queuedClients.Value.GetComponent<NetworkPlayer>().steamName;
            ulong _clientId = queuedClients.Key;

            NetworkTransmission.instance.UpdateClientsPlayerInfoClientRPC(_steamId, _steamName, _clientId);
            NetworkTransmission.instance.UpdateClientsInServerRPC();
        }
    }

    /// <summary>
    /// Matches each lobby entry to every spawned NetworkObject owned by the same client id and
    /// writes the Steam name onto that object's PlayerController label and GameObject name. Each
    /// owned object without a PlayerController or label logs a warning.
    /// </summary>
    public void CheckForName()
    {

        NetworkObject[] spawnedObjects = FindObjectsOfType<NetworkObject>(); 

        foreach(KeyValuePair<ulong, GameObject> queuedClients in playerInfo)
        {
            string _steamName = queuedClients.Value.GetComponent<NetworkPlayer>().steamName;
            ulong _clientId = queuedClients.Key;

            for(int i = 0; i < spawnedObjects.Length; i++)
            {
                if(spawnedObjects[i].OwnerClientId == _clientId)
                {
                    Debug.Log(_steamName + " was found...");

                    PlayerController playerConfig = spawnedObjects[i].GetComponent<PlayerController>();
                    if (playerConfig != null && playerConfig.SteamNameText != null)
                    {
                        playerConfig.SteamNameText.text = _steamName;
                        playerConfig.gameObject.name = _steamName;

                    }
                    else
                    {
                        Debug.LogWarning("NetworkPlayerConfig or SteamNameText not found on " + spawnedObjects[i].name);
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Searches the cards by Steam id rather than by key, and the last match visited wins.
    /// The entry is removed only when a match has set whatIndex.
    /// </summary>
    public void RemovePlayerFromDictionary(ulong _steamId)
    {
        GameObject toDestroy = null;
        ulong? whatIndex = null;
        foreach (KeyValuePair<ulong, GameObject> queuedClients in playerInfo)
        {
            if (queuedClients.Value.GetComponent<NetworkPlayer>().steamId == _steamId)
            {
                toDestroy = queuedClients.Value;
                whatIndex = queuedClients.Key;
            }
        }
        if(whatIndex != null)
            playerInfo.Remove(whatIndex.Value);
        if(toDestroy != null)
            Destroy(toDestroy);
    }
    /// <summary>
    /// Holds references into one instantiated invite card; content is not set in this class.
    /// </summary>
    public class Invite
    {
        public string content;
        public TMP_Text textObject;
        public RawImage pictureObject; 
        public Button inviteButton;
    }

    /// <summary>
    /// With maxInvites 3, a fourth invite removes entry 0 first. Because the avatar download is
    /// awaited, the card shows the friend's name first and only receives its picture, button
    /// listener and place in invitesList after the download finishes.
    /// </summary>
    public async void Notification(Friend _friend, Lobby _lobby)
    {
        if(invitesList.Count >= maxInvites)
        {
            Destroy(invitesList[0].textObject.gameObject);
            invitesList.Remove(invitesList[0]);
        }

        Invite newInvite = new Invite();

        GameObject newInviteObject = Instantiate(inviteCard, inviteList.transform);  
        newInvite.textObject = newInviteObject.GetComponentInChildren<TMP_Text>();

        newInvite.textObject.text = _friend.Name;

        newInvite.pictureObject = newInviteObject.GetComponentInChildren<RawImage>();

        Steamworks.Data.Image? image = await SteamFriends.GetLargeAvatarAsync(_friend.Id);

        if (image != null)
        {
            newInvite.pictureObject.texture = GetTextureFromImage(image.Value);
        }
        
        // Add button functionality    
        newInvite.inviteButton = newInviteObject.GetComponentInChildren<Button>();  
        NetworkManager.Singleton.NetworkConfig.NetworkTransport.GetCurrentRtt(NetworkManager.ServerClientId);
        
        newInvite.inviteButton.onClick.AddListener(() => OnInviteButtonClick(_lobby, _friend.Id));  
        invitesList.Add(newInvite);  
    }

    /// <summary>
    /// MenuManager's Connect trigger also calls this, with the lobby and Steam id it has stored.
    /// </summary>
    public void OnInviteButtonClick(Lobby _lobby, SteamId _steamId) 
    {  
        NetworkManagerController.instance.invitedLobby = _lobby;
        NetworkManagerController.instance.invitedSteamId = _steamId;
        NetworkManagerController.instance.JoinInvited();
    }

    /// <summary>
    /// Ordered oldest first, which is why Notification trims from index 0.
    /// </summary>
    private List<Invite> invitesList = new List<Invite>();

    /// <summary>
    /// Readiness is later read back from each card's NetworkPlayer.isReady by
    /// CheckIfPlayersAreReady.
    /// </summary>
    public void ReadyButton(bool _ready)
    {
        NetworkTransmission.instance.IsTheClientReadyServerRPC(_ready, myClientId);
    }

    /// <summary>
    /// Returns true only when playerInfo is non-empty and every card is ready, and shows the start
    /// button in that case. It hides the button at the first unready card, and an empty dictionary
    /// returns false without touching it.
    /// </summary>
    public bool CheckIfPlayersAreReady()
    {  
        bool check = false;

        foreach(KeyValuePair<ulong, GameObject> queuedClients in playerInfo)
        {
            if (!queuedClients.Value.GetComponent<NetworkPlayer>().isReady)
            {
                startButton.SetActive(false);
                return false; // Stop if not all clients are ready
            }
            startButton.SetActive(true);
            check = true;
        }
        
        return check;
    }
    
    public void MonsterManager()
    {
        if (playerInfo.Count == 0)
        {
            Debug.LogError("No players in playerInfo dictionary.");
            return;
        }

        // The int upper bound is exclusive, so with 4 players this yields 0 to 3 and each player
        // is equally likely.
        int randomIndex = Random.Range(0, playerInfo.Count);

        ulong ClientId = GetKeyAtIndex(playerInfo, randomIndex);

        string Username = playerInfo[ClientId].GetComponent<NetworkPlayer>().steamName;

        Debug.Log("Selected Username: " + Username);
        Debug.Log("Selected ClientId: " + ClientId);

        NetworkTransmission.instance.whoIsMonsterServerRPC(ClientId, Username);
        
        // The chat notice is sent only when a ChatManager exists.
        if (ChatManager.instance != null)
            ChatManager.instance.SendMessageChat("The monster is around you", NetworkManager.Singleton.LocalClientId, true);
    }
    
    /// <summary>
    /// Walks the keys in enumeration order and returns the one at position index; an index at or
    /// beyond Count throws. MonsterManager's Random.Range always stays in range.
    /// </summary>
    ulong GetKeyAtIndex(Dictionary<ulong, GameObject> dictionary, int index)
    {
        int currentIndex = 0;
        foreach (var key in dictionary.Keys)
        {
            if (currentIndex == index)
            {
                return key;
            }

            currentIndex++;
        }

        throw new System.ArgumentOutOfRangeException("index", "Index is out of range.");
    }

    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Copies the image pixel by pixel, scaling each 0–255 channel to 0–1 and flipping rows, e.g.
    /// in a 64-high image y = 0 is written to row 63. Apply then uploads the pixels so the texture
    /// shows them.
    /// </summary>
    public static Texture2D GetTextureFromImage(Steamworks.Data.Image image)
    {
        var output = new Texture2D((int)image.Width, (int)image.Height);

        for (int x = 0; x < image.Width; x++) 
            for (int y = 0; y < image.Height; y++)
            {
                var p = image.GetPixel(x, y);
                output.SetPixel(x, (int)image.Height - 1 - y, new UnityEngine.Color( p.r/255.0f, p.g/255.0f, p.b/255.0f, p.a/255.0f ) );
            }
        
        output.Apply();
        
        return output;
    }
}
