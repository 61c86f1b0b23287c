/*
 * Shows a smoothed frames-per-second readout in fpsText every frame. The first instance to wake
 * becomes the shared instance, and later copies remove their own component.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameConfig : MonoBehaviour
{
    float deltaTime;
    public static GameConfig instance;
    public TMP_Text fpsText;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }

        instance = this;
        deltaTime = 0.0f;
    }

    private void Update()
    {
        fpsCounter(fpsText);
    }

    void fpsCounter(TMP_Text fpsCounterText)
    {
        // Exponential average that moves 10% toward each new frame time, e.g. 0.020 s then a 0.030
        // s frame gives 0.021 s, shown as Ceil(47.6) = 48.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float fps = 1 / deltaTime;
        fpsCounterText.text = string.Format("FPS: {0}", Mathf.Ceil(fps));
    }
}
