// Stand-in for UnityEngine.Input, KeyCode and Touch (Unity engine): keys, mouse buttons and acceleration as fed by the
// start through StandIn (no touches are fed); a key's "down" and "up" last for the frame that follows the feed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Escape = 27,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, PageUp = 280, PageDown, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public struct Touch
    {
        public int fingerId { get; }
        public float pressure { get; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        internal static List<Touch> s_touches = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }
        public static Vector3 acceleration { get; internal set; } = new Vector3(0, 0, -1);
        public static bool touchPressureSupported => false;
        public static int touchCount => s_touches.Count;
        public static Touch GetTouch(int index) => s_touches[index];
        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        internal static void Feed(KeyCode key, bool down)
        {
            if (down && s_held.Add(key)) s_down.Add(key);
            if (!down && s_held.Remove(key)) s_up.Add(key);
        }
        internal static void EndFrame() { s_down.Clear(); s_up.Clear(); }
        internal static void Reset() { s_held.Clear(); EndFrame(); s_touches.Clear(); mousePosition = Vector3.zero; acceleration = new Vector3(0, 0, -1); }
    }
}
