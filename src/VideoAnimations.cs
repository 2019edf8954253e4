/*
 * Holds the animation blocks set in the inspector and returns a copy of the first block whose
 * animation matches, or null when none matches.
 */
using System.Collections.Generic;
using Bellarel.StorySign.Core.Manifest;
using UnityEngine;

public class VideoAnimations : MonoBehaviour
{
	public List<VideoAnimationBlock> animationBlocks = new List<VideoAnimationBlock>();


    public VideoAnimationBlock AnimationData(Manifest.Animations anim)
    {
        VideoAnimationBlock a = null;
        for(int i = 0; i < animationBlocks.Count; i++)
        {
            if(animationBlocks[i].animation.Equals(anim))
            {
                // A copy is returned, so callers can change the block without editing the
                // inspector list; later entries with the same animation are never reached.
                a = new VideoAnimationBlock()
                {
                    startFrame = animationBlocks[i].startFrame,
                    endFrame = animationBlocks[i].endFrame,
                    animation = animationBlocks[i].animation,
                    loop = animationBlocks[i].loop
                };
                break;
            }
        }
        return a;
    }


}
