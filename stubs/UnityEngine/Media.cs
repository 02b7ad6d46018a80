// Stand-in for the Unity engine's sound, particles, rendering and animation components
// (UnityEngine). Nothing is heard or drawn here: each one holds what the scripts set, and an
// Animator tells the host which state it plays. Written for
// this project from the members its scripts and the host call.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f;
        [NonSerialized] bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public class ParticleSystem : Component
    {
        public float simulationSpeed = 1f;
        public float startSpeedMultiplier = 5f;
        public float emissionRate = 10f;
        public float startLifetime = 5f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play() { }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float simulationSpeed
            {
                get { return system.simulationSpeed; }
                set { system.simulationSpeed = value; }
            }

            public float startSpeedMultiplier
            {
                get { return system.startSpeedMultiplier; }
                set { system.startSpeedMultiplier = value; }
            }
        }
    }

    public class Material : Object
    {
        public Material()
        {
        }


        public void SetColor(string name, Color value) { }
        public void SetFloat(string name, float value) { }
        public void SetVector(string name, Vector4 value) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        [SerializeField] Material m_Material;

        /// <summary>Never null, as the engine's own: a blank material is made on first use.</summary>
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Sprite : Object
    {
        public Bounds bounds;
    }

    public class Animator : Behaviour
    {
        /// <summary>Told of each state played: the host's stand-in for a clip's animation events.</summary>
        public Action<string> Played;

        public void Play(string stateName)
        {
            Played?.Invoke(stateName);
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class TextAsset : Object
    {
        public string text = "";
    }

    public class Canvas : Behaviour
    {
    }
}
