/*
 * Marks a frame range of a shared video with an animation name and a loop flag; endFrame defaults
 * to 10. The player compares frames against endFrame with >=.
 */
using Bellarel.StorySign.Core.Manifest;
using UnityEngine;

[System.Serializable]
public class VideoAnimationBlock
{
    public long startFrame;
    public long endFrame = 10;
    public Manifest.Animations animation;
    public bool loop;
}
