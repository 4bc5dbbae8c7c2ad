// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro) and its
// text-changed event: the text and its settings are kept and nothing is drawn. Preferred sizes are
// estimated from the line count and line length at the font size, as no glyphs are laid out.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles
    {
        Normal = 0,
        Strikethrough = 64
    }

    public enum TMP_VertexDataUpdateFlags
    {
        All = 255
    }

    public class TMP_Text : MaskableGraphic
    {
        private const float fontSize = 36f;
        private static readonly Regex richTextTag = new Regex("<[^>]*>");

        private string m_text = "";

        public string text
        {
            get => m_text;
            set
            {
                value = value ?? "";
                if (m_text == value)
                    return;
                m_text = value;
                TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
            }
        }

        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
        public int maxVisibleCharacters { get; set; } = 99999;
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines())
                    longest = Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }

        // One line per text line, and more where a line is wider than the rectangle.
        public float preferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                float boxWidth = rt != null ? rt.sizeDelta.x : 0f;
                int lines = 0;
                foreach (string line in Lines())
                    lines += boxWidth > 0f ? Math.Max(1, (int)Math.Ceiling(line.Length * fontSize * 0.5f / boxWidth)) : 1;
                return lines * fontSize;
            }
        }

        private IEnumerable<string> Lines()
        {
            if (m_text.Length == 0)
                return new string[0];
            return richTextTag.Replace(m_text.Replace("<br>", "\n"), "").Split('\n');
        }

        /// <summary>
        /// Empty in this stub, so changes made to the vertex data in textInfo go nowhere. In
        /// TextMesh Pro, this call pushes changed vertex data to the text's mesh.
        /// </summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }

    public class FastAction<A>
    {
        private readonly List<Action<A>> delegates = new List<Action<A>>();

        public void Add(Action<A> rhs)
        {
            if (!delegates.Contains(rhs))
                delegates.Add(rhs);
        }

        public void Remove(Action<A> rhs)
        {
            delegates.Remove(rhs);
        }

        public void Call(A a)
        {
            foreach (Action<A> d in delegates.ToArray())
                d(a);
        }
    }

    public static class TMPro_ExtensionMethods
    {
        // Scales the colour channels, keeping alpha.
        public static Color32 Tint(this Color32 c1, float tint)
        {
            return new Color32(Scale(c1.r, tint), Scale(c1.g, tint), Scale(c1.b, tint), c1.a);
        }

        private static byte Scale(byte channel, float tint)
        {
            return (byte)Math.Clamp(channel * tint, 0f, 255f);
        }
    }
}
