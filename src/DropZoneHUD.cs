/*
 * Drives the drop zone phase's car deployment HUD for two players. UpdateAll shows or hides the
 * whole HUD from the phase state, moves UI focus to the active human player's first button, and
 * refreshes both players' button groups from the per-player car counts. Each frame, while the HUD
 * is enabled and the game is not paused, navigation input from the active human's device goes to
 * that player's group. Clicks from CarDeployButton reach the phase through OnClickDeployCarButton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DropZoneHUD : MonoBehaviour {
    [SerializeField]
    private EventSystem m_eventSystem;

    public PlayerCarDeployButtons player0CarDeployButtons;
    public PlayerCarDeployButtons player1CarDeployButtons;

    /// <summary>
    /// Fetched in Awake and fetched again by UpdateAll while still null; Update and the click
    /// handlers assume it is set.
    /// </summary>
    Game game;

	void Awake () {
        InitAll();
	}

    public void InitAll() {
        game = MadCarnageBase.GetInstance().GetGame ();
        UpdateAll ();
    }

    public void UpdateAll() {
        if (game == null) {
            game = MadCarnageBase.GetInstance().GetGame ();
        }

        // Deactivating the object also stops its Update calls, so navigation halts until a later
        // UpdateAll reactivates it.
        if (!game.dropZoneGamePhaseZero.Use || game.dropZoneGamePhaseZero.IsntActive) {
            gameObject.SetActive (false);
            return;
        }
        else {
            gameObject.SetActive (true);
        }

        // Only player IDs 0 and 1 have button groups; any other active ID gets no focus reset.
        if (game.ActivePlayer.IsHuman)
        {
            Player player = game.ActivePlayer;
            if (game.ActivePlayerID == 0)
            {
                // The current selection is passed by ref, so the call can replace the selection
                // stored in the group.
                MCInput.ResetFocus(m_eventSystem, ref player0CarDeployButtons.m_currentSelectedItem, player0CarDeployButtons.m_firstSelectedItem, player.HidID);
            }
            else if (game.ActivePlayerID == 1)
            {
                MCInput.ResetFocus(m_eventSystem, ref player1CarDeployButtons.m_currentSelectedItem, player1CarDeployButtons.m_firstSelectedItem, player.HidID);
            }
        }

        // Both groups are refreshed every time, so the inactive player's counts also stay current.
        player0CarDeployButtons.UpdateAll (game.dropZoneGamePhaseZero);
        player1CarDeployButtons.UpdateAll (game.dropZoneGamePhaseZero);
    }

    public void OnClickDeployCarButton(int playerIndex, Car.CarType carType) {
        game.dropZoneGamePhaseZero.DeployCarButtonClicked (playerIndex, carType);
    }

    public void OnClickDeployCarCancelButton(int playerIndex) {
        game.dropZoneGamePhaseZero.DeployCarCancelButtonClicked (playerIndex);
    }

    private void Update()
    {
        // Navigation runs only while the phase enables the HUD and the game is not paused, and
        // only for a human active player.
        if (gameObject.activeSelf && game.dropZoneGamePhaseZero.HudIsEnabled && game.IsntPaused) {
            Player player = game.ActivePlayer;
            if (player.IsHuman)
            {
                if (game.ActivePlayerID == 0)
                {
                    MCInput.UINavigationProceed(m_eventSystem, ref player0CarDeployButtons.m_currentSelectedItem, player.HidID);
                }
                else if (game.ActivePlayerID == 1)
                {
                    MCInput.UINavigationProceed(m_eventSystem, ref player1CarDeployButtons.m_currentSelectedItem, player.HidID);
                }
            }
        }
    }

}

/// <summary>
/// Holds one player's deploy buttons keyed by car type, plus an optional cancel button, and applies
/// the phase's counts and drag state to them.
/// </summary>
public class PlayerCarDeployButtons : MonoBehaviour {
	public Selectable m_firstSelectedItem;
	public Selectable m_currentSelectedItem;

    /// <summary>
    /// Built in Awake from the child CarDeployButtons; Dictionary.Add throws if two children share
    /// a CarType.
    /// </summary>
    public Dictionary<Car.CarType, CarDeployButton> CarDeployButtons;
    public CarDeployCancelButton cancelButton;

    /// <summary>
    /// Used as the first index into NumberOfCarsToCreate and compared with the dragged car's owner,
    /// so it must name a valid player before UpdateAll.
    /// </summary>
    public int PlayerIndex = -1;

	void Awake () {
        CarDeployButtons = new Dictionary<Car.CarType, CarDeployButton>();
        CarDeployButton[] cdBs = GetComponentsInChildren<CarDeployButton> ();
        foreach (CarDeployButton carDeployButton in cdBs) {
            CarDeployButtons.Add (carDeployButton.CarType, carDeployButton);
        }

        cancelButton = GetComponentInChildren<CarDeployCancelButton> ();
	}
    
    public void UpdateAll(DropZoneGamePhaseZero dropZoneGamePhaseZero) {
        foreach (KeyValuePair<Car.CarType, CarDeployButton> carDeployButtonPair in CarDeployButtons) {
            // Undef (random) has no count entry, so no count is looked up for it.
            if (carDeployButtonPair.Key == Car.CarType.Undef) {
                continue;                
            }
            // Counts are looked up by player first and then by type; a count of 2 for this type
            // shows x2.
            carDeployButtonPair.Value.SetNumberOfCars (dropZoneGamePhaseZero.NumberOfCarsToCreate[PlayerIndex][carDeployButtonPair.Key]);
        }

        if (dropZoneGamePhaseZero.CanCreateNewCar(PlayerIndex)) {
            foreach (KeyValuePair<Car.CarType, CarDeployButton> carDeployButtonPair in CarDeployButtons) {
                // While a new car can be created, the Undef button is always enabled. Typed buttons
                // are enabled only with a count above zero.
                if (carDeployButtonPair.Key == Car.CarType.Undef) {
                    carDeployButtonPair.Value.SetActive(true);
                    continue;                
                }
                carDeployButtonPair.Value.UpdateButton(dropZoneGamePhaseZero.NumberOfCarsToCreate[PlayerIndex][carDeployButtonPair.Key]);
            }
        }
        else {
            // When no new car can be created, every button, Undef included, is disabled.
            foreach (KeyValuePair<Car.CarType, CarDeployButton> carDeployButtonPair in CarDeployButtons) {
                carDeployButtonPair.Value.SetActive (false);
            }
        }

        // The Unity object test is false when no cancel button was found among the children.
        if (cancelButton) {
            if (dropZoneGamePhaseZero.draggedCar) {
                // The cancel button shows only for the player who owns the dragged car; the other
                // player's stays hidden.
                bool activity = dropZoneGamePhaseZero.draggedCar.ownerID == PlayerIndex;
                cancelButton.gameObject.SetActive (activity);
                cancelButton.SetActive (activity);
            } else {
                cancelButton.gameObject.SetActive (false);
                cancelButton.SetActive (false);
            }
        }
    }
}
