/*
 * Loops a staged fade on three arrow images. While fading in, the bottom arrow brightens first,
 * the middle one only once the bottom is opaque, and the top one only once the middle is opaque;
 * then all three stay lit for waitTime seconds. Fading out runs the same chain toward transparent.
 * Alpha moves by fadeSpeed per frame rather than per second, so the pace follows the frame rate:
 * at 0.05, each arrow needs about 20 frames. RGB is forced to white on every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeButtonAnimation : MonoBehaviour {

    public Image arrowTop;
    public Image arrowMid;
    public Image arrowBottom;

    public float fadeSpeed = 0.05f;
    public float waitTime = 0.3f;

    private float waitTimer = 0.0f;

    private bool fadeIn = true;
    private bool fadeOut = false;

    private void Start()
    {
    }

    private void Update()
    {
        if (fadeIn)
        {
            // The bottom arrow keeps gaining alpha every frame while the later arrows catch up, so
            // it can climb past 1; resetting all three to exactly 1 at the switch removes that
            // overshoot.
            arrowBottom.color = new Vector4(1.0f, 1.0f, 1.0f, arrowBottom.color.a + fadeSpeed);
            if (arrowBottom.color.a >= 1.0f)
            {
                arrowMid.color = new Vector4(1.0f, 1.0f, 1.0f, arrowMid.color.a + fadeSpeed);
                if (arrowMid.color.a >= 1.0f)
                {
                    arrowTop.color = new Vector4(1.0f, 1.0f, 1.0f, arrowTop.color.a + fadeSpeed);
                    if (arrowTop.color.a >= 1.0f)
                    {
                        waitTimer += Time.deltaTime;
                        if (waitTimer >= waitTime)
                        {
                            fadeIn = false;
                            fadeOut = true;
                            arrowBottom.color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
                            arrowMid.color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
                            arrowTop.color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
                            waitTimer = 0.0f;
                        }
                    }
                }
            }
        }
        // This is not an else: on the frame fading in finishes, this block also runs and lowers
        // the bottom arrow by fadeSpeed straight away.
        if (fadeOut)
        {
            arrowBottom.color = new Vector4(1.0f, 1.0f, 1.0f, arrowBottom.color.a - fadeSpeed);
            if (arrowBottom.color.a <= 0.0f)
            {
                arrowMid.color = new Vector4(1.0f, 1.0f, 1.0f, arrowMid.color.a - fadeSpeed);
                if (arrowMid.color.a <= 0.0f)
                {
                    arrowTop.color = new Vector4(1.0f, 1.0f, 1.0f, arrowTop.color.a - fadeSpeed);
                    if (arrowTop.color.a <= 0.0f)
                    {
                        waitTimer += Time.deltaTime;
                        if (waitTimer >= waitTime)
                        {
                            fadeIn = true;
                            fadeOut = false;
                            // Snapping all three arrows to 0 clears the negative alpha the chain
                            // built up before the next fade-in starts.
                            arrowBottom.color = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
                            arrowMid.color = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
                            arrowTop.color = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
                            waitTimer = 0.0f;
                        }
                    }
                }
            }
        }
    }
}
