/*
 * Drives a tutorial overlay made of top and bottom text, a flashing button indicator, a continue
 * indicator and a rules popup, on behalf of the GameEvent in ownerEvent. Show records the caller
 * as owner and activates the HUD. Hide and HidePopup with an event act only for that owner or for
 * null, so one event cannot close another's text. Timed text and indicator flashes run as
 * coroutines whose handles are kept, so a new request stops the old one first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialHUD : MonoBehaviour
{
	public TutorialButtonIndicator indicator;
	public TutorialContinueIndicator continueIndicator;
	public GameObject continueIndicatorSwitch;
    public GameObject continueIndicatorPC;
    public GameEvent ownerEvent;
    public TutorialRulesPopup RulesPopup;

    /// <summary>
    /// Needs this HUD object to be active as well as the popup; RulesPopupIsntActive below is its
    /// exact negation.
    /// </summary>
    public bool RulesPopupIsActive {
        get { return gameObject.activeSelf && RulesPopup.IsActive; }
    }

    /// <summary>
    /// Unlike the other two, this reads the popup alone and ignores whether the HUD object is
    /// active.
    /// </summary>
    public bool RulesPopupIsActive_KURWAMAC {
        get { return RulesPopup.IsActive_KURWAMAC; }
    }

    public bool RulesPopupIsntActive {
        get { return !gameObject.activeSelf || !RulesPopupIsActive; }
    }

    // wersja bez limitu czasowego
    public void Show(GameEvent fromEvent, string newTextTop, string newTextBottom = "", bool showContinueIndicator = false)
    {
        // Both strings are wrapped in ShowInfo and routed to the ShowInfo overload, so the two
        // Show paths share one body.
        TutorialText.ShowInfo newTextTopShowInfo = new TutorialText.ShowInfo(newTextTop);
        TutorialText.ShowInfo newTextBottomShowInfo = new TutorialText.ShowInfo(newTextBottom);
        Show(fromEvent, newTextTopShowInfo, newTextBottomShowInfo, showContinueIndicator);

    }
    private void Update(){
    }

    /// <summary>
    /// Handle of the pending auto-hide from the timed Show.
    /// </summary>
    private Coroutine turnOffHUD;

    /// <summary>
    /// Filled lazily by CheckTutorialTexts from the children named TextTopBackground and
    /// TextBottomBackground.
    /// </summary>
    private TutorialText textTop;
	private TutorialText textBottom;

    public void ShowPopup(GameEvent fromEvent, string title, Sprite image, string content)
    {
        // fromEvent is not recorded; the popup's owner comes from an earlier Show or SetGameEvent.
        RulesPopup.Show(title, image, content);
    }

    public void HidePopup(GameEvent fromEvent)
    {
        // Null closes the popup for any owner. ownerEvent is cleared first, so the HidePopup below
        // finds null and skips the OnHidePopup callback.
        if (fromEvent == null || ownerEvent == fromEvent){
            ownerEvent = null;
            HidePopup();
        }
    }

	public void HidePopup()
	{
		RulesPopup.Hide();
        if (ownerEvent != null)
            ownerEvent.OnHidePopup();
	}

	public void OnHidePopupButtonClick(){
        // Assumes an owner is set. With page 2 shown, page 3 is requested; if the owner has no
        // page 3 the popup closes, otherwise it shows page 3 and stays open.
        if(ownerEvent.HasFurtherPopupPages){
            int currPage = ownerEvent.PopupPageDisplayed;
            int nextPage = currPage + 1;
            if(!ownerEvent.HasPopupPage(nextPage))
            {
                HidePopup();
                return;
            }
            ownerEvent.DisplayFurtherPopupPage(nextPage);
        } else {
            HidePopup();
        }
	}

    void UsePCContinueIndicator()
    {
        // The PC variant is always chosen: the switch indicator is hidden before the shared
        // indicator's visibility is set.
        continueIndicatorSwitch.SetActive(false);
        continueIndicatorPC.SetActive(true);
    }

    public void SetGameEvent(GameEvent fromEvent)
    {
        ownerEvent = fromEvent;
    }
    public void Show(GameEvent fromEvent, TutorialText.ShowInfo textTopShowInfo, TutorialText.ShowInfo textBottomShowInfo, bool showContinueIndicator = false)
	{
        ownerEvent = fromEvent;
        gameObject.SetActive(true);
		// Runs again in case the text references are not cached yet.
		CheckTutorialTexts();
		textTop.Set(textTopShowInfo);
        textBottom.Set(textBottomShowInfo);

        SetVisibilityContinueIndicator(showContinueIndicator);
    }

    public void SetVisibilityContinueIndicator(bool showContinueIndicator) {
        UsePCContinueIndicator();
        continueIndicator.gameObject.SetActive(showContinueIndicator);
    }

	// pokazuje tekst na czas
	public void Show(GameEvent fromEvent, string newTextTop, string newTextBottom, float duration)
	{
		// Only the newest duration counts. Show for 3 s and then for 1 s hides the HUD 1 s after
		// the second call.
		if (turnOffHUD != null)
			StopCoroutine(turnOffHUD);

		Show(fromEvent, newTextTop, newTextBottom, false);
		turnOffHUD = StartCoroutine(TurnOffHUD(fromEvent, duration));
	}

	public void Hide(GameEvent fromEvent)
	{
		if (fromEvent == null || ownerEvent == fromEvent)
		{
			if(turnOffIndicators != null)
				StopCoroutine (turnOffIndicators);

			indicator.gameObject.SetActive (false);
			RulesPopup.Hide ();
            ownerEvent = null;
			// Deactivating the GameObject also stops coroutines still running on this component.
			gameObject.SetActive(false);
		}
	}
	
	private void Awake()
	{
		CheckTutorialTexts();
		// The popup starts hidden whatever its state in the scene.
		RulesPopup.Hide ();
	}

	private void CheckTutorialTexts()
	{
		if (textTop == null)
			textTop = transform.Find("TextTopBackground").GetComponent<TutorialText>();

		if (textBottom == null)
			textBottom = transform.Find("TextBottomBackground").GetComponent<TutorialText>();
	}

	
	private Coroutine turnOffIndicators;

	public void FlashIndicators()
	{
		// If a flash is already running, the indicator is switched off and on in the same frame
		// before the one-second timer starts again.
		if(turnOffIndicators != null){
			StopCoroutine (turnOffIndicators);
			indicator.gameObject.SetActive (false);
			indicator.gameObject.SetActive (true);
		}

		indicator.gameObject.SetActive(true);
		turnOffIndicators = StartCoroutine(TurnOffIndicators(1f));
	}

	private IEnumerator TurnOffIndicators(float tm)
	{
		yield return new WaitForSeconds(tm);
		indicator.gameObject.SetActive(false);
		// Clearing the handle lets the next FlashIndicators see that no flash is running.
		turnOffIndicators = null;
		yield return null;
	}

	// wyłącza tekst po określonym czasie
	private IEnumerator TurnOffHUD(GameEvent fromEvent, float tm)
	{
		yield return new WaitForSeconds(tm);
		// Hide with the original event closes the HUD only if that event still owns it, so a newer
		// owner keeps its text.
		Hide(fromEvent);
		turnOffHUD = null;
		yield return null;
	}
}
