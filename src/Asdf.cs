/*
 * Logs this object's name with "pointer enter" or "pointer exit" when PEnter or PExit is called.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class Asdf : MonoBehaviour {

	public Asdf() {}

	public void f1() {
	}
	public void f2() {
	}

	public void PEnter() {
		Debug.Log(this.name + " pointer enter");
	}
	public void PExit() {
		Debug.Log(this.name + " pointer exit");
	}

}
