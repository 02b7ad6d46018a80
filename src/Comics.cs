/*
 * Asset holding an ordered list of comic pages, each typed Image or Text, with a sprite, a text
 * and a text asset field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
[CreateAssetMenu(fileName = "Comics", menuName = "MadCarnage/Comics")]
public class Comics : ScriptableObject {
	
	[Serializable]
	public class Page {
		public enum Type {
			Image,
			Text
		}
		public Type type;
		public Sprite sprite;
		public string text;
		public TextAsset textAsset;
	}

	public List<Page> Pages;
}
