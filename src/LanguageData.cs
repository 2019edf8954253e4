/*
 * Serializable pair of a language code and its name, both empty by default.
 */
using UnityEngine;
using VoxelBusters.RuntimeSerialization;

[System.Serializable]
[RuntimeSerializable]
public sealed class LanguageData 
{
    public string language = string.Empty;
    public string name = string.Empty;
}
