/*
 * Copies four inspector-set amounts into four Text labels when R is released.
 */
using UnityEngine;
using UnityEngine.UI;

public class SummaryPopup : MonoBehaviour
{
	public int stat01Amount;
	public int stat02Amount;
	public int stat03Amount;
	public int stat04Amount;
	public Text stat01text;
	public Text stat02text;
	public Text stat03text;
	public Text stat04text;

	private void Update()
	{
		// GetKeyUp is true only on the frame the key goes up, so holding R refreshes the labels
		// once.
		if (Input.GetKeyUp (KeyCode.R))
			ShowResaults ();
	}

	private void ShowResaults()
	{
		this.stat01text.text = this.stat01Amount.ToString ();
		this.stat02text.text = this.stat02Amount.ToString ();
		this.stat03text.text = this.stat03Amount.ToString ();
		this.stat04text.text = this.stat04Amount.ToString ();
	}
}
