// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUIStyle, GUIStyleState, GUIContent, FontStyle, TextAnchor).
// Plain: nothing is drawn; styles and contents keep their data, and CalcSize gives a rough size from the text and font size.
using System;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class GUIContent
    {
        public GUIContent() { text = string.Empty; }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) { text = src.text; tooltip = src.tooltip; image = src.image; }

        public string text { get; set; }
        public string tooltip { get; set; } = string.Empty;
        public Texture image { get; set; }
        public static GUIContent none => new GUIContent("");
    }

    [Serializable]
    public sealed class GUIStyleState
    {
        [SerializeField] private Color m_TextColor = Color.black;
        [SerializeField] private Texture2D m_Background;

        public Color textColor { get => m_TextColor; set => m_TextColor = value; }
        public Texture2D background { get => m_Background; set => m_Background = value; }
        internal GUIStyleState Copy() => new GUIStyleState { m_TextColor = m_TextColor, m_Background = m_Background };
    }

    [Serializable]
    public sealed class GUIStyle
    {
        [SerializeField] private string m_Name = "";
        [SerializeField] private TextAnchor m_Alignment;
        [SerializeField] private int m_FontSize;
        [SerializeField] private FontStyle m_FontStyle;
        [SerializeField] private bool m_WordWrap;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private GUIStyleState m_Normal = new GUIStyleState();
        [SerializeField] private RectOffset m_Padding = new RectOffset();
        [SerializeField] private RectOffset m_Margin = new RectOffset();

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            m_Name = other.m_Name; m_Alignment = other.m_Alignment; m_FontSize = other.m_FontSize; m_FontStyle = other.m_FontStyle;
            m_WordWrap = other.m_WordWrap; m_RichText = other.m_RichText; m_Normal = other.m_Normal.Copy();
            m_Padding = new RectOffset(other.m_Padding.left, other.m_Padding.right, other.m_Padding.top, other.m_Padding.bottom);
            m_Margin = new RectOffset(other.m_Margin.left, other.m_Margin.right, other.m_Margin.top, other.m_Margin.bottom);
        }

        public static GUIStyle none => new GUIStyle();
        public string name { get => m_Name; set => m_Name = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public bool wordWrap { get => m_WordWrap; set => m_WordWrap = value; }
        public bool richText { get => m_RichText; set => m_RichText = value; }
        public GUIStyleState normal { get => m_Normal; set => m_Normal = value ?? new GUIStyleState(); }
        public RectOffset padding { get => m_Padding; set => m_Padding = value ?? new RectOffset(); }
        public RectOffset margin { get => m_Margin; set => m_Margin = value ?? new RectOffset(); }

        // No font engine here: each character is taken as half the font size wide, each line 1.2 font sizes high.
        public Vector2 CalcSize(GUIContent content)
        {
            string text = content?.text ?? string.Empty;
            int size = m_FontSize > 0 ? m_FontSize : 13;
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * size * 0.5f + m_Padding.horizontal, lines.Length * size * 1.2f + m_Padding.vertical);
        }
    }

    public class GUI
    {
        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static bool Button(Rect position, string text) => false;
        public static bool Button(Rect position, string text, GUIStyle style) => false;
    }
}
