/*
 * Serializable entry that pairs a book's data with the IDs of its cover asset and its bundle.
 */
using UnityEngine;
using VoxelBusters.RuntimeSerialization;

[System.Serializable]
[RuntimeSerializable]
public sealed class BookLibraryEntry 
{
    public BookData bookData;
    public string coverID = string.Empty;
    public string bundleID = string.Empty;
}
