// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent) and Screen (Unity is not on this
// machine): nothing is drawn; each frame's OnGUI calls are recorded as lines the host can print, and the host can
// press a button or toggle by its label for the next frame. The screen is a fixed 1280x720.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public class GUIContent
    {
        public string text { get; set; }
        public string tooltip { get; set; }

        public GUIContent() : this("", "") { }
        public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly object value;

        internal GUILayoutOption(string kind, object value) { this.kind = kind; this.value = value; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static List<string> drawn = new List<string>();
        static readonly List<string> pressRequests = new List<string>();
        static readonly List<string> pressesThisFrame = new List<string>();
        static int depth;

        public static Color contentColor { get; set; } = Color.white;

        /// <summary>Stand-in only: the lines the last frame's OnGUI calls drew, e.g. "Window 123456: Console",
        /// "  Label: text", "  Button: Clear", "  Toggle [x]: Collapse" (a window's contents are indented).</summary>
        public static IReadOnlyList<string> LastDrawn { get { return drawn; } }

        /// <summary>Stand-in only: a player's click on the button or toggle with this label. The first such control
        /// drawn in the next frame answers it once (a button returns true, a toggle flips); if none is drawn then,
        /// the click is lost.</summary>
        public static void PressButton(string label) { pressRequests.Add(label ?? ""); }

        public static void DragWindow(Rect position) { }

        // Called by the engine's frame once, before the OnGUI calls.
        internal static void BeginRecording()
        {
            drawn = new List<string>();
            depth = 0;
            pressesThisFrame.Clear();
            pressesThisFrame.AddRange(pressRequests);
            pressRequests.Clear();
            contentColor = Color.white;
        }

        internal static void Record(string line) { drawn.Add(new string(' ', depth * 2) + line); }

        internal static bool TakePress(string label) { return pressesThisFrame.Remove(label ?? ""); }

        internal static void InWindow(int id, WindowFunction func, string title)
        {
            Record("Window " + id + ": " + title);
            depth++;
            try
            {
                func?.Invoke(id);
            }
            finally
            {
                depth--;
            }
        }
    }

    public static class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            GUI.InWindow(id, func, text);
            return screenRect;
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label: " + text); }

        public static bool Button(GUIContent content, params GUILayoutOption[] options)
        {
            GUI.Record("Button: " + content.text);
            return GUI.TakePress(content.text);
        }

        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options)
        {
            if (GUI.TakePress(content.text)) value = !value;
            GUI.Record("Toggle [" + (value ? "x" : " ") + "]: " + content.text);
            return value;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }

        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }
    }
}
