using UnityEngine;

/// <summary>
/// Plays animationFrames on the SpriteRenderer at framesPerSecond, looping. Pause holds the shown
/// frame, UnPause goes on from it, ChangeFrameTo shows one frame, and PlayOnce plays the frames
/// once from the first and stops on the last.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SimpleFrameAnimation : MonoBehaviour
{
	public Sprite[] animationFrames;
	public float framesPerSecond = 12f;

	private SpriteRenderer _renderer;
	private int _frame;
	private float _timer;
	private bool _paused;
	private bool _playingOnce;

	void Awake()
	{
		_renderer = GetComponent<SpriteRenderer>();
	}

	void Update()
	{
		if (_paused || animationFrames == null || animationFrames.Length == 0 || framesPerSecond <= 0f)
		{
			return;
		}

		_timer += Time.deltaTime;
		float frameTime = 1f / framesPerSecond;
		while (_timer >= frameTime)
		{
			_timer -= frameTime;
			if (_playingOnce && _frame == animationFrames.Length - 1)
			{
				// The single run ends on the last frame.
				_playingOnce = false;
				_paused = true;
				_timer = 0f;
				break;
			}
			_frame = (_frame + 1) % animationFrames.Length;
		}
		ShowFrame();
	}

	public void Pause()
	{
		_paused = true;
	}

	public void UnPause()
	{
		_paused = false;
	}

	/// <summary>
	/// Shows the frame at once; a playing animation goes on from it.
	/// </summary>
	public void ChangeFrameTo(int frame)
	{
		_frame = frame;
		_timer = 0f;
		ShowFrame();
	}

	public void PlayOnce()
	{
		_frame = 0;
		_timer = 0f;
		_playingOnce = true;
		_paused = false;
		ShowFrame();
	}

	void ShowFrame()
	{
		if (animationFrames == null || _frame < 0 || _frame >= animationFrames.Length)
		{
			return;
		}
		_renderer.sprite = animationFrames[_frame];
	}
}
