// Stands in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutUtility, GUIStyle, GUIContent):
// nothing is drawn; each pass records its controls ("Kind:text") and answers scripted input (IMGUIHost).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class IMGUIHost
    {
        public static List<string> Controls = new List<string>();
        static string mClick, mClickNext;
        static Dictionary<string, object> mInput = new Dictionary<string, object>(), mInputNext = new Dictionary<string, object>();
        static Dictionary<string, int> mCounts = new Dictionary<string, int>();

        public static void Pass(Action draw)
        {
            Controls = new List<string>();
            mClick = mClickNext; mClickNext = null;
            mInput = mInputNext; mInputNext = new Dictionary<string, object>();
            mCounts.Clear();
            GUI.enabled = true;
            GUI.color = GUI.contentColor = Color.white;
            draw();
        }

        public static void ClickButton(string text) { mClickNext = text; }
        public static void SetTextField(int index, string text) { mInputNext["TextField" + index] = text; }
        public static void SetSlider(int index, float value) { mInputNext["Slider" + index] = value; }

        internal static bool Button(string text)
        {
            Controls.Add("Button:" + text);
            if (!GUI.enabled || mClick == null || mClick != text)
                return false;
            mClick = null;
            return true;
        }

        // Records the control, then answers the scripted value for its index in this pass, else the given one.
        internal static T Input<T>(string kind, string shown, T value)
        {
            Controls.Add(kind + ":" + shown);
            int i; mCounts.TryGetValue(kind, out i); mCounts[kind] = i + 1;
            object v;
            return GUI.enabled && mInput.TryGetValue(kind + i, out v) ? (T)v : value;
        }
    }

    public class GUIStyle
    {
        public static GUIStyle none = new GUIStyle();
        /// <summary>
        /// Any style name gives a new empty style, unlike Unity, which looks the name up in the
        /// current skin.
        /// </summary>
        public static implicit operator GUIStyle(string name) { return new GUIStyle(); }
    }

    public class GUIContent
    {
        public string text = "";
        public GUIContent(string text) { this.text = text; }
        /// <summary>
        /// The image is dropped and the text stays empty, so such a button records and matches as
        /// "Button:" with no text.
        /// </summary>
        public GUIContent(Texture image) { }
    }

    public class GUILayoutOption
    {
        internal string kind; internal float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static Color color = Color.white, contentColor = Color.white;
        public static bool enabled = true;

        /// <summary>
        /// The name is not kept, unlike Unity, where it lets GUI.FocusControl and
        /// GUI.GetNameOfFocusedControl find the next control.
        /// </summary>
        public static void SetNextControlName(string name) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Box(Rect position, string text, GUIStyle style = null) { IMGUIHost.Controls.Add("Box:" + text); }
        public static bool Button(Rect position, string text, GUIStyle style = null) { return IMGUIHost.Button(text); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style = null) { return IMGUIHost.Button(content.text); }

        // The window's contents are drawn at once, inside this pass.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style = null)
        {
            func(id);
            return clientRect;
        }
    }

    public static class GUILayoutUtility
    {
        internal static Rect mLast;

        // No layout is computed: a control's rect is its requested size at the origin.
        internal static Rect Take(float w, float h, GUILayoutOption[] options)
        {
            foreach (var o in options ?? new GUILayoutOption[0])
            {
                if (o.kind == "Width") w = o.value;
                if (o.kind == "Height") h = o.value;
            }
            return mLast = new Rect(0, 0, w, h);
        }

        public static Rect GetRect(float width, float height) { return Take(width, height, null); }
        /// <summary>
        /// The content is not measured: without Width or Height options the rect is empty, while
        /// Unity sizes it to the content.
        /// </summary>
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return Take(0, 0, options); }
        public static Rect GetLastRect() { return mLast; }
    }

    public static class GUILayout
    {
        const float W = 100, H = 20;

        // Each control takes its rect (for GetLastRect), then records itself.
        static GUILayoutOption[] Take(GUILayoutOption[] options) { GUILayoutUtility.Take(W, H, options); return options; }

        public static void Label(string text, params GUILayoutOption[] options) { Take(options); IMGUIHost.Controls.Add("Label:" + text); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { Take(options); IMGUIHost.Controls.Add("Box:" + text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return Button(text, GUIStyle.none, options); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { Take(options); return IMGUIHost.Button(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { Take(options); return IMGUIHost.Input("TextField", text, text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { Take(options); return IMGUIHost.Input("Toggle", text, value); }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            Take(options);
            return Mathf.Clamp(IMGUIHost.Input("Slider", value.ToString(), value), Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
        }

        /// <summary>
        /// Returns the given position unchanged, since nothing is ever scrolled here.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        /// <summary>
        /// Recorded but never applied, since GUILayoutUtility.Take reads only Width and Height.
        /// </summary>
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand ? 1 : 0); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand ? 1 : 0); }
    }
}
