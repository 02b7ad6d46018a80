/*
 * Empty marker component; RulebookPanel treats each instance found as one page.
 */
using UnityEngine;

public class RulebookPage : MonoBehaviour {
    
}
