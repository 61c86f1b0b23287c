/*
 * Adds an NPC component whose Start and Update do nothing yet.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class NPC : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
