// Stand-in for TextMesh Pro (namespace TMPro): text components that hold their text. No glyphs are
// laid out, so a text's textInfo holds no characters. Written for this project from the members its
// scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class FastAction<A>
    {
        readonly List<Action<A>> actions = new List<Action<A>>();

        public void Add(Action<A> action) { actions.Add(action); }
        public void Remove(Action<A> action) { actions.Remove(action); }
    }

    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
        public Vector3 bottomLeft;
        public Vector3 topRight;
    }

    public struct TMP_LineInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
    }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        [NonSerialized] public TMP_TextInfo textInfo = new TMP_TextInfo();

        public void ForceMeshUpdate() { }
        public void UpdateGeometry(Mesh mesh, int index) { }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
