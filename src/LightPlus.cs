/*
 * Toggles a flag, and while the flag stays set a coroutine flips the attached Light on and off
 * every flickSpeed seconds, then turns it back on.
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
        // Each call stops the running loop and starts a new one, which ends at once with the
        // light on when the flag turned off.
        isFlicking = !isFlicking;
        if(thisLight != null)
        {
            StopAllCoroutines();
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
        thisLight.enabled = true;
    }
}
