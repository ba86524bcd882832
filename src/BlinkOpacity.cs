/*
 * Pulses an Image's alpha between minOpacity and maxOpacity by a fixed step per frame.
 */
using UnityEngine;
using UnityEngine.UI;
public class BlinkOpacity : MonoBehaviour {
	public float minOpacity;
	public float maxOpacity;
	public float blinkSpeed;
	private Image img;
	float opacity; 
	// Use this for initialization
	void Start () {
		img = GetComponent<Image>();
		opacity = (minOpacity + maxOpacity)/2;
	}
	
	// Update is called once per frame
	void Update () {
		// The direction flips only after the value leaves the range. For example, with 0.2 to 1
		// and a step of 0.05, the alpha starts at 0.6 and climbs past 1 before it turns back.
		if(opacity < minOpacity || opacity > maxOpacity) {
			blinkSpeed *= -1;
		}
		opacity += blinkSpeed;
		img.color = new Color(img.color.r, img.color.g, img.color.b, opacity );
	}
}
