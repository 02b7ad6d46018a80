/*
 * Picks the armour value that faces an incoming attack. GetValue maps an attack angle in degrees
 * to one of three sectors and returns both the sector and the stored value for that side.
 */
using System;
using UnityEngine;

[Serializable]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.NullChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.ArrayBoundsChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.DivideByZeroChecks, false)]
public class CarArmour : MonoBehaviour
{
    [ShowOnly]
    public float Front, Rear, Side;

    public CarArmour.Value GetValue(float attackAngle)
    {
        Value retValue = new Value();
        // Angles above 180 are mirrored onto 0–180, so left and right attacks share one sector;
        // 300 becomes 60 and returns Side.
        if (attackAngle > 180)
            attackAngle = 360f - attackAngle;

        // Below 45 is Front. From 45 up to and including 135, with Utils.IsEqual handling the
        // edge, is Side. Anything above is Rear, including exactly 180.
        if (attackAngle < 45)
        {
            retValue.dir = CarArmour.Value.Dir.Front;
            retValue.value = this.Front;
        }
        else if ((attackAngle < 135) || Utils.IsEqual(135, attackAngle))
        {
            retValue.dir = CarArmour.Value.Dir.Side;
            retValue.value = this.Side;
        }
        else
        {
            retValue.dir = CarArmour.Value.Dir.Rear;
            retValue.value = this.Rear;
        }
        return retValue;
    }

    public void ApplyUpgrades(UpgradeCar[] Upgrades)
    {
        return;
    }

    public struct Value
    {
        public CarArmour.Value.Dir dir;
        public float value;

        public enum Dir
        {
            Front = 0,
            Rear = 1,
            Side = 2
        }
    }
}
