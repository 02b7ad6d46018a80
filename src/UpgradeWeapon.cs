/*
 * Weapon upgrade asset, creatable from the asset menu. Its constructor only fixes the category to
 * Weapon.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "UpgradeWeapon", menuName = "MadCarnage/UpgradeWeapon")]
public class UpgradeWeapon : Upgrade
{
    public enum Type { Distance, Angle, Damage, ShotOnTurn }; // original type

    public Type type;

    public UpgradeWeapon() : base(BaseType.Weapon)
    {
    }
}
