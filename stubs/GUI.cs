// Stand-in for Unity's IMGUI and gizmos: what is shown is written as text lines the host reads (GUI.Lines),
// and a button or grid choice the host clicked (GUI.Click) is returned in the next OnGUI. Gizmos draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly List<string> Clicks = new List<string>();
        private static readonly List<string> Shown = new List<string>();
        private static List<string> _horizontal;

        public static Color color { get; set; } = Color.white;

        /// <summary>Host: what the last frame's OnGUI showed, one line a control or horizontal group.</summary>
        public static IReadOnlyList<string> Lines { get; private set; } = new List<string>();

        /// <summary>Host: clicks the first button (or grid choice) with that text in the next OnGUI.</summary>
        public static void Click(string text) => Clicks.Add(text);

        public static void Label(Rect position, string text) => Show(text);

        internal static void Show(string text)
        {
            if (_horizontal != null)
            {
                _horizontal.Add(text);
            }
            else
            {
                Shown.Add(text);
            }
        }

        internal static bool Clicked(string text) => Clicks.Remove(text);

        internal static void BeginHorizontal() => _horizontal = new List<string>();

        internal static void EndHorizontal()
        {
            List<string> group = _horizontal;
            _horizontal = null;
            Show(string.Join(" ", group));
        }

        internal static void BeginFrame() => Shown.Clear();

        internal static void EndFrame()
        {
            Lines = Shown.ToList();
            Clicks.Clear();
        }

        internal static void Reset()
        {
            Shown.Clear();
            Clicks.Clear();
            Lines = new List<string>();
        }
    }

    public static class GUILayout
    {
        public delegate void WindowFunction(int id);

        public static Rect Window(int id, Rect screenRect, WindowFunction func, string text)
        {
            GUI.Show("[" + text + "]");
            func(id);
            return screenRect;
        }

        public static void Label(string text) => GUI.Show(text);

        public static bool Button(string text)
        {
            GUI.Show("<" + text + ">");
            return GUI.Clicked(text);
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount)
        {
            GUI.Show(string.Join(" ", texts.Select((text, i) => i == selected ? "<*" + text + ">" : "<" + text + ">")));
            int clicked = Array.FindIndex(texts, GUI.Clicked);
            return clicked >= 0 ? clicked : selected;
        }

        public static void BeginHorizontal() => GUI.BeginHorizontal();

        public static void EndHorizontal() => GUI.EndHorizontal();
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
