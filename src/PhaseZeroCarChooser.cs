using UnityEngine;

/// <summary>
/// One row of the deployment car chooser.
/// </summary>
public class PhaseZeroCarChooser : MonoBehaviour
{
    /// <summary>
    /// Row index, set by PhaseZeroCarChoosers after creating the row.
    /// </summary>
    public int Index;
}
