/*
 * Builds a horizontally laid-out in-app shop each time the object is enabled, and tears it down
 * when it is disabled. OnEnable picks at most one time-limited pack offer from saved player
 * progress. It then adds the rewarded-ad, like, ticket and coin entries through MakeButton, which
 * clones a prefab, fills its labels and sprites, and wires its button to OnButtonClick with a
 * fixed ID. OnButtonClick throttles clicks and maps each ID to a store purchase or to the ad and
 * like handlers. Update shows the description of whichever entry is near world x 0, and removes a
 * pack entry once its purchase is recorded.
 */
using Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class IAPShopMenu : MonoBehaviour
{
	[DllImport("__Internal")]
	public static extern bool CanOpenFbURL();

	public RectTransform scrollViewContent;

	public GameObject IapButtonPrefab;

	public GameObject IapButtonKingPrefab;

	public GameObject FacebookButton;

	public GameObject TicketButton;

	public GameObject GoldenHelmetButton;

	public GameObject StarterPackButton;

	public GameObject BasketballPackButton;

	public RectTransform contentRect;

	public Text descriptionText;

	private float _lastButtonClickTime;

	/// <summary>
	/// Minimum gap in seconds between accepted clicks in OnButtonClick; a click 1 second or less
	/// after the last accepted one is dropped.
	/// </summary>
	private float _buttonCooldown = 1f;

	private GameObject _fbButton;

	private Button adButton;

	/// <summary>
	/// Widths added to or taken from contentRect when an optional entry is shown or removed:
	/// normalItemWidth for the like entry, starterPackWidth for any of the three pack entries.
	/// </summary>
	private float normalItemWidth = 109f;

	private float starterPackWidth = 226f;

	/// <summary>
	/// Holds whichever pack entry OnEnable created, starter or basketball, so Update can hide it
	/// after purchase.
	/// </summary>
	private GameObject _starterPackButton;

	/// <summary>
	/// Set at the end of the first OnEnable; widths are added only before it is set, so reopening
	/// the menu does not widen contentRect again.
	/// </summary>
	private bool menuEntered;

	/// <summary>
	/// These flags tell Update which kind of pack entry is on screen, so it hides the entry and
	/// shrinks the content only once, on the frame the matching purchase flag turns true.
	/// </summary>
	private bool starterPackAddedToList;

	private bool basketballPackAddedToList;

	protected void Awake()
	{
	}

	protected void OnEnable()
	{
		GameManager instance = SingletonBase<GameManager>.Instance;
		descriptionText.text = string.Empty;
		AnalyticsController.Event("Enter IAP Shop", new string[] { "Menu" });
		// Coin amount shown on the rewarded-ad entry; WatchAddClicked passes the same 40 to the ad
		// call.
		int num = 40;
		SingletonBase<GameManager>.Instance.PlayerData.useSmallStarterPack = 0;
		SingletonBase<GameManager>.Instance.SaveGame();
		// The full starter pack is offered only if it is not bought, at least one car and at least
		// three levels are still locked, and fewer than 48 hours have passed since the stored
		// start date; for example, 10 levels with 8 open leaves 2 locked, so this branch is
		// skipped.
		if (SingletonBase<GameManager>.Instance.PlayerData.useSmallStarterPack == 0 && !SingletonBase<GameManager>.Instance.PlayerData.starterPackBought && global::StaticDataObjects.Cars.Length - SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Count >= 1 && global::StaticDataObjects.Levels.Length - SingletonBase<GameManager>.Instance.PlayerData.openLevelIds.Count >= 3 && (DateTime.Now.Subtract(SingletonBase<GameManager>.Instance.PlayerData.starterPackStartDate).TotalHours < 48.0))
		{
			_starterPackButton = MakeButton(11, string.Empty, DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_starter_pack"), StarterPackButton, string.Empty, string.Empty, SingletonBase<LocalizationManager>.Instance.GetFormattedString("get_x_new_arenas_a_new_car", new string[]
			{
				3.ToString(),
				30.ToString(),
				10000.ToString()
			}));
			starterPackAddedToList = true;
			if (!menuEntered)
			{
				contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x + starterPackWidth, contentRect.sizeDelta.y);
			}
		}
		else if (SingletonBase<GameManager>.Instance.PlayerData.useSmallStarterPack == 1 && !SingletonBase<GameManager>.Instance.PlayerData.starterPackBought && global::StaticDataObjects.Cars.Length - SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Count >= 1 && global::StaticDataObjects.Levels.Length - SingletonBase<GameManager>.Instance.PlayerData.openLevelIds.Count >= 1 && (DateTime.Now.Subtract(SingletonBase<GameManager>.Instance.PlayerData.starterPackStartDate).TotalHours < 48.0))
		{
			// The small variant needs only one locked level instead of three; the ownership, car
			// and 48-hour conditions are the same.
			_starterPackButton = MakeButton(12, string.Empty, DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_starter_pack_small"), StarterPackButton, string.Empty, string.Empty, SingletonBase<LocalizationManager>.Instance.GetFormattedString("get_a_new_arena_a_new_car", new string[]
			{
				15.ToString(),
				5000.ToString()
			}));
			starterPackAddedToList = true;
			if (!menuEntered)
			{
				contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x + starterPackWidth, contentRect.sizeDelta.y);
			}
		}
		else if (!SingletonBase<GameManager>.Instance.PlayerData.basketballPackBought && !SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Contains(12) && !SingletonBase<GameManager>.Instance.PlayerData.openLevelIds.Contains(126) && !SingletonBase<GameManager>.Instance.PlayerData.openLevelIds.Contains(127) && !SingletonBase<GameManager>.Instance.PlayerData.openLevelIds.Contains(131) && (DateTime.Now.Subtract(SingletonBase<GameManager>.Instance.PlayerData.basketballPackStartDate).TotalHours < 96.0))
		{
			// The basketball pack is offered only if it is not bought, car 12 and levels 126, 127
			// and 131 are all still locked, and fewer than 96 hours have passed since its own
			// start date.
			_starterPackButton = MakeButton(13, string.Empty, DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_basketball_pack"), BasketballPackButton, string.Empty, string.Empty, SingletonBase<LocalizationManager>.Instance.GetFormattedString("basketball_pack_desc", new string[]
			{
				3.ToString(),
				10.ToString()
			}));
			// The basketball entry reuses _starterPackButton, so the flags, not the field, record
			// which purchase should remove it.
			starterPackAddedToList = false;
			basketballPackAddedToList = true;
			if (!menuEntered)
			{
				contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x + starterPackWidth, contentRect.sizeDelta.y);
			}
		}
		else
		{
			// With no pack entry, a left padding of 175 and 30 extra width take the pack's place
			// in the layout.
			contentRect.GetComponent<HorizontalLayoutGroup>().padding.left = 175;
			if (!menuEntered)
			{
				contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x + 30f, contentRect.sizeDelta.y);
			}
		}
		// The ad entry is enabled only if an ad is already loaded when the menu opens;
		// WatchAddClicked checks again after each show.
		GameObject go = MakeButton(8, num.ToString(), SingletonBase<LocalizationManager>.Instance.GetString("watch_ad"), IapButtonPrefab, "video_coins", "video_coins_text", SingletonBase<LocalizationManager>.Instance.GetString("watch_video_to_get"));
		adButton = go.GetComponentInChildren<Button>();
		adButton.interactable = SingletonBase<AdsHelper>.Instance.IsAdReady();
		// The like entry appears only until the one-time reward is claimed; LikeOnFBClicked sets
		// the flag that leaves it out on later opens.
		if (!instance.PlayerData.fbLikeRewardReclaimed)
		{
			_fbButton = MakeButton(7, GlobalConstants.FBLikeRewardAmount.ToString(), string.Empty, FacebookButton, "facebook_coins", "facebook_coins_text", SingletonBase<LocalizationManager>.Instance.GetString("like_us_on_facebook_to_get"));
			if (!menuEntered)
			{
				contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x + normalItemWidth, contentRect.sizeDelta.y);
			}
		}
		// Ticket and coin entries are added on every open, in this order, after the optional ones;
		// the IDs passed here are the ones OnButtonClick switches on.
		MakeButton(9, DriveAheadStoreAssets.IAP_10_TICKET_BUNDLE.CurrencyAmount.ToString(), DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_10_ticket_bundle"), TicketButton, "10_ticket", "10_ticket_text", SingletonBase<LocalizationManager>.Instance.GetString("skip_missions_or_mission_waiting_times"));
		MakeButton(10, DriveAheadStoreAssets.IAP_50_TICKET_BUNDLE.CurrencyAmount.ToString(), DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_50_ticket_bundle"), TicketButton, "50_ticket", "50_ticket_text", SingletonBase<LocalizationManager>.Instance.GetString("skip_missions_or_mission_waiting_times"));
		MakeButton(1, DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.CurrencyAmount.ToString(), DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_850_coin_bundle"), IapButtonPrefab, "850_coins", "850_coins_text", SingletonBase<LocalizationManager>.Instance.GetString("buy_some_coins_to_speed"));
		MakeButton(2, DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.CurrencyAmount.ToString(), DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_2800_coin_bundle"), IapButtonPrefab, "2800_coins", "2800_coins_text", SingletonBase<LocalizationManager>.Instance.GetString("buy_some_coins_to_speed"));
		MakeButton(3, DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.CurrencyAmount.ToString(), DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_7500_coin_bundle"), IapButtonPrefab, "7500_coins", "7500_coins_text", SingletonBase<LocalizationManager>.Instance.GetString("buy_some_coins_to_speed"));
		MakeButton(4, DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.CurrencyAmount.ToString(), DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_17000_coin_bundle"), IapButtonPrefab, "17000_coins", "17000_coins_text", SingletonBase<LocalizationManager>.Instance.GetString("buy_some_coins_to_speed"));
		MakeButton(5, DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.CurrencyAmount.ToString(), DriveAheadStoreAssets.GetMarketPriceAndCurrencyForItem("sku_30000_coin_bundle"), IapButtonPrefab, "30000_coins", "30000_coins_text", SingletonBase<LocalizationManager>.Instance.GetString("buy_some_coins_to_speed"));
		// Places the scroll content at a fixed x of 1500 each time the menu opens.
		contentRect.position = new Vector3(1500f, contentRect.position.y, 0f);
		menuEntered = true;
	}

	protected void OnDisable()
	{
		// Children are copied into an array first so the destroy loop works from a fixed list;
		// every entry made by MakeButton is removed, and the next OnEnable rebuilds them.
		Transform[] array = new Transform[scrollViewContent.childCount];
		for (int i = 0; i < scrollViewContent.childCount; i++)
		{
			array[i] = scrollViewContent.GetChild(i);
		}
		for (int j = 0; j < array.Length; j++)
		{
			UnityEngine.Object.Destroy(array[j].gameObject);
		}
	}

	private void Update()
	{
		// An entry whose world x lies strictly between -50 and 50 counts as centered, and its
		// flavor text goes into descriptionText; other entries get their image reset to white. If
		// no entry is centered, the last text stays.
		for (int i = 0; i < contentRect.childCount; i++)
		{
			if (contentRect.GetChild(i).position.x < 50f && contentRect.GetChild(i).position.x > -50f)
			{
				descriptionText.text = contentRect.GetChild(i).gameObject.GetComponent<IAPButtonHandler>().flavorText;
			}
			else
			{
				contentRect.GetChild(i).gameObject.GetComponent<Image>().color = Color.white;
			}
		}
		// Purchases are detected by polling saved flags each frame; the entry is hidden rather
		// than destroyed, and the content shrinks by the 226 added in OnEnable.
		if (SingletonBase<GameManager>.Instance.PlayerData.starterPackBought && starterPackAddedToList)
		{
			starterPackAddedToList = false;
			_starterPackButton.SetActive(false);
			contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x - starterPackWidth, contentRect.sizeDelta.y);
		}
		if (SingletonBase<GameManager>.Instance.PlayerData.basketballPackBought && basketballPackAddedToList)
		{
			basketballPackAddedToList = false;
			_starterPackButton.SetActive(false);
			contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x - starterPackWidth, contentRect.sizeDelta.y);
		}
	}

	public void WatchAddClicked()
	{
		// Requests a coin reward of 40 through the ad helper, then refreshes the button from
		// whether another ad is ready.
		SingletonBase<AdsHelper>.Instance.ShowRewardedAd(AdRewardType.Coins, "IAP Menu", 40, null);
		adButton.interactable = SingletonBase<AdsHelper>.Instance.IsAdReady();
	}

	public void LikeOnFBClicked()
	{
		// Opens the page through the app's deep link when that Android package is installed,
		// otherwise in the browser.
		if (AndroidSpecific.IsAndroidPackageInstalled("com.facebook.katana"))
		{
			Application.OpenURL("fb://facewebmodal/f?href=https://www.facebook.com/ExampleGamePage/");
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
		}
		GameManager instance = SingletonBase<GameManager>.Instance;
		// The reward runs once per saved profile: the flag is set and saved along with the coins,
		// and the entry is hidden and its width removed from the content.
		if (!instance.PlayerData.fbLikeRewardReclaimed)
		{
			instance.PlayerData.fbLikeRewardReclaimed = true;
			instance.PlayerData.coins += GlobalConstants.FBLikeRewardAmount;
			SingletonBase<GameManager>.Instance.GotIncomeFromSource(GlobalConstants.FBLikeRewardAmount, "FB like reward");
			instance.SaveGame();
			SingletonBase<GameManager>.Instance.AddCoins(GlobalConstants.FBLikeRewardAmount);
			AnalyticsController.Event("Like On Facebook Clicked", new string[] { "Social" });
			_fbButton.SetActive(false);
			contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x - normalItemWidth, contentRect.sizeDelta.y);
			Debug.Log("Facebook like complete.");
		}
	}

	public void OnButtonClick(int buttonID)
	{
		// With the 1-second cooldown, an accepted click at 10.0 blocks clicks up to 11.0; a click
		// at 11.2 is accepted and becomes the new reference.
		float time = Time.time;
		if (time - _lastButtonClickTime <= _buttonCooldown)
		{
			return;
		}
		Debug.Log("Clicked " + buttonID);
		_lastButtonClickTime = time;
		// IDs 1 to 5 buy coin bundles, 9 and 10 ticket bundles, and 11 to 13 the packs; 7 and 8
		// log an analytics event and go to the like and ad handlers. Any other ID does nothing
		// beyond the log line.
		switch (buttonID)
		{
		case 1:
			SingletonBase<GameManager>.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.ItemId);
			break;
		case 2:
			SingletonBase<GameManager>.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.ItemId);
			break;
		case 3:
			SingletonBase<GameManager>.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.ItemId);
			break;
		case 4:
			SingletonBase<GameManager>.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.ItemId);
			break;
		case 5:
			SingletonBase<GameManager>.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.ItemId);
			break;
		case 11:
			SingletonBase<GameManager>.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_STARTER_PACK.ItemId);
			break;
		case 12:
			SingletonBase<GameManager>.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_STARTER_PACK_SMALL.ItemId);
			break;
		case 13:
			SingletonBase<GameManager>.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_BASKETBALL_PACK.ItemId);
			break;
		case 7:
			SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.IAPClicked, new Dictionary<string, string> { { "SKU", "Facebook" } });
			LikeOnFBClicked();
			break;
		case 8:
			SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.IAPClicked, new Dictionary<string, string> { { "SKU", "Ad" } });
			WatchAddClicked();
			break;
		case 9:
			SingletonBase<GameManager>.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_10_TICKET_BUNDLE.ItemId);
			break;
		case 10:
			SingletonBase<GameManager>.Instance.IAPManager.BuyItem(DriveAheadStoreAssets.IAP_50_TICKET_BUNDLE.ItemId);
			break;
		}
	}

	private GameObject MakeButton(int buttonID, string description, string btnText, GameObject buttonPrefab, string coinPileImageName, string coinTextImageName, string flavorText)
	{
		// The prefab itself is activated so the clone starts active; the clone is then activated
		// as well.
		buttonPrefab.SetActive(true);
		GameObject gameObject = UnityEngine.Object.Instantiate(buttonPrefab);
		gameObject.SetActive(true);
		// Each label and image is filled only if its child exists, but a child named Button
		// holding a Button component is required, since it is looked up without a null check.
		if (gameObject.transform.Find("Text") != null)
		{
			Transform obj = gameObject.transform.Find("Text");
			Text component = obj.GetComponent<Text>();
			component.text = description;
			component.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();
		}
		if (gameObject.transform.Find("Button").Find("Text") != null)
		{
			Transform obj2 = gameObject.transform.Find("Button").Find("Text");
			Text component2 = obj2.GetComponent<Text>();
			component2.text = btnText;
			component2.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();
		}
		if (gameObject.transform.Find("CoinPile") != null)
		{
			Image component3 = gameObject.transform.Find("CoinPile").GetComponent<Image>();
			component3.sprite = SingletonBase<AssetManager>.Instance.GetSprite(coinPileImageName, false);
			// The sprite is swapped now, but the native size is applied one frame later by
			// SetNativeSize.
			StartCoroutine(SetNativeSize(component3));
		}
		if (gameObject.transform.Find("CoinAmount") != null)
		{
			Image component4 = gameObject.transform.Find("CoinAmount").GetComponent<Image>();
			component4.sprite = SingletonBase<AssetManager>.Instance.GetSprite(coinTextImageName, false);
			StartCoroutine(SetNativeSize(component4));
		}
		// The lambda captures buttonID, so each clone reports its own ID to OnButtonClick.
		gameObject.transform.Find("Button").GetComponent<Button>().onClick.AddListener(delegate
		{
			OnButtonClick(buttonID);
		});
		// The entry is parented without keeping its world position, so the layout group places it;
		// flavorText is what Update shows when this entry is centered.
		gameObject.GetComponent<RectTransform>().SetParent(scrollViewContent, false);
		gameObject.GetComponent<IAPButtonHandler>().flavorText = flavorText;
		return gameObject;
	}

	/// <summary>
	/// Yields one frame before resizing the image to its sprite's native size.
	/// </summary>
	private IEnumerator SetNativeSize(Image img)
	{
		yield return null;
		img.SetNativeSize();
	}

	/// <summary>
	/// Sets every active Button under this object, shop entries included, to the given interactable
	/// state.
	/// </summary>
	public void MakeButtonsInteractable(bool isInteractable)
	{
		Button[] componentsInChildren = base.gameObject.GetComponentsInChildren<Button>();
		foreach (Button button in componentsInChildren)
		{
			button.interactable = isInteractable;
		}
	}
}
