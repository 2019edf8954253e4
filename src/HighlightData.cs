/*
 * One highlight on a page: an ID with start and end frame numbers, filled from split text by
 * PageData and read back through the getters.
 */
using UnityEngine;
using VoxelBusters.RuntimeSerialization;

[System.Serializable]
[RuntimeSerializable]
public sealed class HighlightData {

    [RuntimeSerializeField]
    private int id;
    [RuntimeSerializeField]
    private int startFrame;
    [RuntimeSerializeField]
    private int endFrame;

    /// <summary>
    /// Expects exactly three integer strings in the order id, start frame, end frame, e.g. {"2",
    /// "10", "45"}. Any other count logs an error with the video ID and leaves the fields
    /// unchanged, and a non-number makes int.Parse throw.
    /// </summary>
    public void ReadHighlightData(string[] highlightData, string videoId) {
        if (highlightData.Length != 3) {
            Debug.LogError("Error Processing Highlight Data for page with VideoID: " + videoId);
        } else {
            id = int.Parse(highlightData[0]);
            startFrame = int.Parse(highlightData[1]);
            endFrame = int.Parse(highlightData[2]);
        }
    }

    public int StartFrame() {
        return startFrame;
    }

    public int EndFrame() {
        return endFrame;
    }

    public int HighlightId() {
        return id;
    }
}
