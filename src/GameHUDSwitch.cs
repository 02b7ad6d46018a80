/*
 * Swings the next-turn and pause panels in and out by rotating them about z: hidden at -90 and 90
 * degrees, shown at 0. Start puts them at the hidden angles. OnStart shows them after an optional
 * delay and tells the unit HUD to unblock once the delay and the animation are over.
 * OnPlayerTurnBegin shows them at once and OnPlayerTurnFinish hides them.
 */
using UnityEngine;
using System.Collections;

public class GameHUDSwitch : MonoBehaviour {
	public GameHUDSwitchUnitHUD gameHUDSwitchUnitHUD;
	public NextTurnButtonInfo nextTurnButtonInfo;
	public PauseButtonInfo pauseButtonInfo;
	public TurnInfoTextBackground turnInfoTextBackground;
	public AnimationCurve ac;
	public float showHideDuration = 0.5f;

	public GameHUDSwitch() {}

	private void Start () {
		nextTurnButtonInfo.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
		pauseButtonInfo.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
	}

	public void OnStart (float waitDuration) {
		StartCoroutine( this.ShowAnim(waitDuration) );
		// For example, a wait of 1.2 with showHideDuration 0.5 unblocks after 1.7 s, and a
		// negative wait counts as 0, giving 0.5 s.
		gameHUDSwitchUnitHUD.WaitAndUnblocked(Mathf.Max(waitDuration, 0f) + showHideDuration);
	}

	public void OnPlayerTurnBegin() {
		StartCoroutine( this.ShowAnim(-1f) );
	}

	public void OnPlayerTurnFinish() {
		StartCoroutine( this.HideAnim() );
	}

	IEnumerator ShowAnim( float waitDuration ) {
		// OnPlayerTurnBegin passes -1, so only a positive value delays the show.
		if(waitDuration > 0f) {
			yield return new WaitForSeconds(waitDuration);
		}
		Vector3 nextTurnAngles = nextTurnButtonInfo.transform.localEulerAngles;
		Vector3 pauseAngles = pauseButtonInfo.transform.localEulerAngles;
		for(float tm = 0; tm < showHideDuration; ) {
			float ratio = tm / showHideDuration;
			// If ac(0.5) is 0.5, next-turn sits at -45 and pause at 45 halfway through.
			nextTurnAngles.z = -90f + ac.Evaluate(ratio) * 90f;
			nextTurnButtonInfo.transform.localEulerAngles = nextTurnAngles;
			pauseAngles.z = 90f - ac.Evaluate(ratio) * 90f;
			pauseButtonInfo.transform.localEulerAngles = pauseAngles;
			tm+=Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// The end angles are set exactly because the loop stops before ratio reaches 1.
		nextTurnAngles.z = 0f;
		nextTurnButtonInfo.transform.localEulerAngles = nextTurnAngles;
		pauseAngles.z = 0f;
		pauseButtonInfo.transform.localEulerAngles = pauseAngles;
		pauseButtonInfo.On();
		yield return null;
	}

	IEnumerator HideAnim() {
		nextTurnButtonInfo.Off();
		pauseButtonInfo.Off();
		// Waits for the pause button's own slide-out, timed by its controls' showHideDuration,
		// before the panels rotate away.
		yield return new WaitForSeconds( pauseButtonInfo.controls.showHideDuration );

		Vector3 nextTurnAngles = nextTurnButtonInfo.transform.localEulerAngles;
		Vector3 pauseAngles = pauseButtonInfo.transform.localEulerAngles;
		for(float tm = 0; tm < showHideDuration; ) {
			float ratio = tm / showHideDuration;
			nextTurnAngles.z = ac.Evaluate(ratio) * -90f;
			nextTurnButtonInfo.transform.localEulerAngles = nextTurnAngles;
			pauseAngles.z = ac.Evaluate(ratio) * 90f;
			pauseButtonInfo.transform.localEulerAngles = pauseAngles;
			tm+=Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		nextTurnAngles.z = -90f;
		nextTurnButtonInfo.transform.localEulerAngles = nextTurnAngles;
		pauseAngles.z = 90f;
		pauseButtonInfo.transform.localEulerAngles = pauseAngles;

		yield return null;
	}
}
