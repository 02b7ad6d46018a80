/*
 * Sends clicks on this MCUIButton to the drop zone HUD's deploy-cancel handler with PlayerIndex,
 * and lets callers switch the button on or off.
 */
using UnityEngine;
using UnityEngine.Events;

public class CarDeployCancelButton : MonoBehaviour {

	private MCUIButton button;
	public int PlayerIndex = -1;

	public CarDeployCancelButton() {}

	private void Awake() {
		FindButton();
		button.onClick.AddListener(delegate
			{ 
				MadCarnageBase.GetInstance().hudGame.dropZoneHUD.OnClickDeployCarCancelButton(PlayerIndex);
			}
		);
	}

	public void SetActive(bool activity) {
		// The lookup here also covers calls made before Awake has run.
		FindButton();
		button.OnOff(activity);
	}

	private void FindButton() {
		if(button == null) {
			button = this.GetComponent<MCUIButton>();
		}
	}
	
}
