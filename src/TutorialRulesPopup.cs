using UnityEngine;
using UnityEngine.UI;

public class TutorialRulesPopup : MonoBehaviour
{
    public SlideablePopup pauseMenuPanel;
    public Text TitleText;
    public Image ContentImage;
    public Text ContentText;

    public Button GotItButton;
    public Selectable currentSelectedItem;

    //make sure will also return true on frame that is not yet hidden because of slide or something
    private bool justHidden = false;

    /// <summary>
    /// Only an exact empty string hides a text; null still leaves it shown. The image is hidden
    /// only when the sprite is null.
    /// </summary>
    public void Show(string title, Sprite image, string content)
    {
        justHidden = false;
        pauseMenuPanel.Show();

        TitleText.text = title;
        TitleText.gameObject.SetActive(title != string.Empty);

        ContentImage.sprite = image;
        ContentImage.gameObject.SetActive(image != null);

        ContentText.text = content;
        ContentText.gameObject.SetActive(content != string.Empty);

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        pauseMenuPanel.Hide();
        // Set after hiding so IsActive_KURWAMAC still reports true once while the panel slides
        // out.
        justHidden = true;
    }

    public bool IsActive
    {
        get
        {
            return pauseMenuPanel.IsShowed;
        }
    }

    //just HACK to make sure that after a slide it will still be evaluated as active. It resets in onDisable()
    //ok, it is probably not a hack, but still something that I would like to put under this name (it just works)
    public bool IsActive_KURWAMAC
    {
        get
        {
            if (pauseMenuPanel.IsShowed)
                return true;

            // One-shot: the first read after Hide returns true and clears the flag. Later reads
            // follow the panel alone.
            if (justHidden)
            {
                justHidden = false;
                return true;
            }

            return false;
        }
    }



    /// <summary>
    /// Cleared so a pending flag does not carry over to the next time the object is enabled.
    /// </summary>
    void OnDisable()
    {
        justHidden = false;
    }

	/// <summary>
	/// The pad navigates the shown popup once it has finished sliding in.
	/// </summary>
	void Update()
	{
		if (pauseMenuPanel.IsShowed && pauseMenuPanel.FinishedSliding)
			MCInput.UINavigationProceed(MadCarnageBase.GetInstance().EventSystem, ref currentSelectedItem, 0);
	}
}
