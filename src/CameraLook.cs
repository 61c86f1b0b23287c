using Unity.Netcode;
using UnityEngine;

public class CameraLook : MonoBehaviour
{
    public float mouseSensitivity = 2f; // How sensitive the camera is to mouse movements
    public Transform playerTransform; // Reference to the parent for horizontal rotation

    float xAxisClamp; // For clamping the up/down rotation
    bool cameraIsActive; // camera activeness

    private void Start()
    {
        cameraIsActive = true;
        Cursor.lockState = CursorLockMode.Locked; // Lock and hide cursor for game
    }

    private void Update()
    {
        // camera on/off with left control
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            cameraIsActive = !cameraIsActive;

            if (cameraIsActive)
            {
                Cursor.lockState = CursorLockMode.Locked; // Lock and hide cursor for game
            }
            else
            {
                Cursor.lockState = CursorLockMode.None; // Free to move cursor
            }
        }

        if (cameraIsActive)
        {
            RotateCamera();
        }
    }

    public void switchMode()
    {
        cameraIsActive = !cameraIsActive;

        if (cameraIsActive)
        {
            Cursor.lockState = CursorLockMode.Locked; // Lock and hide cursor for game
        }
        else
        {
            Cursor.lockState = CursorLockMode.None; // Free to move cursor
        }
    }

    // function of the camera rotate
    private void RotateCamera()
    {
        // Get mouse movement
        float mouseX = Input.GetAxis("Mouse X");
        float mouseY = Input.GetAxis("Mouse Y");

        // calculate sensitivity
        float xRotation = mouseX * mouseSensitivity;
        float yRotation = mouseY * mouseSensitivity;

        // used for the clamp
        xAxisClamp -= yRotation;

        Vector3 targetRotCam = transform.rotation.eulerAngles; // Get the target rot (for the camera)
        Vector3 targetRotBody = playerTransform.rotation.eulerAngles; // Get the target rot (for the player)

        // subtract the rotation of the camera with the sensitivity
        targetRotCam.x -= yRotation;
        targetRotCam.z = 0;

        // and applique the X rotation on the playerTransform
        targetRotBody.y += xRotation;

        // clamp the rotation of the camera to avoid "overturning"
        if (xAxisClamp > 90)
        {
            xAxisClamp = 90;
            targetRotCam.x = 90;
        }
        else if (xAxisClamp < -90)
        {
            xAxisClamp = -90;
            targetRotCam.x = 270;
        }

        //rotate the cam
        transform.rotation = Quaternion.Euler(targetRotCam);

        // rotate the player
        playerTransform.rotation = Quaternion.Euler(targetRotBody);
    }
}
