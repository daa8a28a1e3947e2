// Stand-in for the Unity engine's immediate-mode GUI: labels and buttons are recorded; the host can queue button clicks.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle()
        {
        }
    }

    public static class GUI
    {
        private static readonly List<string> pendingClicks = new List<string>();
        private static List<string> labels = new List<string>();
        private static List<string> buttons = new List<string>();

        /// <summary>Host-facing: the label texts of the previous OnGUI pass.</summary>
        public static List<string> LastLabels { get; private set; } = new List<string>();

        /// <summary>Host-facing: the button texts of the previous OnGUI pass.</summary>
        public static List<string> LastButtons { get; private set; } = new List<string>();

        /// <summary>Host-facing: the next OnGUI pass's GUI.Button with this text returns true (once).</summary>
        public static void Click(string buttonText)
        {
            pendingClicks.Add(buttonText);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            labels.Add(text);
        }

        public static bool Button(Rect position, string text)
        {
            buttons.Add(text);
            return pendingClicks.Remove(text);
        }

        internal static void BeginPass()
        {
            labels = new List<string>();
            buttons = new List<string>();
        }

        internal static void EndPass()
        {
            LastLabels = labels;
            LastButtons = buttons;
            pendingClicks.Clear();
        }

        internal static void ResetState()
        {
            pendingClicks.Clear();
            labels = new List<string>();
            buttons = new List<string>();
            LastLabels = new List<string>();
            LastButtons = new List<string>();
        }
    }
}
