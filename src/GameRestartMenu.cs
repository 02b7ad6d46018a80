/*
 * Runs a restart confirmation popup that either the pause menu or the result box can open. Show
 * records which one opened it, and Hide calls that one's OnResetWindowClose so it takes focus back
 * and resumes its own input. Its buttons reload the match with a clean setup or reload a skirmish
 * keeping its configuration. Navigation uses controller 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameRestartMenu : GameHudPopup
{
	public SlideablePopup restartMenuPanel;
	[HideInInspector]
	public SlideablePopup instigator;

	// Use this for initialization
	void Awake()
	{
		InitMCB();
	}

	[SerializeField]
	private Selectable m_firstSelectedItem;
	public Selectable currentSelectedItem;

	private bool restartMenuOn = false;
	/// <summary>
	/// Decides which opener Hide notifies; every Show overwrites it.
	/// </summary>
	private bool startedFromPauseMenu = true;
	public void Hide()
	{
		restartMenuOn = false;

		if (startedFromPauseMenu)
			mcb.GamePauseMenu.OnResetWindowClose();
		else
			mcb.GameResultMessageBox.OnResetWindowClose();

		restartMenuPanel.Hide();
	}

	public void Show(SlideablePopup instigatorSlideable, bool isPauseMenu)
	{
		startedFromPauseMenu = isPauseMenu;
		instigator = instigatorSlideable;
		restartMenuPanel.Show();

		MCInput.ResetFocus(mcb.EventSystem, ref currentSelectedItem, m_firstSelectedItem, 0);
		// restartMenuOn turns on only at end of frame, so Update does not navigate in the frame in
		// which the popup opens.
		StartCoroutine(WaitForEnable());
	}

	IEnumerator WaitForEnable()
	{
		yield return new WaitForEndOfFrame();
		restartMenuOn = true;
	}

	public void Cancel()
	{
		if (MCInput.IsLocked)
			return;

		Hide();
	}

	public void CleanRestart()
	{
		if (MCInput.IsLocked)
			return;

		restartMenuPanel.Hide();
		// A skirmish is reloaded with ReloadSkirmish(false); a campaign game reloads GameManager's
		// current level.
		if (MadCarnageBase.GetInstance().GetGame().IsSkirmish)
		{
			if (Singleton<MCSceneLoadingManager>.CheckInstance(true))
				Singleton<MCSceneLoadingManager>.Instance.ReloadSkirmish(false);
		}
		else
		{
			if (Singleton<GameManager>.CheckInstance(true) && Singleton<MCSceneLoadingManager>.CheckInstance(true))
			{
				int currentLevel = Singleton<GameManager>.Instance.CurrentLevel;
				Singleton<MCSceneLoadingManager>.Instance.LoadLevel(currentLevel);
			}
		}
	}

	public void KeepConfigurationAndRestart()
	{
		if (MCInput.IsLocked)
			return;

		// Keeping the configuration works only for a skirmish; in a campaign game this only logs
		// an error.
		if (MadCarnageBase.GetInstance().GetGame().IsSkirmish)
		{
			if (Singleton<MCSceneLoadingManager>.CheckInstance(true))
			Singleton<MCSceneLoadingManager>.Instance.ReloadSkirmish(true);
		}
		else
		{
			Debug.LogError("KeepConfigurationAndRestart()");
		}
	}

	void Update()
	{
		if (restartMenuOn)
			MCInput.UINavigationProceed(mcb.EventSystem, ref currentSelectedItem, 0);
	}

}
