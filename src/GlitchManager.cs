/*
 * Singleton that drives a glitch shader: StartGlitch copies the three inspector values into the
 * material, StopGlitch writes 0, 0 and 1, and quitting the application calls StopGlitch.
 */
using UnityEngine;

public class GlitchManager : MonoBehaviour
{
    public static GlitchManager instance;

    public Material mat;

    [Space]
    public float noiseAmount;
    public float glitchStrength;
    public float scanLinesStrength;

    private void Awake()
    {
        if (instance != null)
        {
            // Destroy(this) removes only this duplicate component; its GameObject stays.
            Destroy(this);
            return;
        }
        
        instance = this;
    }

    public void StartGlitch()
    {
        mat.SetFloat("_NoiseAmount", noiseAmount);
        mat.SetFloat("_GlitchStrength", glitchStrength);
        mat.SetFloat("ScanLinesStrength", scanLinesStrength);
    }

    public void StopGlitch()
    {
        mat.SetFloat("_NoiseAmount", 0);
        mat.SetFloat("_GlitchStrength", 0);
        mat.SetFloat("ScanLinesStrength", 1);
    }

    private void OnApplicationQuit()
    {
        StopGlitch();
    }
}
