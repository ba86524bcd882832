/*
 * Drives the pair of coin purchase buttons and their attention cues, the glow and the exclamation
 * bubble. Start hides the cues once the player has seen the starter pack promo guide item.
 * SetButtonEnabled swaps the sprite on both buttons and toggles whether they can be clicked.
 * OnClickIap opens the IAP shop through the parent MenuHandler and clears the cues.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinCounter : MonoBehaviour
{

    public Sprite disabledCoinButton;
    public Sprite enabledCoinButton;

    public GameObject Button;
    public GameObject Button2;

    public GameObject glow;
    public GameObject exclamationMarkBubble;

    private void Start()
    {
        if (SingletonBase<GameManager>.Instance.PlayerData.seenGuideItems.Contains("starter_pack_promo"))
        {
            glow.SetActive(false);
            exclamationMarkBubble.SetActive(false);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnClickIap()
    {
        // If no ancestor has a MenuHandler, the click does nothing, and the cues stay as they are.
        MenuHandler menuHandler = GetComponentInParent<MenuHandler>();
        if (menuHandler != null)
        {
            // if not already in iap shop, go there
            if (menuHandler.GetCurrentMenu() != menuHandler.GetMenu(Utils.Menus.IAPShop))
            {
                // The sound and the transition play only when coming from another menu, but the
                // cues below are cleared in both cases.
                SingletonBase<AudioManager>.Instance.FXPlayOneShot("menu_shop_button");
                menuHandler.TransitionToNextScreen(Utils.Menus.IAPShop);
            }

            glow.SetActive(false);
            exclamationMarkBubble.SetActive(false);
        }
    }

    public void SetButtonEnabled(bool enabled)
    {
        if (enabled)
        {
            Button.GetComponent<Image>().sprite = enabledCoinButton;
            Button2.GetComponent<Image>().sprite = enabledCoinButton;
            glow.SetActive(true);
            exclamationMarkBubble.SetActive(true);
        }
        else
        {
            Button.GetComponent<Image>().sprite = disabledCoinButton;
            Button2.GetComponent<Image>().sprite = disabledCoinButton;
            glow.SetActive(false);
            exclamationMarkBubble.SetActive(false);
        }

        // The clickable Button is expected on the first child of each object, while the swapped
        // Image sits on the object itself.
        Button.transform.GetChild(0).GetComponent<Button>().interactable = enabled;
        Button2.transform.GetChild(0).GetComponent<Button>().interactable = enabled;
    }
}
