/*
 * Keeps two flags on a player and mirrors them from server to clients: setAliveServerRPC marks the
 * player alive everywhere, and FlashLightServerRPC flips isActive and turns flashLight on or off
 * to match.
 */
using Unity.Netcode;
using UnityEngine;

public class NetworkPlayerConfig : NetworkBehaviour
{
    public bool isAlive;
    public bool isActive; // is the flashlight on

    [SerializeField] private Light flashLight;

    [ServerRpc(RequireOwnership = false)]
    public void setAliveServerRPC()
    {
        setAliveClientRPC();
    }

    [ClientRpc]
    void setAliveClientRPC()
    {
        isAlive = true;
    }

    [ServerRpc]
    public void FlashLightServerRPC()
    {
        FlashLightClientRPC();
    }

    [ClientRpc]
    void FlashLightClientRPC()
    {
        isActive = !isActive;
        flashLight.enabled = isActive;
    }
}
