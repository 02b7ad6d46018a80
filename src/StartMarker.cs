using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Profiling stopwatches for scene start-up, read out by FinishMarker. swAll runs from the moment
/// this class is loaded; the others are started and stopped around the work they time.
/// </summary>
public class StartMarker : MonoBehaviour
{
    public static Stopwatch swAll = Stopwatch.StartNew();
    public static Stopwatch swFields = new Stopwatch();
    public static Stopwatch swObstacles = new Stopwatch();
    public static Stopwatch swPawns = new Stopwatch();
}
