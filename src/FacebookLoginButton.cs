/*
 * Switches a button between log in and log out. A click starts the Facebook login or logout plus a
 * polling coroutine, which checks each frame until the login state changes and then updates the
 * label. OnEnable syncs the label with the current login state, and OnDisable stops polling.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FacebookLoginButton : MonoBehaviour
{
    //State can either be logged out (0) or logged in (1)
    int state;
    public Text text;
    public Image avatar;
    public Sprite DefaultSprite;

    public GameObject OnboardingPopup;

    bool polling;

    public void OnClickLogin()
    {
        if (SingletonBase<FacebookManager>.Instance.isLoggedIn)
        {
            SingletonBase<FacebookManager>.Instance.LogoutQuery();
            StartCoroutine(PollNameAndAvatar());
        }
        else
        {
            // Analytics is logged only on the login path.
            SingletonBase<AnalyticsManager>.Instance.LogEventFacebook(AnalyticsManager.SportsFacebookEvents.Login, new System.Collections.Generic.Dictionary<string, string>() { { "Popup", "None" } }, float.NaN);
            SingletonBase<FacebookManager>.Instance.Login();
            StartCoroutine(PollNameAndAvatar());
        }
    }

    void OnEnable()
    {
        // Logged in with state already 1 needs no change, so that case falls through.
        if (SingletonBase<FacebookManager>.Instance.isLoggedIn && state == 0)
        {
            state = 1;
            SetCustomValues();
        }
        else if (!SingletonBase<FacebookManager>.Instance.isLoggedIn)
        {
            state = 0;
            SetDefaultValues();
        }
    }

    void OnDisable()
    {
        // Deactivating the GameObject already stops coroutines; clearing the flag also ends the
        // loop when only this component is disabled.
        polling = false;
    }

    IEnumerator PollNameAndAvatar()
    {
        polling = true;
        while (polling)
        {
            if (state == 0)
            {
                // A login counts only once the profile picture is also loaded; until then polling
                // goes on.
                if (SingletonBase<FacebookManager>.Instance.isLoggedIn && SingletonBase<FacebookManager>.Instance.ProfilePicture != null)
                {
                    SetCustomValues();
                    state = 1;
                    break;
                }
            }
            else if (state == 1)
            {
                if (!SingletonBase<FacebookManager>.Instance.isLoggedIn)
                {
                    SetDefaultValues();
                    state = 0;
                    break;
                }
            }
            yield return null;
        }
    }

    void SetDefaultValues()
    {
        text.text = SingletonBase<LocalizationManager>.Instance.GetString("log_in");
    }

    void SetCustomValues()
    {
        text.text = SingletonBase<LocalizationManager>.Instance.GetString("log_out");
    }
}
