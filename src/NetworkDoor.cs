/*
 * Opens and closes a door for every connected player. Any client may ask the server, and unless
 * isLocked is set the server broadcasts a client call that sets isOpen and fires the matching
 * animator trigger on each copy.
 */
using Unity.Netcode;
using UnityEngine;

public class NetworkDoor : NetworkBehaviour
{
    Animator animator;
    [Header("Door status")]
    public bool isOpen;
    public bool isLocked;

    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// RequireOwnership = false lets clients that do not own the door make this call.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void openDoorServerRPC()
    {
        if (!isLocked)
        {
            openDoorClientRPC();
        }

        if (isLocked)
        {
            Debug.Log("Door is locked!");
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void closeDoorServerRPC()
    {
        if (!isLocked)
        {
            closeDoorClientRPC();
        }

    }

    [ClientRpc]
    void openDoorClientRPC()
    {
        isOpen = true;
        animator.SetTrigger("trOpen");
    }

    [ClientRpc]
    void closeDoorClientRPC()
    {
        isOpen = false;
        animator.SetTrigger("trClose");
    }
}
