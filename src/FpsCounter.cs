/*
 * Shows the frame rate in a Text label, averaged over each measureInterval of real time, in debug
 * builds only.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FpsCounter : MonoBehaviour {
  public float measureInterval = 0.5f;

  private Text label = null;
  private int frames = 0;
  private float accumulatedTime = 0;
  private float previousMeasureTime = 0;

  ////////////////////////////////
  /// environment
  ////////////////////////////////
  private void Awake() {
    // Release builds remove the counter.
    if (!Debug.isDebugBuild) {
      Destroy(gameObject);
    }
  }

  private void Start() {
    label = GetComponent<Text>();
    // A non-positive interval falls back to 0.5 seconds.
    if (measureInterval <= 0) {
      measureInterval = 0.5f;
    }
  }

  private void Update() {
    // Measuring need to be in the Update cycle.

    // Count frames and time.
    ++frames;
    // Real time since startup ignores Time.timeScale.
    accumulatedTime += Time.realtimeSinceStartup - previousMeasureTime;
    previousMeasureTime = Time.realtimeSinceStartup;
    if (accumulatedTime >= measureInterval) {
      // Frames over elapsed time, so 30 frames in 0.5 s shows Fps 60.
      int fps = (int)(frames / accumulatedTime);
      label.text = "Fps " + fps;
      // Reset time and frames.
      accumulatedTime = 0;
      frames = 0;
    }
  }
}
