/*
 * Serializable identity of a book: ID, display name and author, each empty by default.
 */
using UnityEngine;
using VoxelBusters.RuntimeSerialization;

[System.Serializable]
[RuntimeSerializable]
public sealed class BookData {
    public string ID = string.Empty;
    public string name = string.Empty;
    public string author = string.Empty;
}
