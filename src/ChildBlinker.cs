/*
 * Shows the child Images one at a time in a loop. Every blinkTime seconds the next image becomes
 * current and fades in over fadeTime while the previous one fades out, and only those two stay
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChildBlinker : MonoBehaviour
{

	public float blinkTime = 0.1f;
	public float fadeTime = 0.02f;

	protected Image[] _images;
	private int _currentIndex = 0;
	private int _previousIndex;
	private float _currentOpacity;
	private float _previousOpacity;
	private float _timer;

	// Use this for initialization
	void Start()
	{
		_images = GetComponentsInChildren<Image>();

        if (_images == null)
            return;
		
		foreach (Image im in _images)
			im.enabled = false;

		// _timer starts at zero, so the first Update switches at once; disabling the last image at
		// that point is harmless.
		_previousIndex = _images.Length - 1;
		_images[_currentIndex].enabled = true;

	}

	// Update is called once per frame
	void Update()
	{
		
		_timer -= Time.deltaTime;

		//THIS CODE IS CALLED ONLY WHEN THE TIME OUT OF THE BLINK
		if (_timer <= 0) {
			_timer += blinkTime;

			_images[_previousIndex].enabled = false;

			_previousIndex = _currentIndex;

			_currentIndex++;
			if (_currentIndex >= _images.Length) {
				_currentIndex = 0;
			}

			//Changes the current visible image

			Image currentImage = _images[_currentIndex];

			currentImage.enabled = true;

			currentImage.color = new Color(currentImage.color.r, currentImage.color.g, currentImage.color.b, 0.0f);
		}

		// Example with the defaults: 0.01 s after a switch, _timer is 0.09, so opacity is (0.1 -
		// 0.09) / 0.02 = 0.5; it reaches 1 after 0.02 s.
		float currentOpac =  Mathf.Clamp((blinkTime - _timer) / fadeTime, 0.0f, 1.0f);

		Image current = _images[_currentIndex];
		current.color = new Color(current.color.r, current.color.g, current.color.b, currentOpac);

		Image previous = _images[_previousIndex];
		previous.color = new Color(previous.color.r, previous.color.g, previous.color.b, 1f-currentOpac);


		}

}
