/*
 * Copies the sibling EventSystem's currently selected object into the public csgo field every
 * frame, where it shows in the inspector.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class EventSystemMonitor : MonoBehaviour {

	private EventSystem eventSytem;
	public GameObject csgo;

	public EventSystemMonitor() {}

	private void Awake() {
		this.eventSytem = this.GetComponent<EventSystem>();
	}

	private void Update() {
		this.csgo = this.eventSytem.currentSelectedGameObject;
	}
	   
}
