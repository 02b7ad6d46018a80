/*
 * Describes one target within a weapon's reach: either a board field, or a car together with the
 * damage it would take. No constructor here sets both. GetFieldPosition returns whichever position
 * is present.
 */
using UnityEngine;

[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.NullChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.ArrayBoundsChecks, false)]
[Unity.IL2CPP.CompilerServices.Il2CppSetOption(Unity.IL2CPP.CompilerServices.Option.DivideByZeroChecks, false)]
public class FieldUnderFireInfo
{
    public Field field;
    public Car car;
    public float damage;

    public FieldUnderFireInfo()
    {
        this.field = null;
        this.car = null;
        // -1 stands for no damage value being supplied.
        this.damage = -1;
    }

    public FieldUnderFireInfo(Car car, float damage)
    {
        this.field = null;
        this.car = car;
        this.damage = damage;
    }

    public FieldUnderFireInfo(Field field)
    {
        this.field = field;
        this.car = null;
        this.damage = -1;
    }

    public BoardPosition GetFieldPosition()
    {
        // The field takes precedence over the car. When neither is set, an error is logged and
        // mOnes is returned.
        if (this.field != null)
            return field.Id;
        if (this.car != null)
            return this.car.boardPosition;
        Debug.LogError("GetFieldPosition()");
        return BoardPosition.mOnes;
    }
}
