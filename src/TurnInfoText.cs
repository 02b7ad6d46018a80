/*
 * Holds two inspector-set positions, one for mouse input and one for pad input.
 */
using UnityEngine;

public class TurnInfoText : MonoBehaviour
{
    public Vector3 WithMousePosition;
    public Vector3 WithPadPosition;
}
