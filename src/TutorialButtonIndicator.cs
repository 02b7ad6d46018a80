/*
 * Component with no members; TutorialHUD only switches its GameObject on and off.
 */
using UnityEngine;

public class TutorialButtonIndicator : MonoBehaviour
{
	
}
