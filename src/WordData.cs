/*
 * Holds one word's index with its in and out values, read from JSON objects under the wordIndex,
 * frameIn and frameOut keys. ParseJSONArray builds one WordData per element, in array order,
 * through ParseJSON. Values are stored as read and returned unchanged by the read-only properties.
 */
using UnityEngine;
using SimpleJSON;

public class WordData {


	private int _index;
	private float frameIn;
	private float frameOut;
	
	public WordData(int index, float timeIn, float timeOut) {
		this._index = index;
		this.frameIn = timeIn;
		this.frameOut = timeOut;
	}
	
	public int index {
		get { return _index; }
	}

	public float timeIn {
		get { return frameIn; }
	}

	public float timeOut {
		get { return frameOut; }
	}


	internal static WordData[] ParseJSONArray(JSONNode json, float timeOffset = 0) {

		WordData[] wordData = new WordData[json.Count];
		
		for (int i = 0; i < json.Count; i++)
			wordData[i] = ParseJSON(json[i], timeOffset);

		return wordData;
	}


	internal static WordData ParseJSON(JSONNode json, float timeOffset = 0) {
		int _index =(int) json["wordIndex"];
		float _frameIn = (float)json["frameIn"];
		float _frameOut = (float)json["frameOut"];

		return new WordData(_index, _frameIn, _frameOut);

	}

	
}
