/*
 * Serializable record holding the LocalisedCopy list for one APPCOPY key, defaulting to
 * label_about.
 */
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.RuntimeSerialization;
using Bellarel.StorySign.Core.Manifest;
using System;

[Serializable]
[RuntimeSerializable]
public sealed class AppCopyEntry
{
    public Manifest.APPCOPY copyType = Manifest.APPCOPY.label_about;
    public List<LocalisedCopy> copy = new List<LocalisedCopy>();
}
