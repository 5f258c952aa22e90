using UnityEngine;
using System.Collections;

public class fpsdetect : MonoBehaviour {

    public int FramesPerSec { get; protected set; }

    public UnityEngine.UI.Text text;
    public float frequency = 0.5f;

    void Start() {
        StartCoroutine(FPS());
    }

    /// <summary>
    /// Counts frames over about frequency seconds of real time, e.g. 30 frames in 0.5 s gives 60
    /// fps. WaitForSeconds uses scaled time, so timeScale stretches the window. If no real time
    /// passed, the raw frame count is shown instead of dividing by zero.
    /// </summary>
    private IEnumerator FPS() {
        //Infinite loop executed every "frequency" seconds.
        while (true) {
            //Getting the current frame number
            int lastFrameCount = Time.frameCount;
            //Getting the current time
            var lastTime = Time.realtimeSinceStartup;
            //Wait for "frequency" seconds to pass since we retrieved lastFrameCount and lasttime
            yield return new WaitForSeconds(frequency);
            //Calculate the time span (should be pretty much equal to frequency, but could be different depending on Time.timeScale and how precise yield is.)
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            //Calculate the frame count between now and "frequency" seconds ago
            int frameCount = Time.frameCount - lastFrameCount;
            //Calculated the FPS by dividing the number of frames by the timespan
            FramesPerSec = timeSpan > 0f ? Mathf.RoundToInt(frameCount / timeSpan) : frameCount;
            // text must be set in the Inspector; it is rewritten after every sample.
            text.text = FramesPerSec.ToString() + " fps";
        }
    }
}
