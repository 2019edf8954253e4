/*
 * Serializable record of downloaded asset bundles. Each LocalAssetBundle stores its ID, crc, file
 * path and bundle type, and the string fields are null until set.
 */
using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.RuntimeSerialization;
using Bellarel.StorySign.Core.Manifest;

[System.Serializable]
[RuntimeSerializable]
public sealed class DownloadedAssetBundles {
    public List<LocalAssetBundle> bundleData = new List<LocalAssetBundle>();
}

[System.Serializable]
[RuntimeSerializable]
public sealed class LocalAssetBundle {
    public string bundleID = null;
    public string crc = null;
    public string path = null;
    public Manifest.BundleType bundleType;
}
