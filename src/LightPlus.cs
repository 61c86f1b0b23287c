/*
 * Toggles a flag, and while the flag stays set a coroutine flips the attached Light on and off
 * every flickSpeed seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Light))]
public class LightPlus : MonoBehaviour
{
    private Light thisLight;
    [Header("Conifg")]
    public float flickSpeed = .25f;
    private bool isFlicking = false;

    void Start()
    {
        thisLight = GetComponent<Light>();
    }

    public void SwitchFlicking()
    {
        // Each call starts a coroutine; once the flag turns off, the loop ends at its next check
        // and leaves the light as it is.
        isFlicking = !isFlicking;
        if(thisLight != null)
        {
            StartCoroutine(BlinkLights());
        }
    }

    private IEnumerator BlinkLights()
    {
        while (isFlicking)
        {
            thisLight.enabled = !thisLight.enabled;
            yield return new WaitForSeconds(flickSpeed);
        }
    }
}
