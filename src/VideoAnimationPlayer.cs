/*
 * Plays named segments of one video by seeking within it instead of switching clips. A block
 * requested while the video is playing is queued until the current block reaches its end frame. On
 * each LateUpdate, once the end frame is reached, the player does one of four things: it switches
 * to the queued block, loops, jumps to an idle, or pauses. At that point it also raises
 * LoopPointReached unless it is switching to a queued block. Idles are drawn at random without
 * repeats from a pool that refills from the idle list once it has been used up.
 */
using System.Collections.Generic;
using System.Linq;
using Bellarel.StorySign.Core.Manifest;
using UnityEngine;
using UnityEngine.Video;

[RequireComponent(typeof(VideoPlayer))]
public class VideoAnimationPlayer : MonoBehaviour
{
    public delegate void OnLoopPointReached(Manifest.Animations anim);
    /// <summary>
    /// Raised with the finished block's animation before the next step is chosen, so handlers still
    /// see the old animation and not the next one.
    /// </summary>
    public event OnLoopPointReached LoopPointReached;

    public delegate void OnStartNewLoopBlock();
    public event OnStartNewLoopBlock StartedNewLoopBlock;

    VideoPlayer player;
    bool playingIdle;
    bool shuffleIdles;
    VideoAnimationBlock currentAnimation = new VideoAnimationBlock();
    VideoAnimationBlock nextAnimation = new VideoAnimationBlock();
    List<VideoAnimationBlock> idles = new List<VideoAnimationBlock>();
    List<VideoAnimationBlock> availableIdles = new List<VideoAnimationBlock>();
    bool revertToIdlesOnNonLoopingAnimationEnd;
    long currentFrame;
    bool transitionToNewLoopBlock;
    bool waitingForNextAnimToPlay;


    void Awake()
    {
        GetPlayer();
    }

    void GetPlayer()
    {
        player = GetComponent<VideoPlayer>();
        player.skipOnDrop = true;
    }


    void SetNextAnimationBlock(VideoAnimationBlock videoAnimationBlock)
    {
        if(player == null)
        {
            GetPlayer();
        }
        // The block is copied, so later changes to the caller's object do not alter the queued
        // block.
        nextAnimation = new VideoAnimationBlock()
        {
            startFrame = videoAnimationBlock.startFrame,
            endFrame = videoAnimationBlock.endFrame,
            animation = videoAnimationBlock.animation,
            loop = videoAnimationBlock.loop
        };

        // A stopped or paused player starts the block at once. A playing player waits for the
        // current block to end before switching.
        if(!player.isPlaying){
            currentAnimation = nextAnimation;
            SetVideoFrame(currentAnimation.startFrame);
            player.Play();
        } else {
            transitionToNewLoopBlock = true;
        }
    }

    public void LateUpdate()
    {
        // While paused or stopped, no end checks run, so a paused block stays on its last frame.
        if(!player.isPlaying)
        {
            return;
        }

        //Get current frame
        currentFrame = player.frame;
        // A frame at or past the end counts, so a skipped end frame still ends this block.
        if(transitionToNewLoopBlock && currentFrame >= currentAnimation.endFrame)
        {
            currentAnimation = nextAnimation;
            transitionToNewLoopBlock = false;
            SetVideoFrame(currentAnimation.startFrame);
        }
        else if(!transitionToNewLoopBlock && currentFrame >= currentAnimation.endFrame)
        {
            if(LoopPointReached != null){
                LoopPointReached(currentAnimation.animation);
            }
            if(playingIdle){
                SelectIdle();
            }
            else
            {
                if(!currentAnimation.loop){
                    // A non-looping block pauses unless reverting to idles is on and at least one
                    // idle has been added; otherwise it hands over to an idle.
                    if(!revertToIdlesOnNonLoopingAnimationEnd || idles.Count.Equals(0)){
                        PauseVideo();
                    } else if(revertToIdlesOnNonLoopingAnimationEnd){
                        SelectIdle();
                    }
                } else if(currentAnimation.loop){
                    SetVideoFrame(currentAnimation.startFrame);
                } else {
                    PauseVideo();
                }
            }
        }
    }

    /// <summary>
    /// The pool is refilled from idles only when it is empty. For example, with idles A, B and C,
    /// three picks take each idle once in random order, and the fourth pick refills the pool.
    /// </summary>
    void SelectIdle()
    {
        int count = availableIdles.Count;

        if(count.Equals(0))
        {
            if(!shuffleIdles)
            {
                availableIdles = new List<VideoAnimationBlock>(idles);
            }
            else 
            {
                // Random.value is used as the sort key, so the refilled pool comes out in a random
                // order.
                availableIdles = idles.OrderBy(x => UnityEngine.Random.value).ToList();
            }
        }
        playingIdle = true;
        int r = UnityEngine.Random.Range(0, availableIdles.Count);
        currentAnimation = availableIdles[r];
        transitionToNewLoopBlock = false;
        SetVideoFrame(currentAnimation.startFrame);
        // The chosen idle is removed after it is selected, so it cannot be picked again until the
        // pool refills.
        availableIdles.RemoveAt(r);
    }

    public void StopVideo()
    {
        player.Stop();
    }

    void PauseVideo()
    {
        player.Pause();
    }

    /// <summary>
    /// Also records the frame in currentFrame, so the field matches the seek before the next
    /// LateUpdate reads it.
    /// </summary>
    public void SetVideoFrame(long frame)
    {
        currentFrame = frame;
        player.frame = currentFrame;   
    }

    public void PlayVideoAnimation(VideoAnimationBlock videoAnimationBlock)
    {
        playingIdle = false;
        SetNextAnimationBlock(videoAnimationBlock);
    }
    
    /// <summary>
    /// Switches immediately and drops any queued transition. The caller's block is used directly
    /// without being copied, and playback is not started if the player is paused.
    /// </summary>
    public void PlayAnimationNow(VideoAnimationBlock videoAnimationBlock)
    {
        playingIdle = false;
        transitionToNewLoopBlock = false;
        currentAnimation = videoAnimationBlock;
        SetVideoFrame(currentAnimation.startFrame);
    }

    public void ShouldRevertToIdlesOnNonLoopingAnimationEnd(bool state)
    {
        revertToIdlesOnNonLoopingAnimationEnd = state;
    }

    public void AddIdleAnimation(VideoAnimationBlock newIdle)
    {
        idles.Add(newIdle);
    }

    public void ShouldShuffleIdles(bool shuffle)
    {
        shuffleIdles = shuffle;
    }

}
