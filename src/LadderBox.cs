/*
 * Displays one ladder entry for the player, a rival or a friend, filling its portrait, stars and
 * title in Initialize according to BoxType. A friend entry can send a ticket through the social
 * manager and hides its button when the callback reports success. Lock moves the entry under the
 * transform passed to SetActualParent. The help popup, which ShowHelpPopUp may move elsewhere, is
 * destroyed when the entry is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LadderBox : MonoBehaviour
{
	public enum LadderBoxType
	{
		Self,
		RedRival,
		Friend
	}

	public Image Portrait;

	public Image Chest;

	public Image StarImage;

	public Text Stars;

	public Text Title;

	public LadderBoxType BoxType;

	public Image Defeated;

	public int StarAmount;

	public Button btn;

	public GameObject helpPopup;

	private Transform actualParent;

	private string friendId = string.Empty;

	public void SetActualParent(Transform par)
	{
		actualParent = par;
	}

	/// <summary>
	/// SetActualParent must be called first; the entry is placed at local (0, 60) under that
	/// parent.
	/// </summary>
	public void Lock()
	{
		base.transform.SetParent(actualParent);
		Vector3 localPosition = base.transform.localPosition;
		localPosition.x = 0f;
		localPosition.y = 60f;
		base.transform.localPosition = localPosition;
	}

	public void Initialize(int stars, int rank, int portraitId, string title, bool locked = true, int chestValue = 0, Sprite sprite = null, string friendId = "")
	{
		this.friendId = friendId;
		Stars.text = stars.ToString();
		if (Title != null)
		{
			Title.text = title;
		}
		StarAmount = stars;
		StarImage.sprite = SingletonBase<AssetManager>.Instance.GetSprite("rank_star_gold", false);
		switch (BoxType)
		{
		case LadderBoxType.Friend:
			if (sprite != null)
			{
				Portrait.sprite = sprite;
			}
			else
			{
				// The portrait path is built from the ID and a color suffix; portraitId 4 gives
				// "Character Portraits/character_portrait_4_blue". A passed sprite takes
				// precedence.
				Portrait.sprite = Resources.Load<Sprite>("Character Portraits/character_portrait_" + portraitId + "_blue");
			}
			if (helpPopup != null)
			{
				helpPopup.SetActive(false);
			}
			break;
		case LadderBoxType.Self:
			if (sprite != null)
			{
				Portrait.sprite = sprite;
			}
			break;
		case LadderBoxType.RedRival:
			// For rivals, title is used as a localization key, and Title must be set, unlike the
			// null-checked assignment above.
			Title.GetComponent<LocalizedLabel>().SetKey(title);
			Portrait.sprite = Resources.Load<Sprite>("Character Portraits/character_portrait_" + portraitId + "_red");
			// An unlocked rival is shown as defeated.
			if (!locked)
			{
				Defeated.gameObject.SetActive(true);
			}
			break;
		}
	}

	public void DestroyIf(LadderBoxType type)
	{
		if (BoxType == type)
		{
			Object.Destroy(base.gameObject);
		}
	}

	public void SendTicket()
	{
		SingletonBase<FacebookManager>.Instance.SendTicket(friendId, TicketCallback);
	}

	private void TicketCallback(bool result)
	{
		if (result)
		{
			btn.gameObject.SetActive(false);
		}
	}

	public void ShowHelpPopUp(Transform parent)
	{
		if (helpPopup != null)
		{
			helpPopup.SetActive(true);
			if (parent != null)
			{
				helpPopup.transform.SetParent(parent);
			}
		}
	}

	private void OnDisable()
	{
		if (helpPopup != null)
		{
			Object.Destroy(helpPopup);
		}
	}
}
