// Stand-in for TextMesh Pro (namespace TMPro): text components whose textInfo (characters, words,
// lines) is computed from the text with its rich-text tags left out, and the word-selection event
// handler. Nothing is drawn; Describe() gives what Host.Screen() prints.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Top, TopJustified, Midline }

    public struct TMP_CharacterInfo
    {
        public char character;
        /// <summary>Index of the character in the text with its tags left out.</summary>
        public int index;
        public int lineNumber;
        /// <summary>False for spaces, tabs and line breaks.</summary>
        public bool isVisible;
    }

    public struct TMP_WordInfo
    {
        public int firstCharacterIndex, lastCharacterIndex, characterCount;
        internal string word;
        public string GetWord() => word ?? "";
    }

    public struct TMP_LineInfo
    {
        public int firstCharacterIndex, lastCharacterIndex, characterCount;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount, wordCount, lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_WordInfo[] wordInfo = new TMP_WordInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        /// <summary>Stand-in only: the text as shown (tags left out) and the runs inside &lt;mark&gt; tags.</summary>
        internal string parsedText = "";
        internal List<string> marked = new List<string>();

        // A word is a run of letters, digits and apostrophes; anything else (spaces, punctuation) ends it.
        static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '\'' || c == '\u2019';

        // Tags TextMesh Pro understands; anything else between < and > is shown as written.
        static readonly Regex Tag = new Regex(
            @"\G<(/?)(#[0-9a-fA-F]{3,8}|b|i|u|s|br|color|mark|size|font|align|alpha|sup|sub|link|material|sprite|style|voffset|cspace|mspace|indent|line-height|line-indent|lowercase|uppercase|allcaps|smallcaps|nobr|pos|margin|rotate|space|width|gradient|font-weight|strikethrough|underline)(=[^<>]*|\s[^<>]*)?>",
            RegexOptions.IgnoreCase);

        internal static TMP_TextInfo Parse(TMP_Text owner, string source)
        {
            var info = new TMP_TextInfo { textComponent = owner };
            var sb = new StringBuilder();
            var markStarts = new Stack<int>();
            var markRanges = new List<(int, int)>();
            for (int i = 0; i < source.Length; i++)
            {
                Match m = source[i] == '<' ? Tag.Match(source, i) : Match.Empty;
                if (!m.Success) { sb.Append(source[i]); continue; }
                string name = m.Groups[2].Value.ToLowerInvariant();
                bool closing = m.Groups[1].Value == "/";
                if (name == "br" && !closing) sb.Append('\n');
                if (name == "mark") { if (!closing) markStarts.Push(sb.Length); else if (markStarts.Count > 0) markRanges.Add((markStarts.Pop(), sb.Length)); }
                i += m.Length - 1;
            }
            while (markStarts.Count > 0) markRanges.Add((markStarts.Pop(), sb.Length));
            string text = sb.ToString();
            info.parsedText = text;
            markRanges.Sort();
            foreach (var r in markRanges) if (r.Item2 > r.Item1) info.marked.Add(text.Substring(r.Item1, r.Item2 - r.Item1));

            var chars = new TMP_CharacterInfo[text.Length];
            var words = new List<TMP_WordInfo>();
            var lines = new List<TMP_LineInfo>();
            int wordStart = -1, lineStart = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                bool inWord = i < text.Length && IsWordChar(text[i]);
                if (inWord && wordStart < 0) wordStart = i;
                if (!inWord && wordStart >= 0)
                {
                    words.Add(new TMP_WordInfo { firstCharacterIndex = wordStart, lastCharacterIndex = i - 1, characterCount = i - wordStart, word = text.Substring(wordStart, i - wordStart) });
                    wordStart = -1;
                }
                if (i == text.Length) break;
                chars[i] = new TMP_CharacterInfo { character = text[i], index = i, lineNumber = lines.Count, isVisible = !char.IsWhiteSpace(text[i]) };
                // A line ends with its line break, which belongs to it; a last line with no characters is no line.
                if (text[i] == '\n' || i == text.Length - 1)
                {
                    lines.Add(new TMP_LineInfo { firstCharacterIndex = lineStart, lastCharacterIndex = i, characterCount = i - lineStart + 1 });
                    lineStart = i + 1;
                }
            }
            info.characterInfo = chars;
            info.characterCount = chars.Length;
            info.wordInfo = words.ToArray();
            info.wordCount = words.Count;
            info.lineInfo = lines.ToArray();
            info.lineCount = lines.Count;
            return info;
        }
    }

    /// <summary>The text component's base: the text, its colour, size and layout options.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public float fontSize = 36f, fontSizeMin = 18f, fontSizeMax = 72f;
        public bool enableAutoSizing;

        TMP_TextInfo info;
        string infoFor;
        internal CharTween.CharTweener charTweener;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        /// <summary>Characters, words and lines of the current text, tags left out; recomputed after the text changes.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                string t = m_text ?? "";
                if (info == null || infoFor != t || !ReferenceEquals(info.textComponent, this)) { info = TMP_TextInfo.Parse(this, t); infoFor = t; }
                return info;
            }
        }

        /// <summary>The text without its rich-text tags.</summary>
        public string GetParsedText() => textInfo.parsedText;

        /// <summary>Stand-in only: the runs of the shown text inside &lt;mark&gt; tags (highlighted), in order.</summary>
        public IList<string> GetMarkedText() => textInfo.marked.AsReadOnly();

        /// <summary>The shown text: characters a CharTweener has faded out are left out.</summary>
        internal string ShownText()
        {
            string t = GetParsedText();
            var tw = charTweener != null && ReferenceEquals(charTweener.Text, this) ? charTweener : null;
            if (tw == null) return t;
            var sb = new StringBuilder(t.Length);
            bool hidden = false;
            for (int i = 0; i < t.Length; i++)
            {
                bool shown = char.IsWhiteSpace(t[i]) || tw.GetColor(i).a > 0.01f;
                hidden |= !shown;
                sb.Append(shown ? t[i] : ' ');
            }
            return hidden ? Regex.Replace(sb.ToString(), " {2,}", " ").Trim() : t;
        }

        protected internal override string Describe()
        {
            if (!enabled || color.a <= 0.01f) return null;
            string shown = ShownText();
            if (shown.Trim().Length == 0) return null;
            // Highlighted runs (<mark>) are seen too.
            var marked = GetMarkedText();
            return "\"" + shown + "\"" + (marked.Count == 0 ? "" : " highlighted \"" + string.Join("\", \"", marked) + "\"");
        }
    }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>
    /// Raises onWordSelection(word, firstCharacterIndex, length) for a word of the TMP_Text on the same
    /// object. TextMesh Pro finds the word under the pointer; the stand-in has no pointer over words.
    /// </summary>
    public class TMP_TextEventHandler : MonoBehaviour
    {
        public class WordSelectionEvent : UnityEngine.Events.UnityEvent<string, int, int> { }

        public WordSelectionEvent onWordSelection = new WordSelectionEvent();
    }
}
