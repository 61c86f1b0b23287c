/*
 * Toggles a networked invisibility ability. Space on the owner's client of a monster sends a
 * server RPC that relays a client RPC, and every client then flips isInvisible and applies it,
 * either hiding the character and disabling attacks or doing the reverse. TurnIntoMonster does its
 * work only on the owner's machine: it shows the monster canvas and adds the monster-only layer to
 * that player's camera.
 */
using Unity.Netcode;
using UnityEngine;
using TMPro;

public class Monster : NetworkBehaviour
{
    public bool isMonster = false;
    public bool isInvisible = false;

    public string monsterOnlyLayer = "OnlyMonster";

    [Space]
    public GameObject character;
    public bool canAttack = true;
    public GameObject monsterCanvas;
    public TMP_Text abilityActivationText;

    private void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (isMonster && OwnerClientId == GameManager.instance.myClientId)
            {
                InvisibleModeServerRPC();
            }
        }

        UpdateUIText();
    }

    private void Invisibility()
    {
        if (isInvisible)
        { // Invisibility ON
            
            // TurnIntoMonster sets isMonster only on the owner's copy, so the owner triggers the
            // light blinking while every other client gets the glitch effect.
            if (isMonster)
            {
                LightManager.instance.BlinkingLightsServerRPC(); 
            }
            else
            {
                GlitchManager.instance.StartGlitch();
            }

            character.SetActive(false);
            canAttack = false;
        }
        
        else
        { // Invisibility OFF
            if (isMonster)
            {
                LightManager.instance.BlinkingLightsServerRPC();
            }
            else
            {
                GlitchManager.instance.StopGlitch();
            }

            character.SetActive(true);
            canAttack = true;
        }
    }

    private void UpdateUIText()
    {
        if (isInvisible)
        { // Display invisibility mode OFF
            abilityActivationText.text = "Press " + KeyCode.Space + " to deactivate Invisibility";
        }

        else
        { // Display invisibility mode ON
            abilityActivationText.text = "Press " + KeyCode.Space + " to activate Invisibility";
        }
    }


    /* RPC Methods (Remote Procedure Call) */
    [ServerRpc(RequireOwnership = false)]
    public void InvisibleModeServerRPC()
    {
        // Because ownership is not required, any client may call this, and the server only relays
        // it to all clients.
        InvisibleModeClientRPC();
    }

    [ClientRpc]
    public void InvisibleModeClientRPC()
    {
        isInvisible = !isInvisible;
        Invisibility();
        UpdateUIText();
    }

    public void TurnIntoMonster()
    {
        if (OwnerClientId == GameManager.instance.myClientId)
        {
            monsterCanvas.SetActive(true);
            isMonster = true;

            // Get the layer index from the string name
            int monsterOnlyLayerIndex = LayerMask.NameToLayer(monsterOnlyLayer);

            // NameToLayer gives -1 for an unknown name, and by this point the canvas and isMonster
            // are already set.
            if (monsterOnlyLayerIndex == -1)
            {
                Debug.LogError("Layer " + monsterOnlyLayer + " not found. Make sure the layer exists.");
                return;
            }

            // The line after this ORs bit 1 << index into the mask, so layer 8 adds 256 and the
            // other visible layers stay.
            Camera playerCamera = GetComponentInChildren<Camera>();

            // Add the monster-only layer to the camera's culling mask
            playerCamera.cullingMask |= 1 << monsterOnlyLayerIndex;
        }
    }
}
