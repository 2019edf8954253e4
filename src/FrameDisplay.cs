/*
 * Writes the current frame number of a VideoPlayer into the attached label and lets a slider scrub
 * through the video. After preparation finishes, the slider's maximum becomes the clip's frame
 * count and playback starts. While paused, Update plays, seeks to the slider's value and pauses
 * again on every frame, so the paused picture follows the slider.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Video;

[RequireComponent(typeof(TextMeshProUGUI))]
public sealed class FrameDisplay : MonoBehaviour
{

    public VideoPlayer video;
    TextMeshProUGUI label;
    public Slider slider;
    bool paused;


    void Start(){
        label = GetComponent<TextMeshProUGUI>();
        // The handler is attached before Prepare is called, so the completion event cannot fire
        // before anything is listening.
        video.prepareCompleted += PrepareComplete;
        video.Prepare();
    }

    void Update()
    {
        if(video != null){
            label.text = "Frame : " + video.frame;
            if(paused){
                // A seek is made while playing and the player is then paused again, so the
                // displayed frame tracks the slider even though the video stays paused.
                video.Play();
                video.frame = (int)slider.value;
                PauseVideo();
            }
        }
    }

    void PrepareComplete(VideoPlayer v){
        if(video.isPrepared && slider != null){
            slider.maxValue = (float)video.frameCount;
            video.Play();
        }
    }


    public void PauseVideo()
    {
        video.Pause();
        paused = true;
    }

    public void PlayVideo()
    {
        video.Play();
        paused = false;
        video.Play();
    }

    /// <summary>
    /// Takes the target frame from the slider value, not from f. When paused, it uses the same
    /// play, seek and pause sequence as Update.
    /// </summary>
    public void SetFrame(int f)
    {
        if(video != null){
            if(paused){
                video.Play();
                video.frame = (int)slider.value;
                PauseVideo();
            }
            else{
                video.frame = (int)slider.value;
            }
        }
    }
}
