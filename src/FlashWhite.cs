using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// White overlay image that Flash turns fully opaque and that then fades back to clear over
/// fadeTime. Runs on unscaled time, so it flashes in paused menus too.
/// </summary>
[RequireComponent(typeof(Image))]
public class FlashWhite : MonoBehaviour
{
	public float fadeTime = 0.5f;

	private Image _image;
	private float _alpha;

	void Awake()
	{
		_image = GetComponent<Image>();
		SetAlpha(0f);
	}

	public void Flash()
	{
		SetAlpha(1f);
	}

	void Update()
	{
		if (_alpha <= 0f)
		{
			return;
		}
		// A zero fadeTime clears the flash on the next frame.
		float step = fadeTime > 0f ? Time.unscaledDeltaTime / fadeTime : 1f;
		SetAlpha(Mathf.Max(_alpha - step, 0f));
	}

	void SetAlpha(float alpha)
	{
		_alpha = alpha;
		Color c = _image.color;
		_image.color = new Color(c.r, c.g, c.b, alpha);
	}
}
