using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

// Player movement script

public class PlayerMovement : MonoBehaviour
{
    /* CONTROLER COMPONENTS */
    private CharacterController controller;

    /* PLAYER COMPONENTS */
    private Animator animator; // animations
    private NetworkPlayerConfig playerConfig;
    private GameObject playerCamera;

    [Header("Cooldowns")]
    public float flashLightTimeCooldown = 2.0f; // cooldown of the flashlight
    public float crouchTimeCooldown = 1.5f; // cooldown of the crouch
    private bool canUseFlashLight = true;

    [Space]
    public float speed_run = 8;
    public float speed_walk = 5;
    public float speed_crouch = 5;
    private float speed = 12;

    [Header("Ground components")]
    [SerializeField] private Transform groundCheck;
    [SerializeField] private LayerMask groundMask;
    [SerializeField] private float groundDistance = 0.1f;

    [Space]
    [SerializeField] private Transform crouchCheck;
    [Space]
    private bool canCrouch = true;

    public bool canMove = true;
    public bool canRun = true;
    public bool canStand = true;

    public bool isGrounded;
    public bool isCrouching;
    public bool isRunning;

    bool isReady = false;
    Vector3 velocity;

    private void Awake()
    {
        GetFunction();
    }

    private void Start()
    {
        speed = speed_walk;
    }

    private void Update()
    {
        if (canMove)
        {
            MovementFunction();
        }

        GroundCheckFunction();
        RunFunction();
        CrouchFunction();

        InputUpdate();
    }

    private void GetFunction()
    {
        playerConfig = GetComponent<NetworkPlayerConfig>();
        playerCamera = GetComponentInChildren<Camera>().gameObject; // To get the actual camera GO
        controller = GetComponent<CharacterController>();
        animator = GetComponent<Animator>();
    }

    // Function to move the player
    private void MovementFunction()
    {
        // Calculate the axis
        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");

        Vector3 move = transform.right * x + transform.forward * z;

        // MOVE
        controller.SimpleMove(move * speed);
    }

    // Function to check ground
    private void GroundCheckFunction()
    {
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);

        if (isGrounded && velocity.y < 0)
        {
            velocity.y = -2f;
        }
    }

    // Ready and flashlight inputs
    private void InputUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        { // If the player press tab
            isReady = !isReady;

            if (GameManager.instance != null)
            {
                GameManager.instance.ReadyButton(isReady);
            }
        }

        // If the player press "F" 
        if (Input.GetKeyDown(KeyCode.F) && canUseFlashLight)
        {
            // Change the bool isActive
            playerConfig.FlashLightServerRPC();
            StartCoroutine(FlashLightCooldown());
        }
    }

    private void RunFunction()
    {
        // check if the player can run, is grounded and don't crouch
        if (canRun && isGrounded && !isCrouching)
        {
            // He's running
            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                isRunning = true;
                speed = speed_run;
            }

            // he's not
            if (Input.GetKeyUp(KeyCode.LeftShift))
            {
                isRunning = false;
                speed = speed_walk;
            }

        } else
        {
            // If the player lets go of the run key in the air, he isn't running once he lands
            if (Input.GetKeyUp(KeyCode.LeftShift))
            {
                if(!isCrouching) // but if he's crouching
                {
                    isRunning = false;
                    speed = speed_walk;
                }
            }
        }
    }

    private void CrouchFunction()
    {
        // Bool that says if something is above the player (he can't stand while it is true)
        canStand = Physics.CheckSphere(crouchCheck.position, groundDistance, groundMask);

        // Check if the player is grounded
        if (isGrounded && !isRunning)
        {
            if (Input.GetKeyDown(KeyCode.LeftControl) && canCrouch)
            {
                // active animator trigger 'trCrouch'
                animator.SetTrigger("trCrouch");

                // Change attributes of the player to make it\s smaller
                controller.radius = 0.35f; // radius
                controller.height = 0.8f; // height
                controller.center = new Vector3(0f, 0.4f, 0f); // center
                playerCamera.transform.localPosition = new Vector3(0f, 0.75f, 0f); // camera position
                isCrouching = true; // bool
                speed = speed_crouch; // speed

                // Active cooldown after the animation and the crouch is finish
                StartCoroutine(crouchCooldown());
            }

            // Used to decrouch (by the animator)
            if (Input.GetKeyUp(KeyCode.LeftControl))
            {
                if (!canStand)
                {
                    // active animator trigger 'trStand'
                    animator.SetTrigger("trStand");

                    // Change attributes of the player to make it normal scale
                    controller.radius = 0.4f; // radius
                    controller.height = 2f; // height
                    controller.center = new Vector3(0f, 1f, 0f); // center
                    playerCamera.transform.localPosition = new Vector3(0f, 1.9f, 0f); // camera position
                    isCrouching = false; // bool
                    speed = speed_walk; // speed
                }
            }
        } 
        else {
            // If the player is in the air, after be grounded, he isn't crouching
            if (!isRunning)
            {
                if(!isCrouching) // but if he's run
                    {
                    isCrouching = false;
                    speed = speed_walk;
                }
            }
        }
    }

    /**
     * Cooldowns
     */
    IEnumerator FlashLightCooldown()
    {
        canUseFlashLight = false;

        yield return new WaitForSeconds(flashLightTimeCooldown);

        canUseFlashLight = true;
    }

    IEnumerator crouchCooldown()
    {
        canCrouch = false;

        yield return new WaitForSeconds(crouchTimeCooldown);

        canCrouch = true;
    }
}
