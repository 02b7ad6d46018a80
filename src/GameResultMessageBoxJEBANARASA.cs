/*
 * Shows the end-of-match result. It fills in a title from the result code, the parts gained by
 * finishing the campaign level, per-player stats, and a Next button whose job depends on the
 * outcome. Show must run first, because it sets whatNext, which OnNextButtonPressed reads to
 * either advance to the next level through the pause menu or restart. Restart either reloads at
 * once or opens the restart popup. While that popup is open, this box's Update does nothing until
 * the popup calls OnResetWindowClose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameResultMessageBoxJEBANARASA : SlideablePopup
	{
	public Text TitleText;
	public Button MenuButton;
	public Button NextButton;
	public Button GarageButton;
	public Text GarageButtonNumOfFreePartsText;
	public GameObject YouGainedGameObject;
	public Text YouGainedNumOfPartsText;

	/// <summary>
	/// Awake replaces this list with one UIStats per player slot, placed by idPlayer.
	/// </summary>
	List<UIStats> PlayersStats = new List<UIStats>(3);

	[SerializeField]
	private Selectable m_firstSelectedItem;
	public Selectable m_currentSelectedItem;

	protected override void Update()
	{
		// With the restart popup open, neither the base Update nor navigation runs.
		if (restartPopupActive)
			return;

		base.Update();

		if (gameObject.activeSelf)
			MCInput.UINavigationProceed(mcb.EventSystem, ref m_currentSelectedItem, 0);
	}

	private bool restartPopupActive = false;

	/// <summary>
	/// 0 means no action, 1 means next level, 2 means restart; ShowHideNextButton sets it.
	/// </summary>
	int whatNext = 0;
	public void Show(Game game, int result)
	{
		base.Show();

		if (Singleton<MCMusicManager>.CheckInstance(true))
			Singleton<MCMusicManager>.Instance.Save();

		whatNext = 0; //nothing

		if (game.IsSkirmish)
			MenuButton.GetComponentInChildren<Text>().text = "MENU";
		else
			MenuButton.GetComponentInChildren<Text>().text = "MAP";

		MCInput.ResetFocus(mcb.EventSystem, ref m_currentSelectedItem, m_firstSelectedItem, 0);

		TitleText.text = "-----";
		int numOfAddedParts = 0;

		// result is a player id, or 999 for a draw, or 1000 for a cancelled match. A draw finishes
		// the level as Draw and turns Next into Restart.
		if (result == 999) // draw
		{
			TitleText.text = "Draw";
			if (Singleton<GameManager>.CheckInstance(true))
				numOfAddedParts = Singleton<GameManager>.Instance.FinishCurrentLevel(GameManager.CampaignLevelResult.Draw);

			ShowHideNextButton(false);
		}
		else
		{
			Player player = game.HasPlayer(result);

			if (player != null)
			{
				// Human-versus-human games name the winner; otherwise the title is worded for the
				// human side.
				if (game.Is(Game.PlayersType.HumanVsHuman))
				{
					if (player != null)
					{
						if (game.IsSkirmish)
							TitleText.text = player.gameStat.PlayerName + " WON!";
						else
							TitleText.text = player.tribe.Name + " WON!";
					}
				}
				else
				{
					if (player.IsHuman)
					{
						TitleText.text = "YOU WON!";
					}
					else
					{
						TitleText.text = "YOU LOST!";
					}
				}

				// Only a human win finishes the level as HumanWin. Next then means next level in a
				// campaign and Restart in a skirmish. An AI win goes through ShowLostResult.
				if (player.IsHuman)
				{
					if (Singleton<GameManager>.CheckInstance(true))
						numOfAddedParts = Singleton<GameManager>.Instance.FinishCurrentLevel(GameManager.CampaignLevelResult.HumanWin);

					if (game.IsSkirmish)
						ShowHideNextButton(false);
					else
						ShowHideNextButton(true);
				}
				else
				{
					numOfAddedParts = ShowLostResult(game, result);
				}
			}
			else if (result == 1000) // canceled
			{
				TitleText.text = "YOU LOST!";
				numOfAddedParts = ShowLostResult(game, result);
			}
			else
			{
				Debug.LogError("GameResultMessageBox.Show");
			}
		}

		// The garage button and gained-parts line appear only in a campaign. The button shows
		// UpgradePoints, and the gained line shows only when numOfAddedParts is above 0.
		if (game.IsSkirmish)
		{
			GarageButton.gameObject.SetActive(false);
			YouGainedGameObject.SetActive(false);
		}
		else
		{
			GarageButton.gameObject.SetActive(true);
			if (Singleton<GarageData>.CheckInstance(true))
			{
				GarageButtonNumOfFreePartsText.text = Singleton<GarageData>.Instance.UpgradePoints.ToString();

				if (numOfAddedParts > 0)
				{
					YouGainedGameObject.SetActive(true);
					YouGainedNumOfPartsText.text = numOfAddedParts.ToString();
				}
				else
				{
					YouGainedGameObject.SetActive(false);
				}
			}
			else
			{
				GarageButtonNumOfFreePartsText.text = "--";
				YouGainedGameObject.SetActive(false);
			}
		}
		int noOfPlayers = game.players.Count;
		// Slots past the player count are reset and hidden; for example, with 2 players the third
		// slot is hidden.
		for (int i = 0; i < PlayersStats.Count; i++)
		{
			if (i < noOfPlayers)
			{
				PlayersStats[i].SetStats(game.GetPlayer(i).gameStat);
				PlayersStats[i].Show();
			}
			else
			{
				PlayersStats[i].ResetStats();
				PlayersStats[i].Hide();
			}
		}

		if (Singleton<GameManager>.CheckInstance(true))
		{
			// The garage button stays hidden while PlayerProgress is below 3, even in a campaign.
			if (Singleton<GameManager>.Instance.PlayerProgress < 3)
				GarageButton.gameObject.SetActive(false);
		}
	}

	private int ShowLostResult(Game game, int result)
	{
		int numOfAddedParts = 0;
		if (Singleton<GameManager>.Instance)
		if (Singleton<GameManager>.CheckInstance(true))
			numOfAddedParts = Singleton<GameManager>.Instance.FinishCurrentLevel(GameManager.CampaignLevelResult.HumanLost);

		ShowHideNextButton(false);

		return numOfAddedParts;
	}

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();

		UIStats[] stats = GetComponentsInChildren<UIStats>();
		// Exactly three UIStats are expected, each with an idPlayer of 0, 1 or 2. Otherwise an
		// error is logged and the list stays empty, so Show fills no stats.
		if (stats.Length != 3)
		{
			Debug.LogError("GameResultMessageBoxNEW : playersUIStats.Length != 3");
		}
		else
		{
			PlayersStats = new List<UIStats>(3);
			PlayersStats.Add(null);
			PlayersStats.Add(null);
			PlayersStats.Add(null);
			for (int i = 0; i < stats.Length; i++)
			{
				UIStats stat = stats[i];
				PlayersStats[stat.idPlayer] = stat;
			}
		}
	}

	public void OnNextButtonPressed()
	{
		if (MCInput.IsLocked)
			return;

		// When whatNext is 0, pressing Next does nothing.
		if (whatNext == 1)
		{
			GamePauseMenu gpm = MadCarnageBase.GetInstance().GamePauseMenu;
			gpm.NextMap();
		}
		else if (whatNext == 2)
		{
			Restart();
		}
	}

	public void OnResetWindowClose()
	{
		MCInput.ResetFocus(mcb.EventSystem, ref m_currentSelectedItem, m_firstSelectedItem, 0);
		StartCoroutine(WaitAfterClosingRestartPopup());
	}

	IEnumerator WaitAfterClosingRestartPopup()
	{
		yield return new WaitForEndOfFrame();
		restartPopupActive = false;
	}

	public void Restart()
	{
		if (MCInput.IsLocked)
			return;

		MadCarnageBase madCarnageBase = MadCarnageBase.GetInstance();
		// Same rule as the pause menu, but the popup is opened with isPauseMenu false so its Hide
		// reports back here.
		if (!madCarnageBase.GetGame().IsSkirmish || madCarnageBase.GetGame().dropZoneGamePhaseZero.Is(DropZoneGamePhaseZero.State.Started) == true) //"Skip setup." patch.
		{
			mcb.GameRestartMenu.CleanRestart();
		}
		else
		{
			mcb.GameRestartMenu.Show(this, false);
			restartPopupActive = true;
		}
	}

	void ShowHideNextButton(bool nextEnabled)
	{
		whatNext = 0; ///nothing
		if (nextEnabled)
		{
			if (Singleton<GameManager>.CheckInstance(true))
			{
				bool isLastLevel = false;
				int currentLevel = Singleton<GameManager>.Instance.CurrentLevel;
				// The last level is reached when CurrentLevel is at least the last index; for
				// example, with 5 names, level 4 hides Next and leaves whatNext at 0.
				if (
					(currentLevel >= Singleton<GameManager>.Instance.CampaignLevelNames.Count - 1)
					)
					isLastLevel = true;

				if (isLastLevel)
				{
					NextButton.gameObject.SetActive(false);
					// Passing true to GetComponentInChildren still finds the text now that the
					// button is inactive.
					NextButton.GetComponentInChildren<Text>(true).text = "???NEXT???";
					whatNext = 0; ///nothing
				}
				else
				{
					NextButton.gameObject.SetActive(true);
					NextButton.GetComponentInChildren<Text>().text = "NEXT LEVEL";
					whatNext = 1; ///next level
				}
			}
		}
		else
		{
			// With Next not allowed, the button becomes Restart.
			NextButton.gameObject.SetActive(true);
			NextButton.GetComponentInChildren<Text>().text = "RESTART";
			whatNext = 2; ///restart
		}
	}
}
