// Stand-in of UnityEngine.Input, Touch, TouchPhase and KeyCode for running the game without the engine: the host sets the input.
// Timing: the host sets input before Engine.Step; Down/Up edges last that one frame. A touch set with phase Began or Moved
// reads Stationary from the next frame on, one set Ended or Canceled is gone the next frame; ClearTouches drops all.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// The stub has only these four properties, while Unity's Touch also carries data such as
    /// deltaTime, tapCount and pressure.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Only a handful of Unity's key codes are declared, but the ones present keep Unity's numeric
    /// values, so the single-letter cast in KeyFromName lands on the right member.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly bool[] s_Mouse = new bool[3], s_MouseDown = new bool[3], s_MouseUp = new bool[3];
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }

        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

        // Unity's key names: "space", "escape", "return"/"enter", "up", "down", "left", "right", "a".."z".
        static KeyCode KeyFromName(string name)
        {
            switch (name)
            {
                case "space": return KeyCode.Space;
                case "escape": return KeyCode.Escape;
                case "return": case "enter": return KeyCode.Return;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
            }
            // Names Unity knows beyond the ones above and single lower-case letters, such as "tab"
            // or "left shift", throw here.
            if (name.Length == 1 && name[0] >= 'a' && name[0] <= 'z') return (KeyCode)name[0];
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- host side ----

        public static void SetTouch(int fingerId, Vector2 pos, TouchPhase phase)
        {
            int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
            Vector2 delta = i < 0 ? Vector2.zero : pos - s_Touches[i].position;
            var touch = new Touch { fingerId = fingerId, position = pos, deltaPosition = delta, phase = phase };
            if (i < 0) s_Touches.Add(touch); else s_Touches[i] = touch;
        }

        public static void PressKey(KeyCode key) { if (s_Keys.Add(key)) s_KeysDown.Add(key); }
        public static void ReleaseKey(KeyCode key) { s_Keys.Remove(key); }

        internal static void EndFrame()
        {
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
                s_Touches[i] = new Touch { fingerId = s_Touches[i].fingerId, position = s_Touches[i].position, phase = TouchPhase.Stationary };
            Array.Clear(s_MouseDown, 0, 3);
            Array.Clear(s_MouseUp, 0, 3);
            s_KeysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            s_Touches.Clear();
            Array.Clear(s_Mouse, 0, 3);
            s_Keys.Clear();
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }
}
