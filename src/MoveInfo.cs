/*
 * Holds one node of a pawn's move search: the target cell, whether reaching it means ramming,
 * optional extra data filled by CreateMoveInfo, and a list of fields under fire that is created on
 * the first add.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.IL2CPP.CompilerServices;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[Il2CppSetOption(Option.DivideByZeroChecks, false)]
public class MoveInfo
{
    public AdditionalInfo additionalInfo;
    public int PositionX = -1;
    public int PositionY = -1;
    private List<FieldUnderFireInfo> fieldsUnderFire = null;
    private bool ramming = false;

    public MoveInfo()
    {

    }

    /// <summary>
    /// The setter truncates toward zero, so (3.7, 2.2) becomes cell (3,2).
    /// </summary>
    public BoardPosition Position
    {
        get
        {
            return new BoardPosition(PositionX, PositionY);
        }
        set
        {
            PositionX = (int)value.x;
            PositionY = (int)value.y;
        }
    }

    public List<FieldUnderFireInfo> FieldsUnderFire => fieldsUnderFire;

    /// <summary>
    /// True when at least one entry refers to a car; entries made from a field alone do not count.
    /// </summary>
    public bool HasTargetsUnderFire
    {
        get
        {
            if (fieldsUnderFire == null) return false;
            foreach (var fufire in fieldsUnderFire)
                if (fufire.car)
                    return true;
            return false;
        }
    }

    public bool Ramming { get { return ramming; } set { ramming = value; } }

    /// <summary>
    /// Metoda odwala robote za piniadz, nie musisz sam sprawdzac czy FieldsUnderFire jest nullem ani nic (skondensowane)
    /// </summary>
    /// <returns>Jeli pole jest atakowane - to zwraca wiecej informacji, jezeli nie to zwraca null</returns>
    public FieldUnderFireInfo FieldIsUnderFire(Field field)
    {
        // Matches the targeted car's board position against field.Id, so entries without a car
        // never match, and the first match wins.
        if (fieldsUnderFire == null) return null;
        foreach (var fieldInfo in fieldsUnderFire)
            if (fieldInfo.car && fieldInfo.car.boardPosition == field.Id)
                return fieldInfo;
        return null;
    }

    /// <summary>
    /// Creates the list on the first add. Entries keep insertion order, and duplicates are not
    /// filtered.
    /// </summary>
    public void AddFieldUnderFireInfo(FieldUnderFireInfo newFieldUnderFireInfo)
    {
        if (fieldsUnderFire == null)
            fieldsUnderFire = new List<FieldUnderFireInfo>();
        fieldsUnderFire.Add(newFieldUnderFireInfo);
    }

    public void AddFieldUnderFireInfo(Car car, float damage)
    {
        AddFieldUnderFireInfo(new FieldUnderFireInfo(car, damage));
    }

    public void AddFieldUnderFireInfo(Field field)
    {
        AddFieldUnderFireInfo(new FieldUnderFireInfo(field));
    }

    public override string ToString()
    {
        return $"Pos: {PositionX} {PositionY}";
    }
    /// <summary>
    /// Filled only when CreateMoveInfo is asked for it. enemyCarToRam is a car of another owner on
    /// the target cell, and distanceFromStart is the distance from the search start.
    /// </summary>
    public class AdditionalInfo
    {
        public Car enemyCarToRam;
        public float distanceFromStart;
    }
}
