using System.Collections;
using UnityEngine;

public class ControlsButton : MonoBehaviour {

	private bool onOff = false;
	public AnimationCurve ShowYAnim;
	public float showHideDuration = 0.15f;

	public ControlsButton() {}

	/// <summary>
	/// Starts hidden at local y 70. onOff stays false until Show.
	/// </summary>
	private void Awake() {
		Vector3 lp = transform.localPosition;
		lp.y = 70f;
		transform.localPosition = lp;
		this.onOff = false;
	}

	/// <summary>
	/// Returns false if already shown or showing. onOff changes when an animation starts, and the
	/// new animation stops the running one.
	/// </summary>
	public bool Show() {
		if(onOff) return false;
		onOff = true;
		StopAllCoroutines();
		StartCoroutine(ShowAnim());
		return true;
	}

	public void Hide() {
		if(!onOff) return;
		onOff = false;
		StopAllCoroutines();
		StartCoroutine( HideAnim() );
	}

	/// <summary>
	/// Moves y along ShowYAnim from ratio 0 to 1 over showHideDuration. HideAnim runs the same
	/// curve backwards.
	/// </summary>
	IEnumerator ShowAnim() {
		Vector3 startPos = this.transform.localPosition;
		
		for(float tm = 0; tm < this.showHideDuration; ) {
			float ratio = tm / this.showHideDuration;
			startPos.y = ShowYAnim.Evaluate(ratio);
			this.transform.localPosition = startPos;
			tm += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// The loop ends before the ratio reaches 1, so the final curve value is set here.
		startPos.y = ShowYAnim.Evaluate(1);
		this.transform.localPosition = startPos;
		yield return null;
	}

	IEnumerator HideAnim() {
		Vector3 startPos = this.transform.localPosition;
		
		for(float tm = 0; tm < this.showHideDuration; ) {
			float ratio = 1 - tm / this.showHideDuration;
			startPos.y = ShowYAnim.Evaluate(ratio);
			this.transform.localPosition = startPos;
			tm += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		startPos.y = ShowYAnim.Evaluate(0);
		this.transform.localPosition = startPos;
		yield return null;
	}
}
