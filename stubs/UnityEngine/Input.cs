// Stand-in for UnityEngine.Input (Unity is not on this machine): state that the host sets from typed commands.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, P = 112 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

        public static Vector3 mousePosition;
        public static Vector3 acceleration;

        public static bool anyKey { get { return down.Count > 0 || mouseHeld[0]; } }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

        /// <summary>Stand-in only: the host taps a key; it reads as down during the coming frame.</summary>
        public static void PressKey(KeyCode key) { down.Add(key); }

        internal static void EndFrame()
        {
            down.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
        }

        internal static void Clear()
        {
            EndFrame();
            for (int i = 0; i < 3; i++) mouseHeld[i] = false;
            acceleration = mousePosition = Vector3.zero;
        }
    }
}
