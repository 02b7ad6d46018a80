using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pad HUD pause button, the twin of NextTurnButtonInfo: slides its controls hint in and out and
/// flashes.
/// </summary>
public class PauseButtonInfo : MonoBehaviour
{
    public ControlsButton controls;

    public Image buttonFlashImage;

    float flashDuration = 0.5f;

    public void On()
    {
        // The button flashes only when controls.Show returns true.
        bool haveToFlash = controls.Show();
        if (haveToFlash)
        {
            StartCoroutine(Flash());
        }
    }

    public void Off()
    {
        controls.Hide();
    }

    public void JustFlash()
    {
        StartCoroutine(Flash());
    }

    /// <summary>
    /// Alpha follows sin(pi * t / 0.5 s), from 0 up to 1 and back to 0; the colour's RGB is kept.
    /// </summary>
    IEnumerator Flash()
    {
        Color col = buttonFlashImage.color;
        float tm = 0f;
        while (tm < flashDuration)
        {
            float ratio = tm / flashDuration;
            col.a = Mathf.Sin(ratio * Mathf.PI);
            buttonFlashImage.color = col;

            tm += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Forced to 0 because the loop ends before the sine reaches 0.
        col.a = 0f;
        buttonFlashImage.color = col;
        yield return null;
    }
}
