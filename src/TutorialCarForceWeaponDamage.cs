/*
 * Holds one inspector-set damage value, which defaults to -1.
 */
using UnityEngine;

public class TutorialCarForceWeaponDamage : MonoBehaviour
{
    public float Damage = -1;
}
