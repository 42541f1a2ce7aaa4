/*
 * Shows a frames-per-second label that refreshes four times per second of unscaled time.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
    # region FPS
    private int frameCount = 0;
    private float nextUpdate = 0.0f;
    private int fps = 0;
    private float updateRate = 4.0f;  // 4 updates per sec.
    private Rect rec = new Rect(0, 60, 100, 20);
    // Update is called once per frame
    void Update () {
        ++frameCount;
        if (Time.unscaledTime > nextUpdate) { 
            nextUpdate = Time.unscaledTime + 1 / updateRate;
            // Frames counted in one quarter-second window are multiplied by four; 15 frames gives
            // 60.
            fps = (int)(frameCount * updateRate);
            frameCount = 0;
        }
    }
    void OnGUI() { 
        GUI.Label(rec, "fps:" + fps.ToString()); 
    }
    # endregion
}
