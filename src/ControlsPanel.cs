/*
 * Shows or hides the panel by activating or deactivating its GameObject.
 */
using UnityEngine;

public class ControlsPanel : MonoBehaviour {

	public ControlsPanel() {}
	
	public void Show() {
		this.gameObject.SetActive(true);
	}

	public void Hide() {
		this.gameObject.SetActive(false);
	}
}
