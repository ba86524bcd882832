using UnityEngine;

/// <summary>
/// Fades the SpriteRenderer on its object: setting FadeMode starts the fade, which waits waitTime
/// seconds and then takes the alpha from its current value to zero over fadeTime seconds.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererAlphaFade : MonoBehaviour
{
	public enum Mode
	{
		FadeOut
	}

	public float waitTime;
	public float fadeTime;

	private SpriteRenderer _renderer;
	private Mode _fadeMode;
	private bool _fading;
	private float _timer;
	private float _startAlpha;

	public Mode FadeMode
	{
		get { return _fadeMode; }
		set
		{
			_fadeMode = value;
			if (_renderer == null)
			{
				_renderer = GetComponent<SpriteRenderer>();
			}
			_startAlpha = _renderer.color.a;
			_timer = 0f;
			_fading = true;
		}
	}

	void Update()
	{
		if (!_fading)
		{
			return;
		}

		_timer += Time.deltaTime;
		if (_timer < waitTime)
		{
			return;
		}

		// A zero fadeTime clears the sprite as soon as the wait is over.
		float t = fadeTime > 0f ? Mathf.Min((_timer - waitTime) / fadeTime, 1f) : 1f;
		Color c = _renderer.color;
		_renderer.color = new Color(c.r, c.g, c.b, Mathf.Lerp(_startAlpha, 0f, t));
		if (t >= 1f)
		{
			_fading = false;
		}
	}
}
