/*
 * Asset describing a skirmish map: its title, thumbnail sprite and the name of the scene to load.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "SkirmishMapData", menuName = "MadCarnage/SkirmishMapData")]
public class SkirmishMapData : ScriptableObject {
	
	public string Title;
	public Sprite Thumbnail;
	public string SceneToLoad;
	
}
