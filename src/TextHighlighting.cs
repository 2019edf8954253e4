/*
 * Highlights characters or words of a sentence in a TextMeshProUGUI by inserting mark tags in
 * highlightColour. Awake keeps the label's authored text as fontTag, a prefix placed before every
 * sentence. Both highlight methods work on the sentence stored by SetInitialSentence and rebuild
 * the text from it, so earlier highlights are replaced rather than stacked.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))] // auto adds a TMPUI component to the game object it's attached to
public class TextHighlighting : MonoBehaviour
{

    private TextMeshProUGUI label;

    public Color highlightColour;

    string originalText;

    string sentence;
    string colorHash;
    string fontTag;

    private void Awake()
    {
        label = GetComponent<TextMeshProUGUI>();

        colorHash = "#" + ColorUtility.ToHtmlStringRGB(highlightColour);
        fontTag = label.text;
    }

    public void SetInitialSentence(string s)
    {
        sentence = s;
        label.text = fontTag + sentence;

    }

    public void ClearAllHighlighting()
    {
        SetInitialSentence(sentence);
    }

    public void UpdateCharacterHighlighting(List<int> chars)
    {
        chars.Sort();

        string tagStart = "<mark=" + colorHash + ">";
        string tagEnd = "</mark>";

        label.text = sentence;

        string textToFormat = fontTag + label.text;

        // Indexes are 1-based, and only the first index and the count are used. With an empty
        // fontTag, hello and [2, 3] gives h, the start tag, el, the end tag, lo. An empty list
        // throws.
        int start = chars[0] - 1 + fontTag.Length;
        int end = start + tagStart.Length + chars.Count;

        textToFormat = textToFormat.Insert(start, tagStart);
        textToFormat = textToFormat.Insert(end, tagEnd);

        label.text = textToFormat;
    }

    public void UpdateWordHighlighting(List<int> words)
    {
        words.Sort();

        string tagStart = "<mark=" + colorHash + ">";
        string tagEnd = "</mark>";

        // Each earlier tag pair shifts later positions by the length of its two tags; the +1 here
        // and the -i below cancel, so word i moves by i times that length. Sorting keeps these
        // shifts accumulating from left to right.
        int charactersPerHighlight = (tagEnd.Length + tagStart.Length) + 1; // counting the space chracater which is added

        ClearAllHighlighting();

        List<TagData> tagPositions = new List<TagData>();

        string newText = label.text;

        for (int i = 0; i < words.Count; i++)
        {
            // Word numbers are 1-based; a number past wordCount logs an error and stops, which
            // leaves the sentence unhighlighted.
            if (words[i] > label.textInfo.wordCount)
            {
                Debug.LogError("Word to highlight is higher than available words:" + words[i]);
                return;
            }

            int start = label.textInfo.wordInfo[words[i]-1].firstCharacterIndex + (charactersPerHighlight*i) - i;
            int end = label.textInfo.wordInfo[words[i]-1].lastCharacterIndex + (charactersPerHighlight * i) - i;

            start = start + fontTag.Length;
            // The end position also skips the start tag inserted before it, and the end tag goes
            // one past the word's last character.
            end = end + fontTag.Length + tagStart.Length;

            TagData td = new TagData
            {
                tagStart = start,
                tagEnd = end
            };

            tagPositions.Add(td);
        }

        for (int i = 0; i < tagPositions.Count; i++)
        {
            newText = newText.Insert(tagPositions[i].tagStart, tagStart);
            newText = newText.Insert(tagPositions[i].tagEnd+1, tagEnd);
        }

        label.text = newText;


    }


    public class TagData
    {
        public int tagStart;
        public int tagEnd;
    }

}
