/*
 * Drives a login button that shows either a localized log-in prompt with the default avatar or,
 * once the Facebook session is active, the player's profile picture with the button disabled.
 * OnEnable and a per-frame polling coroutine keep the state field in step with FacebookManager.
 * OnDisable stops the polling and hides the onboarding popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class FacebookLoginButtonV2 : MonoBehaviour {
	int state = 0; //0 = default, 1 = login
	public Text text;
	public Image avatar;
	public Sprite DefaultSprite;
	public GameObject OnboardingPopup;
	public GameObject SmallButton;
	public GameObject BigButton;

	[DllImport("__Internal", EntryPoint="CanOpenFbURL")]
	public static extern bool CanOpenFbURL();
	/// <summary>
	/// Any open onboarding popup is closed first. A logged-in player is sent to the game's page:
	/// the app link when the Android Facebook app is installed, the web page otherwise. Anyone else
	/// starts a login, and polling runs until the result shows.
	/// </summary>
	public void OnClickLogin() {
		if(OnboardingPopup != null && OnboardingPopup.activeSelf) {
			OnboardingBlackLayer obl = FindObjectOfType<MenuHandler>().BlackLayer.GetComponent<OnboardingBlackLayer>();
			obl.ignorePhase = false;
			obl.gameObject.SetActive(false);
			OnboardingPopup.SetActive(false);
		}

		if(SingletonBase<FacebookManager>.Instance.isLoggedIn) {
			Debug.Log("Facebook selected");
			if (Utils.AndroidSpecific.IsAndroidPackageInstalled("com.facebook.katana")) {
				Application.OpenURL("fb://facewebmodal/f?href=https://www.facebook.com/ExampleGamePage/");
			}
			else {
				Application.OpenURL("https://www.facebook.com/page/000000000000000/");
			}

			return;
		}
		SingletonBase<FacebookManager>.Instance.Login();
		StartCoroutine(PollNameAndAvatar());
	}

	void OnEnable() {
		// Phase 2 always shows the popup. Otherwise a logged-out player sees it one time in ten,
		// since Random.Range with ints excludes the upper bound.
		if(SingletonBase<GameManager>.Instance.PlayerData.gamePhase == 2 && OnboardingPopup != null) {
			OnboardingPopup.SetActive(true);

		}
		else if(!SingletonBase<FacebookManager>.Instance.isLoggedIn && OnboardingPopup != null && Random.Range(0,10) == 0) {

				OnboardingPopup.SetActive(true);
				OnboardingPopup.transform.SetParent(transform);
				OnboardingPopup.transform.SetAsFirstSibling();
				OnboardingPopup.transform.localPosition = new Vector3(110,0,0);




		}

		if(SingletonBase<FacebookManager>.Instance.isLoggedIn && state == 0) {
			state = 1;

			SetCustomValues();
		}
		else if(!SingletonBase<FacebookManager>.Instance.isLoggedIn) {
			state = 0;
			SetDefaultValues();
		}
	}

	void OnDisable() {
		polling = false;
		if(OnboardingPopup != null) {
			OnboardingPopup.SetActive(false);
		}
	}

	bool polling = false;
	/// <summary>
	/// Checks once per frame. In state 0 it waits for both a login and a loaded ProfilePicture, and
	/// in state 1 it waits for a logout. It stops after one switch, or when OnDisable clears
	/// polling.
	/// </summary>
	IEnumerator PollNameAndAvatar() {
		polling = true;
		while(polling) {
			if(state == 0) {
				if(SingletonBase<FacebookManager>.Instance.isLoggedIn && SingletonBase<FacebookManager>.Instance.ProfilePicture != null) {
					SetCustomValues();

					state = 1;
					break;
				}
			}
			else if(state == 1) {
				if(!SingletonBase<FacebookManager>.Instance.isLoggedIn) {
					SetDefaultValues();
					state = 0;
					break;
				}
			}
			yield return null;
		}
	}


	void SetDefaultValues() {
		text.text = SingletonBase<LocalizationManager>.Instance.GetString("log_in");
		avatar.sprite = DefaultSprite;
		SmallButton.SetActive(false);
		BigButton.SetActive(true);
		gameObject.GetComponent<Button>().interactable = true;
	}

	void SetCustomValues() {
		SmallButton.SetActive(false);
		BigButton.SetActive(false);
		gameObject.GetComponent<Button>().interactable = false;
		avatar.sprite = SingletonBase<FacebookManager>.Instance.ProfilePicture;
	}
}
