// Stand-in for the Unity engine (not Unity's code): immediate-mode GUI that records what each OnGUI pass draws.
//
// Host side:
// - GUI.Drawn: what the last OnGUI pass drew, in order: "label: text", "box: text", "button: text",
//   "field: text", "slider[i]: 0.50", "texture: WxH". Empty labels and boxes are left out; a button
//   without a label shows as "button: #k", k being its place among the pass's buttons (0 = first).
// - GUI.HostClick(label): the next GUI.Button drawn with that label (or "#k": the k-th button) returns
//   true once.
// - GUI.HostType(text): the next GUI.TextField returns text (cut to its maxLength) once.
// - GUI.HostSlider(i, value): slider i of the next pass (the i in "slider[i]") returns value, clamped to
//   its range, once.
// What no control took by the end of the frame is dropped, like a click on empty screen.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIContent
    {
        public static GUIContent none => new GUIContent("");
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active);
        }

        static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { background = s.background, textColor = s.textColor };
    }

    public sealed class GUISkin
    {
        public GUIStyle box = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle { alignment = TextAnchor.MiddleCenter };
    }

    public static class GUI
    {
        static readonly List<string> drawn = new List<string>();
        static string click, typed;
        static int slider = -1, buttons, sliders;
        static float slideTo;
        static GUISkin defaultSkin;

        public static IReadOnlyList<string> Drawn => drawn;
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin => defaultSkin ??= new GUISkin();

        public static void HostClick(string label) => click = label;
        public static void HostType(string text) => typed = text;
        public static void HostSlider(int index, float value) { slider = index; slideTo = value; }

        /// Before the frame's OnGUI calls; Unity resets the tint for each pass too.
        internal static void BeginFrame()
        {
            drawn.Clear();
            buttons = sliders = 0;
            color = Color.white;
        }

        internal static void EndFrame()
        {
            click = typed = null;
            slider = -1;
        }

        static void Record(string kind, string text)
        {
            if (!string.IsNullOrEmpty(text)) drawn.Add(kind + ": " + text);
        }

        public static void Label(Rect position, string text, GUIStyle style = null) => Record("label", text);
        public static void Box(Rect position, string text, GUIStyle style = null) => Record("box", text);
        public static void Box(Rect position, GUIContent content, GUIStyle style = null) => Record("box", content?.text);
        public static bool Button(Rect position, GUIContent content, GUIStyle style = null) => Button(position, content?.text, style);

        public static bool Button(Rect position, string text, GUIStyle style = null)
        {
            string index = "#" + buttons++;
            string label = string.IsNullOrEmpty(text) ? index : text;
            drawn.Add("button: " + label);
            if (click != label && click != index) return false;
            click = null;
            return true;
        }

        public static string TextField(Rect position, string text, int maxLength = -1)
        {
            if (typed != null) { text = typed; typed = null; }
            text ??= "";
            if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
            drawn.Add("field: " + text);
            return text;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            int i = sliders++;
            if (i == slider)
            {
                value = Mathf.Clamp(slideTo, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
                slider = -1;
            }
            drawn.Add("slider[" + i + "]: " + value.ToString("0.00", CultureInfo.InvariantCulture));
            return value;
        }

        public static void DrawTexture(Rect position, Texture image) =>
            drawn.Add(string.Format(CultureInfo.InvariantCulture, "texture: {0:0}x{1:0}", position.width, position.height));

        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) => scrollPosition;
        public static void EndScrollView() { }
    }
}
