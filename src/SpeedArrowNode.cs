using UnityEngine;

/// <summary>
/// One segment of a speed arrow; SpeedArrowNodesRoot shows and hides these to set the length.
/// </summary>
public class SpeedArrowNode : MonoBehaviour
{
}
