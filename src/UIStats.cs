/*
 * Fills one panel of Text labels from a Player.GameStat and shows or hides the labels together. It
 * can also repaint the panel from a newly constructed GameStat.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStats : MonoBehaviour
{
	public int idPlayer;
	public Text playerNameText;
	public Text startCarsAmountText;
	public Text carsDestroyedText;
	public Text carsLostText;
	public Text carsRammedText;
	public Text startRocketsAmountText;
	public Text rocketsFiredText;
	public Text rocketsHitsText;
	public Text roundsText;
	public Text drivenGridsText;
	public Text averageSpeedText;

	/// <summary>
	/// The player name label also takes the player's colour.
	/// </summary>
	public void SetStats(Player.GameStat playerStats)
	{
		playerNameText.text = playerStats.PlayerName;
		playerNameText.color = playerStats.PlayerColor;
		startCarsAmountText.text = playerStats.CarsAmount.ToString ();
		carsDestroyedText.text = playerStats.CarsDestroyed.ToString ();
		carsLostText.text = playerStats.CarsLost.ToString ();
		carsRammedText.text = playerStats.CarsRammed.ToString ();
		startRocketsAmountText.text = playerStats.RocketsAmount.ToString ();
		rocketsFiredText.text = playerStats.RocketsFired.ToString ();
		rocketsHitsText.text = playerStats.RocketsHits.ToString ();
		roundsText.text = playerStats.Rounds.ToString ();
		// These two use format F2, two decimals, so 12.5 shows as "12.50"; the other values use
		// default ToString.
		drivenGridsText.text = playerStats.DrivenGrids.ToString ("F2");
		averageSpeedText.text = playerStats.AverageSpeed.ToString("F2");
	}

	public void ResetStats()
	{
		// The labels show whatever values a default GameStat holds; they are not emptied.
		Player.GameStat gameStat = new Player.GameStat();
		SetStats (gameStat);
	}

	public void Show()
	{
		SetVisibility (true);
	}

	public void Hide()
	{
		SetVisibility (false);
	}

	/// <summary>
	/// Only the Text objects are toggled; this component's own GameObject stays active.
	/// </summary>
	public void SetVisibility(bool visibility)
	{
		playerNameText.gameObject.SetActive (visibility);
		startCarsAmountText.gameObject.SetActive (visibility);
		carsDestroyedText.gameObject.SetActive (visibility);
		carsLostText.gameObject.SetActive (visibility);
		carsRammedText.gameObject.SetActive (visibility);
		startRocketsAmountText.gameObject.SetActive (visibility);
		rocketsFiredText.gameObject.SetActive (visibility);
		rocketsHitsText.gameObject.SetActive (visibility);
		roundsText.gameObject.SetActive (visibility);
		drivenGridsText.gameObject.SetActive (visibility);
		averageSpeedText.gameObject.SetActive (visibility);
	}
}
