/*
 * Base upgrade asset holding its category plus one float and one int parameter. The constructor
 * zeroes both parameters, and subclasses fix the category.
 */
using UnityEngine;

[System.Serializable]
public class Upgrade : ScriptableObject
{
    public enum BaseType { Car, Weapon }

    [ShowOnly]
    public BaseType baseType;
    
    public Upgrade(BaseType baseType)
    {
        this.baseType = baseType;
        this.ParamFloat = 0;
        this.ParamInt = 0;
    }

    public float ParamFloat;

    public int ParamInt;
}
