/*
 * Reveals a gift: pressing the gift button swaps the popup's description for the reward image,
 * particles, extra text, first button and a localized title.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftPopup : MonoBehaviour
{
	private Popup _popup;
	public GameObject particles;
	public GameObject giftButton;

	private void Start()
	{
		_popup = GetComponent<Popup> ();
	}

	/// <summary>
	/// Relies on Start having cached the Popup component before the button can be pressed.
	/// </summary>
	public void GiftButtonSelected()
	{
		AudioManager.Instance.FXPlayOneShot ("win1");
		giftButton.SetActive (false);
		_popup.descriptionObj.SetActive (false);
		particles.SetActive (true);
		_popup.button1Obj.SetActive (true);
		_popup.imageObj.SetActive (true);
		_popup.extraText1.SetActive (true);
		_popup.titleObj.GetComponent<Text> ().text = LocalizationManager.Instance.GetString ("you_got");
	}
}
