// Stand-in for Unity's input (not Unity): keys, mouse buttons and axes come from the console commands.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4
    }

    public static class Input
    {
        // The input settings' buttons: TargetFocus is the Tab key.
        static readonly Dictionary<string, KeyCode> buttons = new Dictionary<string, KeyCode> { ["TargetFocus"] = KeyCode.Tab };
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();
        static float mouseX, mouseY, scroll, nextX, nextY, nextScroll;

        /// <summary>
        /// Starts at a fixed (960, 540) and moves only by the fed-in Mouse X/Y deltas; in Unity it
        /// is the pointer's pixel position.
        /// </summary>
        public static Vector3 mousePosition { get; private set; } = new Vector3(960, 540, 0);
        public static Vector2 mouseScrollDelta => new Vector2(0, scroll);
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// An undefined name gives false here; Unity throws ArgumentException.
        /// </summary>
        public static bool GetButton(string name) => buttons.TryGetValue(name, out KeyCode k) && GetKey(k);
        public static bool GetButtonDown(string name) => buttons.TryGetValue(name, out KeyCode k) && GetKeyDown(k);
        public static bool GetButtonUp(string name) => buttons.TryGetValue(name, out KeyCode k) && GetKeyUp(k);
        /// <summary>
        /// Horizontal/Vertical read WASD only, unsmoothed; Unity adds arrow keys, smooths GetAxis,
        /// and throws for unknown names, which give 0 here.
        /// </summary>
        public static float GetAxis(string name) => name switch
        {
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            "Mouse ScrollWheel" => scroll,
            "Horizontal" => (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0),
            "Vertical" => (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0),
            _ => 0f
        };
        public static float GetAxisRaw(string name) => GetAxis(name);

        internal static void StandInDown(KeyCode k) { held.Add(k); nextDown.Add(k); }
        internal static void StandInUp(KeyCode k) { if (held.Remove(k)) nextUp.Add(k); }
        internal static void StandInAxes(float x, float y, float s) { nextX = x; nextY = y; nextScroll = s; }

        internal static void StandInNextFrame()
        {
            down.Clear(); down.UnionWith(nextDown); nextDown.Clear();
            up.Clear(); up.UnionWith(nextUp); nextUp.Clear();
            mouseX = nextX; mouseY = nextY; scroll = nextScroll;
            nextX = nextY = nextScroll = 0;
            mousePosition += new Vector3(mouseX, mouseY, 0);
        }
    }
}
