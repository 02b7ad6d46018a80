/*
 * Adds nothing of its own; all behaviour comes from SlideablePopup.
 */
using UnityEngine;

public class MainMenuPopup : SlideablePopup {

}
