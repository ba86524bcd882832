/*
 * Connects the special offer popup's watch-ad and close buttons to the matching GameUI handlers
 * and hides the popup after either one. Hiding runs a coroutine that waits half a second before
 * deactivating the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


public class DroneSpecialOffer : MonoBehaviour
{
    public Button WatchAd;
    public Button Close;

    public void Start()
    {
        GameUI gameUI = FindObjectOfType<GameUI>();
        WatchAd.onClick.AddListener(gameUI.OnClickSpecialOffer);
        WatchAd.GetComponent<Button>().onClick.AddListener(Hide);

        Close.onClick.AddListener(gameUI.OnClickSpecialOfferClose);
        Close.onClick.AddListener(Hide);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        StartCoroutine(DelayDisable());
    }

    private IEnumerator DelayDisable()
    {
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }
}
