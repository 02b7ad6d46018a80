/*
 * Declares an empty MonoBehaviour, so attaching it adds no fields or behaviour.
 */
using UnityEngine;

public class __GameEventSetCameraParams__nieuzywane : MonoBehaviour
{
}
