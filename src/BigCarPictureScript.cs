/*
 * Fades a UI Image in from transparent white whenever the object is enabled: Awake caches the
 * Image, and OnEnable zeroes its alpha and starts Fade, which lerps alpha over 0.6 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BigCarPictureScript : MonoBehaviour {

	private Image MyImage;

	public BigCarPictureScript() {}

	IEnumerator Fade() {
		// The target is the opposite alpha, so 0 fades to 1 and 0.3 fades to 0.7.
		float TargetA = 1 - MyImage.color.a;
		float Duration = 0.6f;
		float StartA = MyImage.color.a;
		float CurrentA = 0;
		Color CurrentColor = MyImage.color;
		float LerpT = 0;

		for(float T = 0.0f; T < Duration; T += Time.deltaTime) {
			LerpT = T / Duration;
			CurrentA = Mathf.Lerp(StartA, TargetA, LerpT);
			CurrentColor.a = CurrentA;
			MyImage.color = CurrentColor;
			yield return null;
		}
		CurrentColor.a = TargetA;
		MyImage.color = CurrentColor;
	}

	private void Awake() {
		MyImage = this.GetComponent<Image>();
		MyImage.color = new Color(1, 1, 1, 0);
	}

	private void OnEnable() {
		MyImage.color = new Color(1, 1, 1, 0);
		StartCoroutine(Fade());
	}
}
