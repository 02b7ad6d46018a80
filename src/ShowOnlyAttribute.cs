/*
 * Marker attribute with no members, put on fields such as Pawn.MyID and Upgrade.baseType.
 */
using UnityEngine;

public class ShowOnlyAttribute : PropertyAttribute { }
