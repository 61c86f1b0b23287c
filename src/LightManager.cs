/*
 * Relays a flicker toggle from any client through the server to every client. Each client then
 * toggles every LightPlus it found at Start on objects tagged PlayerLight.
 */
using Unity.Netcode;
using UnityEngine;
using System.Collections.Generic;

public class LightManager : NetworkBehaviour
{
    public static LightManager instance;

    public List<LightPlus> playerLights = new List<LightPlus>();

    private void Awake()
    {
        // A second instance removes itself, so instance keeps pointing to the first one.
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;
    }

    private void Start()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("PlayerLight");

        foreach (GameObject g in objs)
        {
            LightPlus l = g.GetComponent<LightPlus>();
            if(l != null)
            {
                playerLights.Add(l);
            }
        }
    }

    /// <summary>
    /// RequireOwnership = false lets any client call this, not only the object's owner.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void BlinkingLightsServerRPC()
    {
        BlinkingLightsClientRPC();
    }

    [ClientRpc]
    private void BlinkingLightsClientRPC()
    {
        foreach(LightPlus l in playerLights)
        {
            l.SwitchFlicking();
        }
    }
}
