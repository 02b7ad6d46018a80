/*
 * Makes this object follow an anchor every frame, in edit mode too: it copies the anchor's
 * position, puts its z rotation into CarView.Angle and puts its rotation on the trails particles.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CarCurveAnimator : MonoBehaviour {
	public Transform MyAnchor;
	public CarView MyCarView;
	public Transform MyTrailsParticles;

	public CarCurveAnimator() {}

	private void Awake() {
		FindMyCarView();
	}

	private void Start() {
		FindMyCarView();
	}

	private void Update() {
		if(MyAnchor == null) return;
		transform.position = MyAnchor.position;
		FindMyCarView();
		MyCarView.Angle = MyAnchor.localEulerAngles.z;
		MyTrailsParticles.localEulerAngles = MyAnchor.localEulerAngles;
	}

	private void FindMyCarView() {
		// CarView is looked up only once, and a value set in the inspector is kept.
		if(MyCarView != null) return;
		MyCarView = this.GetComponent<CarView>();
	}

}
