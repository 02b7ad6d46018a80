/*
 * Base component for a scripted game or tutorial event. It holds up to four popup pages, tracks
 * whether the event is active or expired, and exposes virtual hooks that the game calls at moves,
 * turns, car and field changes. The public Try and IsBlocked methods first veto the action while
 * the rules popup is open, and otherwise hand the decision to an overridable Spec method. Page 1
 * is shown through the tutorial HUD. Later pages are written straight into the rules popup, and
 * PopupPageDisplayed works out which page is showing by comparing the popup's contents with each
 * page.
 */
using UnityEngine;
using UnityEngine.UI;




public class GameEvent : MonoBehaviour
{
	/// <summary>
	/// Only SetExpired sets this, and nothing here clears it, so Activate alone cannot make
	/// ShouldBeProceeded true again after expiry.
	/// </summary>
	[ShowOnly] public bool expired = false;
	
	[Header("Popup")]
	public string PopupTitle;
	public Sprite PopupImage;
	public string PopupContent;

	public string PopupTitlePage2;
	public Sprite PopupImagePage2;
	public string PopupContentPage2;

	public string PopupTitlePage3;
	public Sprite PopupImagePage3;
	public string PopupContentPage3;

	public string PopupTitlePage4;
	public Sprite PopupImagePage4;
	public string PopupContentPage4;

	[ShowOnly] public bool active = true;

	/// <summary>
	/// The two properties are exact negations of each other: !(active &amp;&amp; !expired) equals
	/// !active || expired.
	/// </summary>
	protected bool ShouldBeProceeded { get { return active && !expired; } }
	protected bool ShouldntBeProceeded { get { return !active || expired; } }

	public bool IsExpired { get { return expired; } }

	/// <summary>
	/// Clears active as well, so a later Activate turns active back on while expired stays true.
	/// </summary>
	protected void SetExpired()
	{
		expired = true;
		active = false;
	}

	/// <summary>
	/// active is set before ActivateSpec runs, so an override already sees the event as active.
	/// </summary>
	public void Activate()
	{
		active = true;
		ActivateSpec();
	}

	public virtual void ActivateSpec()
	{

	}

	public virtual void OnMoveBegin(PawnMoveData pmd)
	{
	}

	public virtual void OnMoveFinish(PawnMoveData pmd)
	{
	}

	public virtual void OnTurnBegin()
	{
	}

	public virtual void OnTurnFinish()
	{
	}

	/// <summary>
	/// While the popup is open this returns false without calling the override. The default Spec
	/// repeats the popup check, so an override that calls base keeps the same rule.
	/// </summary>
	public bool TryTurnFinish()
	{
		if(MadCarnageBase.TutorialHUD.RulesPopupIsActive)
		{
			return false;
		}

		return TryTurnFinishSpec();
	}

	public virtual bool TryTurnFinishSpec()
	{
		return MadCarnageBase.TutorialHUD.RulesPopupIsntActive;
	}

	public virtual void NextTurnClicked()
	{
	}

	public virtual void OnGameBegin()
	{
	}

	/// <summary>
	/// The polarity is inverted compared with the Try methods: true means blocked, so an open popup
	/// returns true.
	/// </summary>
	public bool FinishGameIsBlocked(Game game)
	{
		if(MadCarnageBase.TutorialHUD.RulesPopupIsActive)
		{
			return true;
		}

		return FinishGameIsBlockedSpec(game);
	}

	public virtual bool FinishGameIsBlockedSpec(Game game)
	{
		return false || MadCarnageBase.TutorialHUD.RulesPopupIsActive;
	}

	public bool TryMove(Car car, Field field)
	{
		if(MadCarnageBase.TutorialHUD.RulesPopupIsActive)
		{
			return false;
		}

		return TryMoveSpec(car, field);
	}

	public virtual bool TryMoveSpec(Car car, Field field)
	{
		return MadCarnageBase.TutorialHUD.RulesPopupIsntActive;
	}

	public virtual void FieldActivated(Field field)
	{
	}

	public virtual void FieldDeactivated(Field field)
	{
	}

	public virtual void OnCarActivated(Car car)
	{
	}

	public virtual void OnCarDeactivated(Car car)
	{
	}

	public bool TryActivate(Car car)
    {
		if(MadCarnageBase.TutorialHUD.RulesPopupIsActive)
		{
			return false;
		}

		return TryActivateSpec(car);
	}

	public virtual bool TryActivateSpec(Car car)
	{
		return MadCarnageBase.TutorialHUD.RulesPopupIsntActive;
	}

	public virtual void OnFirstFrame()
	{

	}

	public virtual void OnBeginComicsFinished()
    {

    }

	public virtual void OnRemoveFromBoard(Car explodedCar)
	{

	}

	public virtual void OnAcceptButtonDown()
	{
	}

	public virtual void OnAIWithWayPointsMove(Car carWithAIWaypoint)
	{
	}

	/// <summary>
	/// True means the camera update is blocked; an open popup blocks it.
	/// </summary>
	public bool SetCameraPosAndSizeIsBlocked()
	{
		if(MadCarnageBase.TutorialHUD.RulesPopupIsActive)
        {
			return true;
        }

		return SetCameraPosAndSizeIsBlockedSpec();
	}

	public virtual bool SetCameraPosAndSizeIsBlockedSpec()
	{
		return MadCarnageBase.TutorialHUD.RulesPopupIsActive;
	}

	public bool AcceptDownEnabled()
	{
		if(MadCarnageBase.TutorialHUD.RulesPopupIsActive)
		{
			return false;
		}

		return AcceptDownEnabledSpec();

	}

	public virtual bool AcceptDownEnabledSpec()
    {
		return MadCarnageBase.TutorialHUD.RulesPopupIsntActive;
    }

	public virtual void OnShowPopup()
	{
	}

	public virtual void OnHidePopup()
	{
	}

	/// <summary>
	/// Parents the marker to the field at boardPos and zeroes its local position, so it sits at the
	/// field's origin. The marker is switched on before the lookup, so it stays active even when no
	/// field is found.
	/// </summary>
	protected void SetOnField(GameObject marker, BoardPosition boardPos)
	{
		if (marker == null)
		{
			Debug.LogError(string.Format("{0} - SetMarkerOnPos(BoardPosition {1})", boardPos, marker));
			return;
		}

		marker.gameObject.SetActive(true);

		Field field = MadCarnageBase.GetInstance().GetBoard().GetField(boardPos);

		if (field)
		{
			marker.transform.SetParent(field.transform);
			marker.transform.localPosition = Vector3.zero;
		}
		else
		{
			Debug.LogError(string.Format("{0} - SetMarkerOnPos(BoardPosition {1})", boardPos, marker));
		}
	}

	protected void ShowNextTurnButtonIndicator()
	{
		var madCarnageBase = MadCarnageBase.GetInstance();

		// Passing true lets the search find the indicator while it is inactive, which showing it
		// needs.
		var tutorialButtonIndicator = madCarnageBase.hudGame.NextTurnButton.GetComponentInChildren<TutorialButtonIndicator>(true);
		if(tutorialButtonIndicator != null)
        {
			tutorialButtonIndicator.gameObject.SetActive(true);
        }
	}

	protected void HideNextTurnButtonIndicator()
	{
		var madCarnageBase = MadCarnageBase.GetInstance();

		var tutorialButtonIndicator = madCarnageBase.hudGame.NextTurnButton.GetComponentInChildren<TutorialButtonIndicator>(true);
		if (tutorialButtonIndicator != null)
		{
			tutorialButtonIndicator.gameObject.SetActive(false);
		}
	}
	
	protected void SetNextTurnTextInfo()
	{
		var madCarnageBase = MadCarnageBase.GetInstance();

		// Shows "End Turn" as the title with empty content through the tutorial HUD.
		madCarnageBase.hudTutorial.Show(this, "End Turn", string.Empty, false);
	}

	protected void ShowPopup()
	{
		// The popup is shown only if at least one page-1 part differs from string.Empty or null.
		if(PopupTitle != string.Empty || PopupImage != null || PopupContent != string.Empty)
        {
			var madCarnageBase = MadCarnageBase.GetInstance();

			madCarnageBase.hudTutorial.ShowPopup(this, PopupTitle, PopupImage, PopupContent);
		}
	}

	/// <summary>
	/// Checks only page 2; pages 3 and 4 are reached through HasPopupPage.
	/// </summary>
	public bool HasFurtherPopupPages { get { return HasPopupPage(2); } }

	public bool HasPopupPage(int pageIndex)
    {
		// Any index outside 2 to 4 returns false, including 1.
		switch(pageIndex)
        {
			case 2: { return PopupTitlePage2 != string.Empty || PopupImagePage2 != null || PopupContentPage2 != string.Empty; }
			case 3: { return PopupTitlePage3 != string.Empty || PopupImagePage3 != null || PopupContentPage3 != string.Empty; }
			case 4: { return PopupTitlePage4 != string.Empty || PopupImagePage4 != null || PopupContentPage4 != string.Empty; }
		}

		return false;
    }

	public int PopupPageDisplayed
	{
		get
		{
			var tutorialRulesPopup = MadCarnageBase.TutorialHUD.RulesPopup;

			// Returns -1 when the popup is hidden or when its contents match no page.
			if(!tutorialRulesPopup.IsActive)
            {
				return -1;
            }

			// Pages are tested in order 1 to 4, so if two pages have the same title, sprite and
			// text, the lower index is returned.
			if(PopupTitle == tutorialRulesPopup.TitleText.text && PopupImage == tutorialRulesPopup.ContentImage.sprite && PopupContent == tutorialRulesPopup.ContentText.text)
			{
				return 1;
			}

			if (PopupTitlePage2 == tutorialRulesPopup.TitleText.text && PopupImagePage2 == tutorialRulesPopup.ContentImage.sprite && PopupContentPage2 == tutorialRulesPopup.ContentText.text)
			{
				return 2;
			}

			if (PopupTitlePage3 == tutorialRulesPopup.TitleText.text && PopupImagePage3 == tutorialRulesPopup.ContentImage.sprite && PopupContentPage3 == tutorialRulesPopup.ContentText.text)
			{
				return 3;
			}

			if (PopupTitlePage4 == tutorialRulesPopup.TitleText.text && PopupImagePage4 == tutorialRulesPopup.ContentImage.sprite && PopupContentPage4 == tutorialRulesPopup.ContentText.text)
			{
				return 4;
			}

			return -1;
		}
	}

	/// <summary>
	/// Overwrites the popup's fields without calling hudTutorial.ShowPopup, and any index outside 2
	/// to 4 leaves the popup unchanged. For example, if PopupPageDisplayed is 2 and HasPopupPage(3)
	/// is true, calling this with 3 advances the popup.
	/// </summary>
	public void DisplayFurtherPopupPage(int pageIndex)
    {
		var tutorialRulesPopup = MadCarnageBase.TutorialHUD.RulesPopup;

		switch(pageIndex)
        {
			case 2:
				{
					tutorialRulesPopup.TitleText.text = PopupTitlePage2;
					tutorialRulesPopup.ContentImage.sprite = PopupImagePage2;
					tutorialRulesPopup.ContentText.text = PopupContentPage2;
					break;
				}

				case 3:
				{
					tutorialRulesPopup.TitleText.text = PopupTitlePage3;
					tutorialRulesPopup.ContentImage.sprite = PopupImagePage3;
					tutorialRulesPopup.ContentText.text = PopupContentPage3;
					break;
				}

				case 4:
				{
					tutorialRulesPopup.TitleText.text = PopupTitlePage4;
					tutorialRulesPopup.ContentImage.sprite = PopupImagePage4;
					tutorialRulesPopup.ContentText.text = PopupContentPage4;
					break;
				}
		}
	}
}
