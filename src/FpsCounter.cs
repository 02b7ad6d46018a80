/*
 * Measures frames per second once each period, but only if onOff is true at Start. It keeps the
 * lowest and highest readings and formats them into the fps string.
 */
using System.Collections;
using UnityEngine;

public class FpsCounter : MonoBehaviour {
	int FramesPerSec;
	string fps;
	float period = 1f;
	/// <summary>
	/// Min starts at 1000 and max at -1000, so the first reading sets both.
	/// </summary>
	[ShowOnly]
	public int MinFPS = 1000;

	[ShowOnly]
	public int MaxFPS = -1000;

	[ShowOnly]
	public int CurrentMinFPS = 1000;

	[ShowOnly]
	public int CurrentMaxFPS = -1000;

	[ShowOnly]
	public bool onOff = true;

	public FpsCounter() {}

	private void Awake() {
	}

	private void Start() {
		if(!onOff) return; 
		StartCoroutine(FPS());
	}

	IEnumerator FPS() {
		if(!onOff) {
			yield return null;
		}
		for(;;)	{
			int lastFrameCount = Time.frameCount;
			float lastTime = Time.realtimeSinceStartup;
			yield return new WaitForSeconds(period);
			float timeSpan = Time.realtimeSinceStartup - lastTime;
			int frameCount = Time.frameCount - lastFrameCount;
			// For example, 58 frames over 1.02 real seconds gives 56.86, which rounds to 57.
			int newFps = Mathf.RoundToInt(frameCount / timeSpan);
			if(newFps < MinFPS) MinFPS = newFps;
			if(newFps > MaxFPS) MaxFPS = newFps;
			if(newFps < CurrentMinFPS) CurrentMinFPS = newFps;
			if(newFps > CurrentMaxFPS) CurrentMaxFPS = newFps;
			fps = string.Format("FPS: {0} MinMax: {1}-{2} CurrMinMax: {3}-{4}",
				new object[]  {  newFps,  MinFPS,  MaxFPS,  CurrentMinFPS,  CurrentMaxFPS} );
		}
	}
}
