/*
 * Serializable pair of a language string and its copy text.
 */
using UnityEngine;
using VoxelBusters.RuntimeSerialization;
using System;

[Serializable]
[RuntimeSerializable]
public sealed class LocalisedCopy
{
    public string language = string.Empty;
    public string copy = string.Empty;
}
