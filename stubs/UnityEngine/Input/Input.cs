// Stand-in for UnityEngine Input, Touch, TouchPhase, KeyCode and Screen: the device state, set by the host.
//
// Host API (call between Engine.Step calls; a down/up edge answers true during the next frame only):
//   Input.SetMousePosition(Vector2 pos)            screen pixels, bottom-left origin (as Unity's mousePosition)
//   Input.SetMouseButton(int button, bool pressed) press/release: GetMouseButtonDown/Up answer true for the next frame
//   Input.SetKey(KeyCode key, bool pressed)        likewise GetKeyDown/GetKeyUp (GetKeyDown also by name: "space", "up", "c")
//   Input.Clear()                                  release everything (tests)
//   Screen.dpi (settable); no finger touches the screen (Input.touches is empty)
// The scene's EventSystem turns the same state into UI pointer events (see EventSystem.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Edges are stamped with the frame count at the time they are set; they answer true during the next frame
        // (Engine.Step advances Time.frameCount before Update), so no per-frame reset is needed.
        private static Vector3 s_MousePosition;
        private static readonly bool[] s_Mouse = new bool[3];
        private static readonly int[] s_MouseDown = { -10, -10, -10 };
        private static readonly int[] s_MouseUp = { -10, -10, -10 };
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> s_KeysDown = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> s_KeysUp = new Dictionary<KeyCode, int>();
        private static readonly Touch[] s_Touches = new Touch[0];

        private static bool ThisFrame(int stamp) { return Time.frameCount == stamp + 1; }

        // ---------- host setters ----------

        public static void SetMousePosition(Vector2 position)
        {
            s_MousePosition = new Vector3(position.x, position.y, 0f);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (s_Mouse[button] == pressed) return;
            s_Mouse[button] = pressed;
            if (pressed) s_MouseDown[button] = Time.frameCount; else s_MouseUp[button] = Time.frameCount;
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed ? !s_Keys.Add(key) : !s_Keys.Remove(key)) return;
            if (pressed) s_KeysDown[key] = Time.frameCount; else s_KeysUp[key] = Time.frameCount;
        }

        public static void Clear()
        {
            s_MousePosition = Vector3.zero;
            for (int i = 0; i < 3; i++) { s_Mouse[i] = false; s_MouseDown[i] = s_MouseUp[i] = -10; }
            s_Keys.Clear();
            s_KeysDown.Clear();
            s_KeysUp.Clear();
        }

        // ---------- Unity API ----------

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return ThisFrame(s_MouseDown[button]); }
        public static bool GetMouseButtonUp(int button) { return ThisFrame(s_MouseUp[button]); }

        public static bool GetKeyDown(KeyCode key) { int f; return s_KeysDown.TryGetValue(key, out f) && ThisFrame(f); }
        public static bool GetKeyUp(KeyCode key) { int f; return s_KeysUp.TryGetValue(key, out f) && ThisFrame(f); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }

        /// <summary>Unity's key names: "space", "up", "escape", "a", "1", "[1]"...</summary>
        public static KeyCode KeyFromName(string name)
        {
            string n = name.Trim().ToLowerInvariant();
            switch (n)
            {
                case "space": return KeyCode.Space;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "escape": return KeyCode.Escape;
                case "return": case "enter": return KeyCode.Return;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
            }
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            KeyCode k;
            if (Enum.TryParse(name, true, out k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55,
        Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108,
        M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120,
        Y = 121, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    /// <summary>The device's screen; the host may set it (defaults: a 1080x1920 portrait phone (the game is portrait: Stage.cs scales for 9:16..3:4), 400 dpi).</summary>
    public static class Screen
    {
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
        public static float dpi { get; set; } = 400f;
    }
}
