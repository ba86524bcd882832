/*
 * Passes a button press up to the nearest IMenuScreen among its parents, either going back one
 * screen or moving forward to targetMenu.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {

	public bool isBackButton;
	public Utils.Menus targetMenu;
	private IMenuScreen parentScreen;

	/// <summary>
	/// The parent screen is looked up once here, so the button must already be under an IMenuScreen
	/// when Start runs.
	/// </summary>
	void Start(){
		parentScreen = GetComponentInParent<IMenuScreen>();
		if (parentScreen == null) {
			Debug.LogError ("IMenuScreen was not found. One of the MenuButton parents needs to have an IMenuScreen component");
		}
	}

	/// <summary>
	/// isBackButton wins: a back button ignores targetMenu.
	/// </summary>
	public void Transition(){
		if (isBackButton) {
			parentScreen.TransitionToPreviousScreen ();
		} else {
			parentScreen.TransitionToNextScreen (targetMenu);
		}
	}

}
