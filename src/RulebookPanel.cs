/*
 * Pages through a rulebook. The RulebookPage components under PagesRoot, found once in Awake
 * including inactive ones, form an ordered page list. Each time the panel is enabled every page is
 * hidden and the first is shown. On-screen buttons or pad shoulder buttons then step one page at a
 * time, with Prev and Next hidden at the ends. Going back hands control to GameMenu.BackToMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class RulebookPanel : MonoBehaviour {
    public Button PrevRuleButton;
    public Button NextRuleButton;
    public Button BackToMenuButton;
    public Transform PagesRoot;
    [SerializeField]
    public GameMenu m_gameMenu;

    private RulebookPage[] pages;
    private int currentPageIndex = -1;

    void Awake()
    {
        // The true argument includes inactive pages; hierarchy order sets the page indices.
        pages = PagesRoot.GetComponentsInChildren<RulebookPage>(true);
    }

    void OnEnable()
    {
        // currentPageIndex keeps its value while the panel is disabled, so every page is hidden
        // here before page 0 is shown.
        for (int i = 0; i < pages.Length; i++)
        {
            SetPageVisibility(i, false);
        }
        SetCurrentPage (0);

    }

    public void SetEventSystem( EventSystem eventSystem )
    {
        SetEventSystem( PrevRuleButton, eventSystem );
        SetEventSystem( NextRuleButton, eventSystem );
        SetEventSystem( BackToMenuButton, eventSystem );
    }
	
	private void SetEventSystem( Button button, EventSystem eventSystem )
	{
        if (button)
        {
            // A button without ButtonSounds logs an error with its name; a null button is skipped.
            ButtonSounds bs = button.GetComponent<ButtonSounds>();
            if (bs)
            {
                bs.eventSystem = eventSystem;
            }
            else
            {
                Debug.LogError("SetEventSystem: " + button.name );
            }
        }
	}

    public void ShowButtonOnClick()
    {
        // Activating the panel runs OnEnable, which resets it to the first page.
        gameObject.SetActive(true);
        m_gameMenu.ResetFocus();
    }

    void Update()
    {
        if (MCInput.IsLocked)
        {
            return;
        }

        if (Singleton<MCInput>.CheckInstance(true))
        {
            MCPlayerHID hid = MCInput.GetHID(0);
            if (hid == null)
            {
                return;
            }

            // The else-if chain handles one action per frame, with L taking priority; L and R act
            // only when the matching button is visible, the same limit the screen shows.
            if (hid.ButtonLDown())
            {
                if (PrevRuleButton.gameObject.activeSelf)
                {
                    PrevRuleButtonOnClick();
                }
            }
            else if (hid.ButtonRDown())
            {
                if (NextRuleButton.gameObject.activeSelf)
                {
                    NextRuleButtonOnClick();
                }
            }
            else if (hid.ButtonDownDown())
            {
                BackToMenuButtonOnClick();
            }
        }
    }

    private void SetCurrentPage (int newCurrentPageIndex) {
        // -1 means no page is shown. The old page and both arrows are hidden first, then the new
        // page is shown with Prev only past page 0 and Next only before the last; with 3 pages,
        // index 2 shows Prev but not Next.
        if(currentPageIndex != -1) {
            SetPageVisibility (currentPageIndex, false);

            currentPageIndex = -1;
            PrevRuleButton.gameObject.SetActive(false);
            NextRuleButton.gameObject.SetActive(false);
        }

        currentPageIndex = newCurrentPageIndex;
        if (currentPageIndex != -1)
        {
            SetPageVisibility (currentPageIndex, true);
            PrevRuleButton.gameObject.SetActive (currentPageIndex > 0);
            NextRuleButton.gameObject.SetActive (currentPageIndex < pages.Length - 1);
        }
    }

    private void SetPageVisibility (int pageIndex, bool visibility) {
        pages [pageIndex].gameObject.SetActive (visibility);
    }

	#region Buttons
	/// <summary>
	/// Previouies the rule button on click.
	/// </summary>
    public void PrevRuleButtonOnClick ()
    {
        // Already on the first page: no change and no click sound.
        if (currentPageIndex <= 0)
            return;

        SetCurrentPage (currentPageIndex - 1);
        
        if (Singleton<MCMusicManager>.CheckInstance(true))
        {
            MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceKlikB, 1.0f);
        }
    }

	/// <summary>
	/// Nexts the rule button on click.
	/// </summary>
    public void NextRuleButtonOnClick ()
    {
        // Already on the last page: no change and no click sound.
        if (currentPageIndex >= pages.Length - 1)
            return;

        SetCurrentPage (currentPageIndex + 1);
        
        if (Singleton<MCMusicManager>.CheckInstance(true))
        {
            MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceKlikB, 1.0f);
        }
    }
    
	/// <summary>
	/// Backs to menu button on click.
	/// </summary>
    public void BackToMenuButtonOnClick ()
    {
        m_gameMenu.BackToMenu();   
    }

	#endregion
}
