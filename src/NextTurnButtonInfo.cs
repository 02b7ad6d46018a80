/*
 * Switches the next-turn button between its enabled and disabled icons while showing or hiding its
 * controls, and can flash an overlay image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NextTurnButtonInfo : MonoBehaviour
{
    public Sprite enableIcon;
    public Sprite disableIcon;

    public ControlsButton controls;

    public Image buttonImage;
    public Image buttonFlashImage;

    float flashDuration = 0.5f;

    public void OnOff(bool enable)
    {
        if(enable)
        {
            On();
        }
        else
        {
            Off();
        }
    }

    public void On()
    {
        buttonImage.sprite = enableIcon;

        // The flash runs only when controls.Show() returns true.
        bool haveToFlash = controls.Show();
        if (haveToFlash)
        {
            StartCoroutine(Flash());
        }
    }

    public void Off()
    {
        buttonImage.sprite = disableIcon;
        controls.Hide();
    }

    public void JustFlash()
    {
        StartCoroutine(Flash());
    }

    /// <summary>
    /// Alpha follows sin(ratio·π) over 0.5 s: 0 at the start, 1 halfway and falling back toward 0,
    /// then it is set to exactly 0.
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

        col.a = 0f;
        buttonFlashImage.color = col;
        yield return null;
    }
}
