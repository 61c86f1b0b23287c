/*
 * Each LateUpdate, turns this object to face whatever object has the PlayerCamera tag. For each
 * axis whose lock flag is set, it then puts back that Euler angle as it was in Awake.
 */
using UnityEngine;

public class BillBoardEffect : MonoBehaviour
{
    [SerializeField] bool lockX;
    [SerializeField] bool lockY;
    [SerializeField] bool lockZ;
    Vector3 originalRotation;

    void Awake()
    {
        // To save the original rotation
        originalRotation = transform.rotation.eulerAngles;
    }
    void LateUpdate()
    {
        // The object where we want to look
        GameObject target = GameObject.FindGameObjectWithTag("PlayerCamera");

        if (target != null)
        {
            Vector3 direction = target.transform.position - transform.position;

            // When this object sits exactly on the camera, there is no direction to face, so the
            // rotation is left as it was.
            if (direction != Vector3.zero)
            {
                Quaternion rotation = Quaternion.LookRotation(direction);

                // lock the rotation, using bools
                if (lockX)
                {
                    // Locks run X, then Y, then Z, and each one reads the angles left by the one
                    // before.
                    rotation.eulerAngles = new Vector3(originalRotation.x, rotation.eulerAngles.y, rotation.eulerAngles.z);
                }

                if (lockY)
                {
                    rotation.eulerAngles = new Vector3(rotation.eulerAngles.x, originalRotation.y, rotation.eulerAngles.z);
                }

                if (lockZ)
                {
                    rotation.eulerAngles = new Vector3(rotation.eulerAngles.x, rotation.eulerAngles.y, originalRotation.z);
                }

                // Apply the rotation
                transform.rotation = rotation;
            }
        }
    }
}
