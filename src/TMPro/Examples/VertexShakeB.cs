/*
 * Animates a TextMeshPro text by jittering each visible character. Every 0.1 seconds a coroutine
 * rebuilds the mesh vertices so that each character is scaled by a random factor about its own
 * centre and each line is tilted by a small random angle about its own centre. Awake caches the
 * text component, and the coroutine started in Start relies on it. OnEnable and OnDisable tie the
 * text-changed event to a handler that only sets a flag. The coroutine reacts to that flag by
 * resizing its scratch vertex arrays before its next pass.
 */
using UnityEngine;
using System.Collections;

namespace TMPro.Examples
{
    public class VertexShakeB : MonoBehaviour
    {

        private TMP_Text m_TextComponent;
        private bool hasTextChanged;

        public float AngleMultiplier = 1.0f;
        public float SpeedMultiplier = 1.0f;
        public float CurveScale = 1.0f;

        void Awake()
        {
            m_TextComponent = GetComponent<TMP_Text>();
        }


        void OnEnable()
        {
            // Subscribe to the Event
            TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
        }


        void OnDisable()
        {
            // UnSubscribe to the Event
            TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
        }


        void Start()
        {
            StartCoroutine(AnimateVertexColors());
        }

        /// <summary>
        /// The event fires for any TMP object whose text changes, but only changes to this object's
        /// own component raise the flag, so other texts in the scene cause no reallocation here.
        /// </summary>
        void ON_TEXT_CHANGED(UnityEngine.Object obj)
        {
            if (obj == m_TextComponent)
                hasTextChanged = true;
        }

        IEnumerator AnimateVertexColors()
        {
            // Forces layout now so that textInfo holds character, line and mesh data before the
            // first pass.
            m_TextComponent.ForceMeshUpdate();
            TMP_TextInfo textInfo = m_TextComponent.textInfo;

            // The array starts empty and the flag starts set, so the first loop iteration
            // allocates the scratch arrays.
            Vector3[][] copyOfVertices = new Vector3[0][];
            hasTextChanged = true;

            while (true)
            {

                if (hasTextChanged)
                {
                    // The outer array only ever grows, while the inner arrays are reallocated to
                    // the current vertex counts on every text change; for example, text going from
                    // one sub-mesh to two grows the outer array from 1 slot to 2.
                    if (copyOfVertices.Length < textInfo.meshInfo.Length)
                    {
                        copyOfVertices = new Vector3[textInfo.meshInfo.Length][];
                    }

                    for (int i = 0; i < textInfo.meshInfo.Length; i++)
                    {
                        int length = textInfo.meshInfo[i].vertices.Length;
                        copyOfVertices[i] = new Vector3[length];
                    }

                    hasTextChanged = false;
                }

                int characterCount = textInfo.characterCount;

                // If No Characters then just yield and wait for some text to be added
                if (characterCount == 0)
                {
                    // Polls four times a second, and the flag-driven reallocation above still runs
                    // on each poll.
                    yield return new WaitForSeconds(0.25f);
                    continue;
                }

                int lineCount = textInfo.lineCount;

                // Iterate through each line of the text.
                for (int i = 0; i < lineCount; i++)
                {
                    // Get the index of the first and last character of each line
                    int first = textInfo.lineInfo[i].firstCharacterIndex;
                    int last = textInfo.lineInfo[i].lastCharacterIndex;
                    // This is the pivot for the line's tilt, midway between the first character's
                    // bottom-left corner and the last character's top-right corner.
                    Vector3 cent = (textInfo.characterInfo[first].bottomLeft + textInfo.characterInfo[last].topRight) / 2;
                    // One random angle per line per pass, between -0.25 and 0.25 degrees about the
                    // z axis, so all characters on a line tilt together.
                    Quaternion rot = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-.25f, .25f));
                    // Iterate through each of the characters for this line.
                    for (int j = first; j <= last; j++)
                    {
                        // Check if the character is visible  
                        if (!textInfo.characterInfo[j].isVisible)
                            continue;

                        // Get the index of the material / sub text object used by this character.
                        int meshIndex = textInfo.characterInfo[j].materialReferenceIndex;

                        // Get the index of the first vertex of this character.
                        int vertexIndex = textInfo.characterInfo[j].vertexIndex;

                        // Get a reference to the vertices
                        Vector3[] vertices = textInfo.meshInfo[meshIndex].vertices;
                        // Centre of the character quad, the average of vertices 0 and 2, which sit
                        // at opposite corners; the copies are made relative to it so that the
                        // scale below acts about the character's own centre.
                        Vector3 v = (vertices[vertexIndex + 0] + vertices[vertexIndex + 2]) / 2f;

                        // The code reads from textInfo's vertex arrays and writes only to the
                        // copies, so each pass starts again from the laid-out positions and the
                        // jitter never compounds.
                        copyOfVertices[meshIndex][vertexIndex + 0] = vertices[vertexIndex + 0] - v;
                        copyOfVertices[meshIndex][vertexIndex + 1] = vertices[vertexIndex + 1] - v;
                        copyOfVertices[meshIndex][vertexIndex + 2] = vertices[vertexIndex + 2] - v;
                        copyOfVertices[meshIndex][vertexIndex + 3] = vertices[vertexIndex + 3] - v;

                        float noise = UnityEngine.Random.Range(.95f, 1.05f);
                        // Scales by a random factor from 0.95 to 1.05, and the Vector3.one
                        // translation also moves every vertex by (1, 1, 1); for example, an offset
                        // of (2, 0, 0) with noise 1.05 becomes (3.1, 1, 1).
                        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.one, Quaternion.identity, noise * Vector3.one);

                        copyOfVertices[meshIndex][vertexIndex + 0] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 0]);
                        copyOfVertices[meshIndex][vertexIndex + 1] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 1]);
                        copyOfVertices[meshIndex][vertexIndex + 2] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 2]);
                        copyOfVertices[meshIndex][vertexIndex + 3] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 3]);
                        copyOfVertices[meshIndex][vertexIndex + 0] += v;
                        copyOfVertices[meshIndex][vertexIndex + 1] += v;
                        copyOfVertices[meshIndex][vertexIndex + 2] += v;
                        copyOfVertices[meshIndex][vertexIndex + 3] += v;

                        // Re-expresses the vertices relative to the line centre so that the
                        // rotation below pivots around it.
                        copyOfVertices[meshIndex][vertexIndex + 0] -= cent;
                        copyOfVertices[meshIndex][vertexIndex + 1] -= cent;
                        copyOfVertices[meshIndex][vertexIndex + 2] -= cent;
                        copyOfVertices[meshIndex][vertexIndex + 3] -= cent;

                        // Rotates by the line's angle, again with a (1, 1, 1) translation;
                        // together with the earlier translation, each character ends up shifted by
                        // close to (2, 2, 2), since the angle is under a quarter degree.
                        matrix = Matrix4x4.TRS(Vector3.one, rot, Vector3.one);

                        copyOfVertices[meshIndex][vertexIndex + 0] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 0]);
                        copyOfVertices[meshIndex][vertexIndex + 1] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 1]);
                        copyOfVertices[meshIndex][vertexIndex + 2] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 2]);
                        copyOfVertices[meshIndex][vertexIndex + 3] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 3]);

                        copyOfVertices[meshIndex][vertexIndex + 0] += cent;
                        copyOfVertices[meshIndex][vertexIndex + 1] += cent;
                        copyOfVertices[meshIndex][vertexIndex + 2] += cent;
                        copyOfVertices[meshIndex][vertexIndex + 3] += cent;

                    }
                }
                // Upload the mesh with the revised information
                for (int i = 0; i < textInfo.meshInfo.Length; i++)
                {
                    // Setting mesh.vertices copies the scratch array into the mesh, and
                    // UpdateGeometry then applies that mesh as the geometry for material index i.
                    textInfo.meshInfo[i].mesh.vertices = copyOfVertices[i];
                    m_TextComponent.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
                }

                // About ten passes per second, so the shake follows this timer rather than every
                // frame.
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
