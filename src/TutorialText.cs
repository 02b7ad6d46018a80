/*
 * Shows or hides a hint panel that holds a text and an optional button icon, driven by a ShowInfo.
 * Set hides the panel for a null info or empty text and otherwise calls Show. Show activates the
 * object, writes the text, and then either positions, rotates and scales the icon from the info or
 * resets it. The Text component is looked up once in Awake, including inactive children.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialText : MonoBehaviour
{
    public Image SwitchButtonSprite;

    private Text text;

    public Sprite baseIconSprite;

    public void Set(ShowInfo showInfo)
    {
        if (showInfo == null || showInfo.Text == string.Empty)
        {
            Hide();
        }
        else
        {
            Show(showInfo);
        }
    }

    public void Show(ShowInfo showInfo)
    {
        // Activated first, so that Awake has found the text of a hint that started inactive.
        gameObject.SetActive(true);
        SetText(showInfo.Text);

        if (showInfo.ShowSwitchButtonImage)
            ShowSwitchButtonSprite(showInfo);
        else
            ResetIcon();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetText(string newText)
    {
        text.text = newText;
    }

    private void Awake()
    {
        // Passing true also finds a Text on an inactive child.
        text = GetComponentInChildren<Text>(true);
    }

    private void ShowSwitchButtonSprite(ShowInfo showInfo)
    {
        // Assigning a Vector2 to localPosition sets z to 0.
        SwitchButtonSprite.rectTransform.localPosition = showInfo.SwitchButtonImagePosition;

        var eulerAngels = SwitchButtonSprite.rectTransform.localEulerAngles;
        // Only the z rotation is replaced; x and y keep their current values.
        eulerAngels.z = showInfo.SwitchButtonImageRotation;
        SwitchButtonSprite.rectTransform.localEulerAngles = eulerAngels;

        SwitchButtonSprite.rectTransform.localScale = showInfo.SwitchButtonImageScale;

        // Uses Unity's implicit bool, so a missing or destroyed sprite falls back to
        // baseIconSprite.
        if (showInfo.IconSprite)
        {
            SwitchButtonSprite.sprite = showInfo.IconSprite;
        }
        else
        {
            SwitchButtonSprite.sprite = baseIconSprite;
        }
        SwitchButtonSprite.gameObject.SetActive(true);
    }

    private void HideSwitchButtonSprite()
    {
        SwitchButtonSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restores the default sprite and scale and hides the icon. Position and rotation are left as
    /// they are, since the next icon display overwrites them.
    /// </summary>
    public void ResetIcon()
    {
        SwitchButtonSprite.sprite = baseIconSprite;
        SwitchButtonSprite.gameObject.SetActive(false);
        SwitchButtonSprite.rectTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// With the default values a hint shows only its text, without the icon.
    /// </summary>
    public class ShowInfo
    {
        public string Text = string.Empty;

        public bool ShowSwitchButtonImage = false;
        public Vector2 SwitchButtonImagePosition = Vector3.zero;
        public float SwitchButtonImageRotation = 0;
        public Vector3 SwitchButtonImageScale = Vector3.one;
        public Sprite IconSprite = null;

        public ShowInfo()
        {
        }

        public ShowInfo(string text)
        {
            Text = text;
        }
    }
}
