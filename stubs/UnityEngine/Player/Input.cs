// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode: one finger and the keys, fed by the console player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>
    /// Only four of Unity's Touch properties exist here; tapCount, pressure, radius, type and the
    /// rest do not. The one finger this Input makes always has fingerId 0.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271
    }

    public static class Input
    {
        // Unity's default sensitivity of the "Mouse X"/"Mouse Y" axes: pixels moved this frame times 0.1.
        const float MouseSensitivity = 0.1f;

        static bool fingerDown;
        static Touch finger;
        static Vector2 frameDelta;
        static Vector3 mousePos;
        static bool mouseDown, mouseUp;
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static int touchCount
        {
            get { return fingerDown ? 1 : 0; }
        }

        public static Touch[] touches
        {
            get { return fingerDown ? new[] { finger } : new Touch[0]; }
        }

        public static Touch GetTouch(int index)
        {
            if (!fingerDown || index != 0)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return finger;
        }

        public static Vector3 mousePosition
        {
            get { return mousePos; }
        }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return frameDelta.x * MouseSensitivity;
                case "Mouse Y": return frameDelta.y * MouseSensitivity;
            }
            // Only the two mouse axes are set up. Names from Unity's default Input Manager, such
            // as Horizontal or Vertical, throw here, where Unity would return their value.
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && fingerDown && finger.phase != TouchPhase.Ended;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        // --- driven by the player ---

        internal static bool FingerDown
        {
            get { return fingerDown && finger.phase != TouchPhase.Ended; }
        }

        internal static Vector2 FingerPosition
        {
            get { return finger.position; }
        }

        // Start of a frame: last frame's one-frame states end; a lifted finger is gone, a resting one is Stationary.
        internal static void BeginFrame()
        {
            down.Clear();
            mouseDown = mouseUp = false;
            frameDelta = Vector2.zero;
            if (fingerDown)
            {
                if (finger.phase == TouchPhase.Ended)
                {
                    fingerDown = false;
                }
                else
                {
                    finger.phase = TouchPhase.Stationary;
                    finger.deltaPosition = Vector2.zero;
                }
            }
        }

        internal static void Touch(Vector2 position)
        {
            fingerDown = true;
            finger = new Touch { fingerId = 0, position = position, phase = TouchPhase.Began };
            mousePos = new Vector3(position.x, position.y, 0f);
            mouseDown = true;
        }

        internal static void Move(Vector2 delta)
        {
            if (!FingerDown)
            {
                return;
            }
            finger.position = finger.position + delta;
            finger.deltaPosition = finger.deltaPosition + delta;
            if (finger.phase != TouchPhase.Began)
            {
                finger.phase = TouchPhase.Moved;
            }
            frameDelta = frameDelta + delta;
            mousePos = new Vector3(finger.position.x, finger.position.y, 0f);
        }

        internal static void Lift()
        {
            if (!FingerDown)
            {
                return;
            }
            finger.phase = TouchPhase.Ended;
            mouseUp = true;
        }

        // A key pressed for this frame.
        internal static void PressKey(KeyCode key)
        {
            down.Add(key);
        }

        internal static void Reset()
        {
            fingerDown = false;
            finger = new Touch();
            frameDelta = Vector2.zero;
            mousePos = Vector3.zero;
            mouseDown = mouseUp = false;
            down.Clear();
        }
    }
}
