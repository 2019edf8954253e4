/*
 * Holds one sentence of a page: the page number, the sentence index, the text, its word data and
 * the video ID, all set by the constructor and exposed read-only.
 */
using UnityEngine;

public class SentenceData {
	private int _page;
	private int _index;
	private string[] _words;
	private WordData[] _wordData;
	private string[] _detectionText;
	private string _text;
    private string _videoId;
	public SentenceData(int page, int index, string text, WordData[] wordData, string videoId) {
		_page = page;
		_index = index;
		_text = text;
		// Splitting on single spaces means "a  b" yields three words, one of them empty; wordData
		// is stored as given and is not checked against this count.
		_words = text.Split(new char[]{ ' ' });
		_wordData = wordData;
        _videoId = videoId;
	}
	public int page {
		get { return _page; }
	}
	public int index {
		get { return _index; }
	}
	public string[] words {
		get { return _words; }
	}
	public WordData[] wordData {
		get { return _wordData; }
	}
	public string[] detectionText {
		get { return _detectionText; }
	}
	public string Text {
		get { return _text; }
	}
    public string VideoId {
        get { return _videoId; }
    }
}
