using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using TMPro;

public class PlayerController : NetworkBehaviour
{
    public enum player_state { Human, Demon, Dead };
    public player_state _state = player_state.Human;


    [Header("Components")]
    public TMP_Text SteamNameText;
    public CharacterController controller;
    [SerializeField] private GameObject playerCamera;
    [SerializeField] private InteractionController interactionController;

    [Header("Ground components")]
    [SerializeField] private Transform groundCheck;
    [SerializeField] private LayerMask groundMask;
    [SerializeField] private float groundDistance = 0.1f;

    [Header("Player Bools")]
    public bool canMove = true;
    public bool canRun = true;
    public bool canUseFlashLight = true;

    [Space(2f)]
    public bool isGrounded;
    public bool isRunning;

    // private values RUN, and after if player running or not
    [Space]
    public float speed_run = 8f;
    public float speed_normal = 5f;

    bool isReady = false;
    float speed_active = 5f;

    /// <summary>
    ///  PlayerCameraIngnor is an other code. This code is used to obscure the player's flashlight. 
    /// </summary>
    [SerializeField] private List<PlayerCameraIngnor> ingnorList = new List<PlayerCameraIngnor>();

    private Vector3 velocity;

    private void Start()
    {
        speed_active = speed_normal;
    }

    public override void OnNetworkSpawn()
    {
        if (!IsOwner)
        {
            // If the player isn't the owner 

            Destroy(controller); // He can't play with the controller
            Destroy(interactionController); // He can't interact
            Destroy(playerCamera.GetComponent<CameraLook>()); // The camera Look is the script used to rotate the camera and switch the mouse off/on
            Destroy(playerCamera.GetComponent<Camera>()); // The camera of the player shouldn't be active

            return;
        }

        // Get the player camera (to begin the hide of the player
        foreach (PlayerCameraIngnor i in ingnorList)
        {
            i.Hide();
        }
    }

    private void Update()
    {
        /*
         * To avoid mistake, we put the IsOwner conditions, because the function below i designed, he affect the other players too !
         */

        if (IsOwner && _state == player_state.Human || _state == player_state.Demon)
        {

            MovementFunction();
            GroundCheckFunction();
            RunFunction();

            // Toggle the ready state with Tab
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                isReady = !isReady;
                if (GameManager.instance != null)
                {
                    GameManager.instance.ReadyButton(isReady);
                }
            }
        }
    }

    // Movement function, for move the character
    private void MovementFunction()
    {
        if (canMove)
        {
            // Get the X and Y of the player
            float x = Input.GetAxis("Horizontal");
            float z = Input.GetAxis("Vertical");

            // make it\s position equal at the position of the player
            Vector3 move = transform.right * x + transform.forward * z;

            // move.add
            controller.SimpleMove(move * speed_active);
        }
    }

    // Control if the player is on the ground
    private void GroundCheckFunction()
    {
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);

        if (isGrounded && velocity.y < 0)
        {
            velocity.y = -2f;
        }
    }

    // Function to run
    private void RunFunction()
    {
        if (canRun)
        {
            if (isGrounded && Input.GetKeyDown(KeyCode.LeftShift))
            {
                // if the player is running, we change the speed
                isRunning = true;
                speed_active = speed_run;
            }
        }

        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            // If he don't run, we make it's speed normal
            isRunning = false;
            speed_active = speed_normal;
        }
    }

    // If the player is killed by the monster
    [ServerRpc(RequireOwnership = false)]
    public void kill_ServerRPC()
    {
        kill_ClientRPC();
    }

    [ClientRpc]
    private void kill_ClientRPC()
    {
        _state = player_state.Dead;
    }

    public void DemonController()
    {
        if (OwnerClientId == GameManager.instance.myClientId)
        {
            _state = player_state.Demon;
            GetComponent<Monster>().TurnIntoMonster();
        }
    }
}
