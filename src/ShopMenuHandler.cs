/*
 * Switches a menu between a casino panel and a shop panel, and keeps the two toggle buttons in
 * step so that the button for the panel on screen is disabled. OnEnable picks the panel to open
 * from a GameManager flag and from whether the shop object was left active. A separate call strips
 * the menu down to the casino panel alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopMenuHandler : MonoBehaviour {

    public GameObject casino;
    public GameObject shop;

    public Button showShopButton;
    public Button showCasinoButton;
    public Text prizeMachineTitle;

    public Image moveBase;

    /// <summary>
    /// A pending prize request is consumed here. After ShowCasino the shop is inactive, so the
    /// check below falls through and ShowCasino runs a second time.
    /// </summary>
    void OnEnable() {
        if (GameManager.Instance.showPrizeInsteadOfShop) {
            ShowCasino();
            GameManager.Instance.showPrizeInsteadOfShop = false;
        }
        if (shop.activeInHierarchy) {
            ShowShop();
            return;
        }
        ShowCasino();
    }

    public void ShowCasino() {
        casino.SetActive(true);
        shop.SetActive(false);
        showShopButton.interactable = true;
        showCasinoButton.interactable = false;
        SetButtonsInteractable(casino.transform, true);
    }

    /// <summary>
    /// Walks the whole subtree depth first and sets every Button it finds, including one on t
    /// itself.
    /// </summary>
    private void SetButtonsInteractable(Transform t, bool interactable)
    {
        Button b = t.GetComponent<Button>();
        if (b != null)
            b.interactable = interactable;
        foreach (Transform c in t)
            SetButtonsInteractable(c, interactable);
    }

    public void ShowShop() {
        casino.SetActive(false);
        shop.SetActive(true);
        showShopButton.interactable = false;
        showCasinoButton.interactable = true;
    }

    public void HideShopAndShowJustPrizeMachine() {
        moveBase.color = new Color(1, 1, 1, 0);
        showCasinoButton.gameObject.SetActive(false);
        showShopButton.gameObject.SetActive(false);
        casino.SetActive(true);
        shop.SetActive(false);
        prizeMachineTitle.gameObject.SetActive(false);
    }

}
