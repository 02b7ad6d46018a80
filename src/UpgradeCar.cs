/*
 * Car upgrade asset, creatable from the asset menu. Its constructor fixes the category to Car and
 * zeroes the front, rear and side armour values.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "UpgradeCar", menuName = "MadCarnage/UpgradeCar")]
public class UpgradeCar : Upgrade
{
    public enum Type { Speed, HP, Armour };

    public Type type; // original type

    public UpgradeCar() : base(BaseType.Car)
    {
        ParamArmourFront = 0;
        ParamArmourRear = 0;
        ParamArmourSide = 0;
    }

    public float ParamArmourFront;
    public float ParamArmourRear;
    public float ParamArmourSide;

}
