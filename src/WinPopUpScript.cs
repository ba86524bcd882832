/*
 * Controls a win popup's animator and buttons. While the popup is enabled, the menu's casino
 * buttons are not interactable. Disabling it restores them, enables the side bar buttons and turns
 * btn off. Every frame the animator speed follows speedUp: 4 when it is set and 1 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinPopUpScript : MonoBehaviour {

    public Button btn, disableWhileActive;
    public bool speedUp = false;
    public CasinoMenu menu;
    public bool isCarOrLevel = false;

    public FlashWhite WhiteFlashScript;

    public GameObject uiParticleEffect;

    public void Update()
    {
        if (speedUp)
        {
            GetComponent<Animator>().speed = 4;
        }
        else
        {
            GetComponent<Animator>().speed = 1;
        }
    }

    public void EnableButton()
    {
        btn.enabled = true;
    }

    public void DisableButton()
    {
        btn.enabled = false;
    }

    public void OnDisable()
    {
        menu.SetCasinoButtonsInteractable(true);
        menu.EnableSideBarButtons();
        btn.enabled = false;
    }

    public void OnEnable()
    {
        menu.SetCasinoButtonsInteractable(false);
    }

    public void SpeedUp(bool speedUp)
    {
        this.speedUp = speedUp;
    }

    /// <summary>
    /// Only a car or level win flashes white and shows the particle effect; any other win hides the
    /// effect.
    /// </summary>
    public void FlashWhiteRedirect()
    {
        if (isCarOrLevel)
        {
            WhiteFlashScript.Flash();
            uiParticleEffect.SetActive(true);
        }else
        {
            uiParticleEffect.SetActive(false);
        }
    }
}
