// Stand-in for the touch part of the Unity engine's input (UnityEngine.Input.touchCount,
// Input.GetTouch, Touch, TouchPhase): the touches are what the host sets for the current frame.
// Pad buttons and axes need nothing here: they are keys (KeyCode.JoystickButton0...) and named axes
// of the existing Input. Written for this project from the members MCPlayerHIDTouch calls.

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>One finger on the screen in one frame; positions are in pixels.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static partial class Input
    {
        static Touch[] touches = new Touch[0];

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        /// <summary>Host: the touches of the coming frame (none in the frame after, unless set again).</summary>
        public static void SetTouches(params Touch[] newTouches)
        {
            touches = newTouches ?? new Touch[0];
        }

        /// <summary>Clears the touches; called at the end of each frame and on a reset.</summary>
        internal static void EndFrameDevices()
        {
            touches = new Touch[0];
        }
    }
}
