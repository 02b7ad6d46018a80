/*
 * Editor-created asset describing a faction: its type, display colour, and full and short names.
 */
using MCPathFinder;
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Tribe", menuName = "MadCarnage/Tribe")]
public class Tribe : ScriptableObject
{
    public enum Type
    {
        Undef,
        Hero,
        Nomads1,
        Nomads2,
        Scavengers
    }
    public Type type;
    public Color Color = Color.black;
    public string Name = "Unnamed";
    public string ShortName = "Unnamed";
}
