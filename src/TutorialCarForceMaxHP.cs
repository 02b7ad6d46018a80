/*
 * Holds one inspector-set maximum HP value, which defaults to -1.
 */
using UnityEngine;

public class TutorialCarForceMaxHP : MonoBehaviour
{
    public float MaxHP = -1;
}
