using UnityEngine;

// Script to put on the player, used to ignore lights

public class PlayerCameraIngnor : MonoBehaviour
{
    [SerializeField] private LayerMask ignoreMask;

    // function of the hide script, I want to hide the light of the player body
    public void Hide()
    {
        // Get the index of the set layer (In our case, the set layer is "OnlyMonster"
        int layerIndex = Mathf.RoundToInt(Mathf.Log(ignoreMask.value, 2));

        if (layerIndex >= 0 && layerIndex < 32)
        {
            // Calls the function ChangeLayerRecursively
            ChangeLayerRecursively(transform, layerIndex);
        }
        else
        {
            Debug.LogWarning("Invalid layer index for LayerMask: " + layerIndex);
        }
    }

    private void ChangeLayerRecursively(Transform root, int newLayer)
    {
        // Change actual layer to a new one
        root.gameObject.layer = newLayer;

        // Apply the change to all the body part of the player
        foreach (Transform child in root)
        {
            ChangeLayerRecursively(child, newLayer);
        }
    }
}
