/*
 * Serializable list of LanguageData under one language code, both empty by default.
 */
using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.RuntimeSerialization;

[System.Serializable]
[RuntimeSerializable]
public sealed class Languages 
{
    public string language = string.Empty;
    public List<LanguageData> languageData = new List<LanguageData>();  
}
