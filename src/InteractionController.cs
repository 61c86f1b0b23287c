using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Controller of the player for the intraction with the doors 

public class InteractionController : MonoBehaviour
{
    public float InteractableDistance = 1.5f;
    public float canInteractTimeCooldown = 2.0f; // time between each interact

    Camera playerCamera;
    RaycastHit hitInfo;

    bool canInteract = true; // bool if the player can interact

    private void Start()
    {
        playerCamera = GetComponent<Camera>();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.E) && canInteract)
        {
            // if he press "E"
            if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out hitInfo, InteractableDistance))
            {
                // We get the position of the "Raycast"
                if (hitInfo.collider.tag == "Interactable")
                {
                    Debug.Log(hitInfo.collider.gameObject.name);

                    // We get the script of the door
                    NetworkDoor door = hitInfo.collider.GetComponent<NetworkDoor>();

                    if (door != null)
                    {
                        // We start the coolDown
                        StartCoroutine(interactCooldown());
                            
                        // If the door is open, we close it, and the opposite
                        if (door.isOpen)
                        {
                            door.closeDoorServerRPC();
                        }
                        else
                        {
                            door.openDoorServerRPC();
                        }
                    }
                }
            }
        }
    }

    // CoolDown between each interact
    IEnumerator interactCooldown()
    {
        canInteract = false;

        yield return new WaitForSeconds(canInteractTimeCooldown);

        canInteract = true;
    }
}
