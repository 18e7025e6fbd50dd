// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUIStyle, GUIStyleState, GUIContent, FontStyle, TextAnchor).
// Plain: nothing is drawn; styles and contents keep their data, and CalcSize gives a rough size from the text and font size.
using System;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1 }

    public enum TextAnchor { UpperLeft = 0, UpperRight = 2 }

    public class GUIContent
    {
        public GUIContent() { text = string.Empty; }

        public string text { get; set; }
    }

    [Serializable]
    public sealed class GUIStyleState
    {
        [SerializeField] private Color m_TextColor = Color.black;

        public Color textColor { get => m_TextColor; set => m_TextColor = value; }
        internal GUIStyleState Copy() => new GUIStyleState { m_TextColor = m_TextColor };
    }

    [Serializable]
    public sealed class GUIStyle
    {
        [SerializeField] private TextAnchor m_Alignment;
        [SerializeField] private int m_FontSize;
        [SerializeField] private FontStyle m_FontStyle;
        [SerializeField] private GUIStyleState m_Normal = new GUIStyleState();

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            m_Alignment = other.m_Alignment; m_FontSize = other.m_FontSize; m_FontStyle = other.m_FontStyle; m_Normal = other.m_Normal.Copy();
        }

        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public GUIStyleState normal { get => m_Normal; set => m_Normal = value ?? new GUIStyleState(); }

        // No font engine here: each character is taken as half the font size wide, each line 1.2 font sizes high.
        public Vector2 CalcSize(GUIContent content)
        {
            string text = content?.text ?? string.Empty;
            int size = m_FontSize > 0 ? m_FontSize : 13;
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * size * 0.5f, lines.Length * size * 1.2f);
        }
    }

    public class GUI
    {
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
    }
}
