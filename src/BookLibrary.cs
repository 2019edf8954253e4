/*
 * Serializable list of library entries for one language, which defaults to "EN";
 * previousBooksInLibrary starts at 99.
 */
using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.RuntimeSerialization;

[System.Serializable]
[RuntimeSerializable]
public sealed class BookLibrary 
{
    public string language = "EN";
    public List<BookLibraryEntry> library = new List<BookLibraryEntry>();
    public int previousBooksInLibrary = 99;
}
