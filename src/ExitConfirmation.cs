/*
 * Runs a popup that asks whether to leave the game, worded by whether the game is a skirmish. Show
 * slides the panel in, moves focus to the first selectable and turns on navigation at the end of
 * the frame. Hide clears the flag, resets focus and slides the panel out. While on is true, Update
 * passes UI navigation through MCInput. Confirm and Cancel do nothing while MCInput is locked, and
 * Confirm exits through the game pause menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ExitConfirmation : GameHudPopup {

	public SlideablePopup exitConfirmationPanel;
	[SerializeField]
	private Selectable m_firstSelectedItem;
	public Selectable currentSelectedItem;
	public bool on = false;
	public Text questionText;

	public ExitConfirmation() {}

	private void Awake() {
		this.InitMCB();
	}

	public void Hide() {
		on = false;
		OnResetWindowClose();
		exitConfirmationPanel.Hide();
	}

	public void Show() {
		if(this.questionText) {
			if( MadCarnageBase.GetInstance().GetGame().IsSkirmish ) {
				this.questionText.text = "Are you sure you want to exit to main menu?";
			} else {
				this.questionText.text = "Are you sure you want to exit to campaign map?";
			}
		}
		exitConfirmationPanel.Show();
		MCInput.ResetFocus(mcb.EventSystem, ref currentSelectedItem, m_firstSelectedItem, 0);
		StartCoroutine( WaitForEnable() );
	}

	IEnumerator WaitForEnable() {
		yield return new WaitForEndOfFrame();
		on = true;
	}

	public void Confirm() {
		if(MCInput.IsLocked) return;
		mcb.GamePauseMenu.Exit();
	}

	public void Cancel() {
		if(MCInput.IsLocked) return;
		Hide();
	}

	public void OnResetWindowClose() {
		MCInput.ResetFocus(mcb.EventSystem, ref currentSelectedItem, m_firstSelectedItem, 0);
		StartCoroutine( WaitAfterClosingRestartPopup() );
	}
	IEnumerator WaitAfterClosingRestartPopup() {
		yield return new WaitForEndOfFrame();
		on = false;
	}

	void Update() {
		if (on)
			MCInput.UINavigationProceed(mcb.EventSystem, ref currentSelectedItem, 0);
	}
}
