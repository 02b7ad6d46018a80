/*
 * Stops StartMarker.swAll and logs its elapsed time with swFields, swObstacles and swPawns, once
 * in Awake and again in Start. These are the timing totals for all objects and for fields,
 * obstacles and pawns.
 */
using UnityEngine;

public class FinishMarker : MonoBehaviour {

	public FinishMarker() {}

	private void Awake() {
		StartMarker.swAll.Stop();
		Debug.Log("All Awake's in: " + StartMarker.swAll.Elapsed);
		Debug.Log("All Fields's Awake's in: " + StartMarker.swFields.Elapsed);
		Debug.Log("All Obstacles Awake's in: " + StartMarker.swObstacles.Elapsed);
		Debug.Log("All Pawn's Awake's in: " + StartMarker.swPawns.Elapsed);
	}

	private void Start() {
		StartMarker.swAll.Stop();
		Debug.Log("All Start's in: " + StartMarker.swAll.Elapsed);
		Debug.Log("All Fields's Start's in: " + StartMarker.swFields.Elapsed);
		Debug.Log("All Obstacles's Start's in: " + StartMarker.swObstacles.Elapsed);
		Debug.Log("All Pawn's Start's in: " + StartMarker.swPawns.Elapsed);
	}
}
