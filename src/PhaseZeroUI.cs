/*
 * Exposes a public parameterless OnStartButtonClicked method that a Unity button event can target.
 */
using UnityEngine;



public class PhaseZeroUI : MonoBehaviour {

  public void OnStartButtonClicked() {

  }

}
