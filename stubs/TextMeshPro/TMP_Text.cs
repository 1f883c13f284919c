// Stand-in for TMPro.TMP_Text (TextMeshPro): text, font and size kept; rendered size measured from the text.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex sLineBreaks = new Regex("<br>", RegexOptions.IgnoreCase);
        static readonly Regex sSprites = new Regex("<sprite[^>]*>", RegexOptions.IgnoreCase);
        static readonly Regex sTags = new Regex("<[^>]*>");

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected TMP_SpriteAsset m_spriteAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_isOverlay;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;

        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public virtual bool isOverlay { get { return m_isOverlay; } set { m_isOverlay = value; } }

        public void SetText(string text)
        {
            this.text = text;
        }

        public Vector2 GetRenderedValues()
        {
            return GetRenderedValues(true);
        }

        // Width: half the font size per shown character of the longest line (a sprite is one
        // character); height: the font size per line.
        public Vector2 GetRenderedValues(bool onlyVisibleCharacters)
        {
            string shown = m_text;
            if (m_isRichText)
            {
                shown = sLineBreaks.Replace(shown, "\n");
                shown = sSprites.Replace(shown, "\u25A0");
                shown = sTags.Replace(shown, string.Empty);
            }
            if (shown.Length > m_maxVisibleCharacters)
            {
                shown = shown.Substring(0, Mathf.Max(0, m_maxVisibleCharacters));
            }
            if (onlyVisibleCharacters)
            {
                shown = shown.TrimEnd();
            }
            if (shown.Length == 0)
            {
                return Vector2.zero;
            }
            string[] lines = shown.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, (onlyVisibleCharacters ? line.TrimEnd() : line).Length);
            }
            return new Vector2(longest * m_fontSize * 0.5f, lines.Length * m_fontSize);
        }
    }
}
