/*
 * Plays the click and accept sounds through MCMusicManager when an instance exists, and clears the
 * EventSystem selection when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSounds : MonoBehaviour {

	private Image myImage;
	public EventSystem eventSystem;

	public ButtonSounds() {}

	private void Awake() {
		myImage = this.GetComponent<Image>();
		if(myImage) {
		}
	}

	public void PlayOnPointerEnter() {
		if(MCMusicManager.Instance) {
			MCMusicManager.PlayOneShot(MCMusicManager.Instance.AudioSourceKlikJ, 1f);
		}
	}
	public void PlayOnAccept() {
		if(MCMusicManager.Instance) {
			MCMusicManager.PlayOneShot(MCMusicManager.Instance.AudioSourceAccept, 1f);
		}
	}

	public void OnPointerExit() {
		if(eventSystem) {
			// Clearing the selection means this button no longer stays selected after the pointer
			// leaves it.
			eventSystem.SetSelectedGameObject(null);
		}
	}
}
