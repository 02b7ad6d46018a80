/*
 * Shows loading progress by stretching a child Image horizontally. The bar starts hidden and
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingProgressBar : MonoBehaviour
{
    private Image bar;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetValue(float progress)
    {
        var scale = bar.transform.localScale;
        // The progress value becomes the x scale, so 0.5 draws half width.
        scale.x = progress;
        bar.transform.localScale = scale;
    }

    private void Awake()
    {
        bar = transform.GetComponentInChildren<Image>();
        Hide();
        SetValue(0);
    }
}
