/*
 * Cycles currentImage through imgArray by fading. Alpha changes by fadeSpeed each frame, and
 * fadeSpeed changes sign whenever alpha reaches 0 or 1. At 0 the next sprite is loaded, wrapping
 * to the first one. At 1 the image is held for stayStillTime seconds before alpha moves again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoomInOutWheel : MonoBehaviour {

    public float fadeSpeed = 0.1f;

    public Image currentImage;
    public Sprite[] imgArray;

    public float stayStillTime = 1.0f;

    private float stayStillCounter = 0.0f;
    private int imgIndex = 0;

    private void Start () {
	
	}
	
	private void Update () {

        if (currentImage.color.a >= 1.0f && stayStillCounter < stayStillTime)
        {
            stayStillCounter += Time.deltaTime;
        }else
        {
            // Alpha always moves by this subtraction, so a negative fadeSpeed raises it; at a size
            // of 0.1, a full fade takes about ten frames.
            currentImage.color = new Vector4(1.0f, 1.0f, 1.0f, currentImage.color.a - fadeSpeed);
        }

        if (currentImage.color.a <= 0.0f || currentImage.color.a >= 1.0f)
        {
            fadeSpeed = -fadeSpeed;
            if (currentImage.color.a <= 0.0f)
            {
                // Clamping to exactly 0 removes the overshoot from the last step before the next
                // sprite is shown.
                currentImage.color = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
                imgIndex++;
                stayStillCounter = 0.0f;
                if (imgIndex >= imgArray.Length)
                {
                    imgIndex = 0;
                }
                currentImage.sprite = imgArray[imgIndex];
            }else if (currentImage.color.a >= 1.0f)
            {
                currentImage.color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }
    }
}
