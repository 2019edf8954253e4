/*
 * Serializable holder of one book ID with that book's content in each language as BookContent
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.RuntimeSerialization;

[System.Serializable]
[RuntimeSerializable]
public sealed class LocalisedBookData 
{
    public string bookID;
    public List<BookContent> books = new List<BookContent>();
}
