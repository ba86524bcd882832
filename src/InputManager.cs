/*
 * Turns the Escape key, which Unity reports for the Android back button, into a static KeyDown
 * event for any subscriber, with a switch that suppresses it.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class InputManager : SingletonBase<InputManager>
{
	private bool _androidBackButtonEnabled = true;

	public enum Keys
	{
		AndroidBackButton
	}

	public delegate void KeyDownEventHandler( Keys key);
	public static event KeyDownEventHandler KeyDown;
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!_androidBackButtonEnabled)
				return;
			OnKeyDown(Keys.AndroidBackButton);
		}
	}

	public void EnableAndroidBackButton(bool enabled)
	{
		_androidBackButtonEnabled = enabled;
	}

	private void OnKeyDown( Keys key )
	{
		if (KeyDown != null)
		{
			KeyDown(key);
		}
	}
}
