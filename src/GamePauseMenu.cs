/*
 * Runs the in-game pause menu for the controller that opened it. Opening records that controller
 * and slides the panel in, and each frame that controller's input does one of three things: it
 * closes the menu, dismisses the controls popup, or moves focus through the menu items. Restart,
 * garage, exit and next-map actions save sound settings where they do so and then hand off to
 * scene loading or to the restart popup. That popup calls back through OnResetWindowClose when it
 * closes. Most actions do nothing while MCInput reports a lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePauseMenu : GameHudPopup
{
	/// <summary>
	/// Stays true for the frame after any open or close, because justPauseOnOff is cleared only at
	/// the start of the next unblocked Update.
	/// </summary>
	public bool IsPaused { get { return isPaused || justPauseOnOff; } }
	public bool IsInRestartPopup { get { return restartPopupActive; } }
	public bool IsInControlsPopup { get { return controlsPopupActive; } }
	public bool IsInExitPopup { get { return mcb.ExitConfirmation.on; } }

	public SlideablePopup pauseMenuPanel;

	private bool restartPopupActive = false;
	private bool controlsPopupActive = false;

	private bool isPaused = false;

	public Text musicOnOffText;
	public Text gameSoundOnOffText;
	public Text fastAnimationOnOffText;

	[SerializeField]
	private Selectable m_firstSelectedItem;
	public Selectable currentSelectedItem;

	/// <summary>
	/// Stays -1 until OpenPauseMenu sets it; it picks the only controller whose input Update reads.
	/// </summary>
	[ShowOnly]
	public int PlayerHidIndex = -1;

	/// <summary>
	/// Set by every open and close, and cleared by Update unless the restart or exit popup blocks
	/// it.
	/// </summary>
	private bool justPauseOnOff = false;

	public override void Init()
	{
		InitMCB();

		if (Singleton<MCMusicManager>.CheckInstance(true))
		{
			Singleton<MCMusicManager>.Instance.UpdateToggleMusicButtonText(musicOnOffText);
			Singleton<MCMusicManager>.Instance.UpdateToggleSfxButtonText(gameSoundOnOffText);
            Singleton<MCMusicManager>.Instance.UpdateToggleFastAnimationButtonText(fastAnimationOnOffText);
		}
		// Leaves the menu closed and saves sound settings, unless input is locked, in which case
		// Resume returns first. Clearing justPauseOnOff afterwards makes IsPaused false at once
		// instead of one frame later.
		Resume();
		justPauseOnOff = false;
	}

	void Update()
	{
		// While the restart or exit popup is up, this menu ignores input and leaves justPauseOnOff
		// untouched until they close.
		if (restartPopupActive || IsInExitPopup)
			return;

		if (justPauseOnOff)
		{
			justPauseOnOff = false;
		}

		if(IsPaused)
		{
			MCPlayerHID hid = MCInput.GetHID(PlayerHidIndex);
			// When GetHID returns null, no input is handled this frame.
			if (hid != null)
			{
				// The Menu button closes the pause menu, with the controls popup if it is open, only
				// after the slide has finished, so the same press cannot reopen and close it mid-slide.
				if (pauseMenuPanel.FinishedSliding
					&& hid.ButtonMenuDown())
				{
					if (IsInControlsPopup)
						HideControls();
					Resume();
					return;
				}
		
				if (IsInControlsPopup)
				{
					// With the controls popup open, Down only closes it, and menu navigation waits
					// until it is gone.
					if (hid.ButtonDownDown())
						HideControls();
				}
				else
				{
					MCInput.UINavigationProceed(mcb.EventSystem, ref currentSelectedItem, PlayerHidIndex);
				}
			}
		}
	}

	public void OpenPauseMenu()
	{
		Game game = MadCarnageBase.GetInstance().GetGame();

		// The menu opens only for the active player, and only if that player is not AI; otherwise
		// nothing happens.
		if (game.ActivePlayer == null)
			return;

		if (game.ActivePlayer.IsAI)
			return;

		OpenPauseMenu(game.ActivePlayer.HidID);
	}
	public void OpenPauseMenu(int playerHidIndex)
	{
		PlayerHidIndex = playerHidIndex;

		pauseMenuPanel.Show();
		isPaused = true;
		justPauseOnOff = true;

		// Focus goes back to the first item for the pausing controller, so navigation starts from
		// the same place each time.
		MCInput.ResetFocus(mcb.EventSystem, ref currentSelectedItem, m_firstSelectedItem, PlayerHidIndex);
	}

	public void Resume()
	{
		if (MCInput.IsLocked)
			return;

		SaveSoundSettings();

		pauseMenuPanel.Hide();
		isPaused = false;
		justPauseOnOff = true;
	}

	public void CleanRestart()
	{
		if (MCInput.IsLocked)
			return;

		SaveSoundSettings();
		mcb.GameRestartMenu.CleanRestart();
	}

	public void OnResetWindowClose()
	{
		// The restart popup calls this from its Hide. Focus is reset for controller 0, not for
		// PlayerHidIndex.
		MCInput.ResetFocus(mcb.EventSystem, ref currentSelectedItem, m_firstSelectedItem, 0);
		StartCoroutine(WaitAfterClosingRestartPopup());
	}

	IEnumerator WaitAfterClosingRestartPopup()
	{
		// Clearing the flag at end of frame keeps Update ignoring input for the rest of the frame
		// in which the popup closed.
		yield return new WaitForEndOfFrame();
		restartPopupActive = false;
	}

	public void Restart()
	{
		if (MCInput.IsLocked)
			return;

		MadCarnageBase madCarnageBase = MadCarnageBase.GetInstance();
		// Campaign games, and skirmishes whose drop-zone phase zero is Started, restart straight
		// away. Other skirmishes first open the restart popup with isPauseMenu true, so its Hide
		// reports back to this menu.
		if (!madCarnageBase.GetGame().IsSkirmish || madCarnageBase.GetGame().dropZoneGamePhaseZero.Is(DropZoneGamePhaseZero.State.Started) == true) //"Skip setup." patch.
		{
			CleanRestart();
		}
		else
		{
			mcb.GameRestartMenu.Show(pauseMenuPanel, true);
			restartPopupActive = true;
		}
	}

	private void SetOnlyOneControllerRequired()
	{
		MCInput.SetNumberOfRequiredControls(1);
	}

	public void Garage()
		{
		if (MCInput.IsLocked)
			return;

		// Leaving the match drops the required controller count to 1 before saving and loading the
		// garage.
		SetOnlyOneControllerRequired();
		SaveSoundSettings();

		if (Singleton<MCSceneLoadingManager>.CheckInstance(true))
			Singleton<MCSceneLoadingManager>.Instance.LoadGarage();
	}

	public void ExitRequest()
	{
		mcb.ExitConfirmation.Show();
	}

	public void Exit()
	{
		if (MCInput.IsLocked)
			return;

		SetOnlyOneControllerRequired();
		SaveSoundSettings();

		if (Singleton<MCSceneLoadingManager>.CheckInstance(true))
		{
			// A skirmish exits to the main menu; a campaign game exits to the campaign map.
			if (MadCarnageBase.GetInstance().GetGame().IsSkirmish)
				Singleton<MCSceneLoadingManager>.Instance.LoadMainMenu();
			else
				Singleton<MCSceneLoadingManager>.Instance.LoadCampaignMap();
		}
	}

	private void SaveSoundSettings()
	{
		if (Singleton<MCMusicManager>.CheckInstance(true))
			Singleton<MCMusicManager>.Instance.Save();
	}

	public void NextMap()
	{
		if (MCInput.IsLocked)
			return;

		if (Singleton<MCSceneLoadingManager>.CheckInstance(true) && Singleton<GameManager>.CheckInstance(true))
		{
			// Loads CurrentLevel + 1, for example level 3 from level 2. The log line indexes
			// CampaignLevelNames with that number, so a next level has to exist.
			int nextLevel = Singleton<GameManager>.Instance.CurrentLevel + 1;
			Singleton<MCSceneLoadingManager>.Instance.LoadLevel(nextLevel);
			Debug.Log("NextMap() " + nextLevel + " " + Singleton<GameManager>.Instance.CampaignLevelNames[nextLevel]);
		}
	}

	public void Next()
	{
		if (MCInput.IsLocked)
			return;
	}

	public void ChangeMusicSetting()
	{
		if (MCInput.IsLocked)
			return;

		MCMusicManager.ToggleMusic(musicOnOffText);
	}

	public void ChangeGameSoundSetting()
	{
		if (MCInput.IsLocked)
			return;

		// ToggleSfx returns the new state, and the board is given it so in-game sounds follow the
		// setting.
		bool gameSoundEnabled = MCMusicManager.ToggleSfx(gameSoundOnOffText);
		if (MadCarnageBase.GetInstance())
		{
			Game game = MadCarnageBase.GetInstance().GetGame();
			if (game)
			{
				game.board.OnSfxOnOffChanged(gameSoundEnabled);
			}
		}
	}

		public void ChangeFastAnimationSetting()
	{
		if (MCInput.IsLocked)
			return;

		MCMusicManager.ToggleFastAnimation(fastAnimationOnOffText);
	}

	public void Controls()
{
	if (MCInput.IsLocked)
		return;

	MadCarnageBase gm = MadCarnageBase.GetInstance();
	mcb.ControlsPanel.Show();
	// Update reads this flag to send input to the controls popup instead of the menu.
	controlsPopupActive = true;
}

	public void HideControls()
{
	MadCarnageBase gm = MadCarnageBase.GetInstance();
	mcb.ControlsPanel.Hide();
	controlsPopupActive = false;
}

	public void InstaWin()
	{
		if (MCInput.IsLocked)
			return;

	}
	public void InstaLose()
	{
		if (MCInput.IsLocked)
			return;

	}
	public void InstaDraw()
	{
		if (MCInput.IsLocked)
			return;

	}
}
