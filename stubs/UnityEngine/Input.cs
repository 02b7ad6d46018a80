// Stand-in for the Unity engine's input, camera and 2D picking (UnityEngine): Input holds what the
// host sets for the current frame; Camera.main projects orthographically; Physics2D.Raycast finds
// the 2D collider under a point. Written for this project from the members its scripts and the
// host call.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        R = 114,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335,
        JoystickButton6 = 336,
        JoystickButton7 = 337,
        JoystickButton8 = 338,
        JoystickButton9 = 339
    }

    /// <summary>
    /// The host presses a key or a mouse button for one frame: it reads as down and held in that
    /// frame and as released in the next. Axes hold their value for one frame.
    /// </summary>
    public static partial class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

        /// <summary>Host: the key is pressed in the coming frame and released in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            down.Add(key);
            held.Add(key);
        }

        /// <summary>Host: a mouse button (0 left, 1 right, 2 middle) pressed for the coming frame.</summary>
        public static void PressMouseButton(int button)
        {
            PressKey(KeyCode.Mouse0 + button);
        }

        /// <summary>Host: an axis value for the coming frame.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            up.Clear();
            up.UnionWith(held);
            held.Clear();
            down.Clear();
            axes.Clear();
            EndFrameDevices();
        }

        internal static void Reset()
        {
            down.Clear();
            held.Clear();
            up.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
            EndFrameDevices();
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    /// <summary>An orthographic camera looking along +z, without rotation.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main
        {
            get { return Engine.FindObjects<Camera>(false).FirstOrDefault(c => c.enabled); }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(
                p.x + (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                p.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize,
                p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(
                ((position.x - p.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((position.y - p.y) / (2f * orthographicSize) + 0.5f) * Screen.height,
                position.z - p.z);
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual bool OverlapLocal(Vector2 p) { return false; }

        public bool OverlapPoint(Vector2 point)
        {
            return OverlapLocal(transform.InverseTransformPoint(point));
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override bool OverlapLocal(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }

    public class SphereCollider : Behaviour
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        /// <summary>With a zero direction: the enabled collider on an active object that holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D hit = Engine.FindObjects<Collider2D>(false).FirstOrDefault(c => c.enabled && c.OverlapPoint(origin));
            return new RaycastHit2D { collider = hit };
        }
    }
}
