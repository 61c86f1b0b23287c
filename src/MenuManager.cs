/*
 * Turns a trigger volume into a menu action when an object tagged Player enters it. Host starts
 * hosting with maxPlayer slots, Connect joins the lobby and Steam id stored from the last invite
 * through GameManager, and Disconnect leaves the session. The first instance becomes the static
 * active, which holds the last invite for every trigger.
 */
using Steamworks;
using Steamworks.Data;
using Unity.Netcode;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public static MenuManager active;

    [Tooltip("What type of trigger it is...")]
    public NetwordType networkType;
    public enum NetwordType
    {
        Host, Connect, Disconnect
    }

    [Tooltip("Max allowed player in one lobby... (Default is 4)")]
    [SerializeField] int maxPlayer;

    [Space]
    [Tooltip("This auto asign the values form the last invite form a friend...")]
    public ulong lastSteamData;
    public Lobby lastLobbyData;

    [Space]
    [Tooltip("This is only need a object if its not a scene swap...")]
    public GameObject cameraObject;

    /// <method name="Awake" summery="The first trigger puts the value of this monobehaivor in the static var called active..."/>
    void Awake()
    {
        if (active != null)
        {
            return;
        }
        
        active = this;
    }
    private void OnTriggerEnter(Collider other) 
    {        
        if(other.tag == "Player")
        {

            if(networkType == NetwordType.Host)
            {
                NetworkManagerController.instance.StartHost(maxPlayer);
            } 
            
            if(networkType == NetwordType.Connect)
            {
                GameManager.instance.OnInviteButtonClick(active.lastLobbyData, active.lastSteamData);
            } 

            if(networkType == NetwordType.Disconnect)
            {
                // Only the local player's own object can leave; the entering object needs a
                // NetworkObject, whose owner id is compared with myClientId.
                if (GameManager.instance.myClientId == other.GetComponent<NetworkObject>().OwnerClientId)
                {
                    GameManager.instance.RemovePlayerFromDictionary(GameManager.instance.myClientId);

                    if (ChatManager.instance != null)
                    {
                        ChatManager.instance.ClearChat();
                    }

                    NetworkManagerController.instance.Disconnected();

                    // cameraObject is optional and is turned back on only when it is assigned.
                    if (cameraObject != null)
                    {
                        cameraObject.SetActive(true);
                    }
                }
            }
        }
    }
}
