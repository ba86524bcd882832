/*
 * Sells in-game currency and packs through Unity IAP, and credits them only after PlayFab
 * validates the Google Play receipt and signature. Initialize registers the catalog and subscribes
 * CheckReceipts to PlayFab start-up. OnInitialized caches the store controller, fills the price
 * table, and replays receipts the store still holds, queueing them in _ownedReceipts if PlayFab is
 * not ready. Every purchase goes through ProcessPurchase, which extracts the receipt, answers
 * Pending and leaves the outcome to the PlayFab callbacks. Those callbacks clear
 * _processingPayment and, on success, call ProvideContent to grant the goods and save.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using SimpleJSON;

/// <summary>
/// Unity IAP calls OnInitialized, OnInitializeFailed, ProcessPurchase and OnPurchaseFailed on this
/// instance, so those signatures must match the listener interface.
/// </summary>
public class IAPManager : IStoreListener
{
	/// <summary>
	/// Null until OnInitialized runs. GetProductName, GetMarketItemInfo and ProcessPurchase read it
	/// without checking, so they need a successfully initialized store.
	/// </summary>
	private IStoreController _StoreController;
	private IExtensionProvider _StoreExtensionProvider;
	
	/// <summary>
	/// Internal product IDs known to Unity IAP. ProvideContent matches incoming IDs against the
	/// store-asset ItemIds rather than these constants.
	/// </summary>
	public const string SKU_10_TICKET_BUNDLE = "sku_10_ticket_bundle";
	public const string SKU_50_TICKET_BUNDLE = "sku_50_ticket_bundle";
	public const string SKU_850_COIN_BUNDLE = "sku_850_coin_bundle";
	public const string SKU_2800_COIN_BUNDLE = "sku_2800_coin_bundle";
	public const string SKU_7500_COIN_BUNDLE = "sku_7500_coin_bundle";
	public const string SKU_17000_COIN_BUNDLE = "sku_17000_coin_bundle";
	public const string SKU_30000_COIN_BUNDLE = "sku_30000_coin_bundle";
	public const string SKU_STARTER_PACK = "sku_starter_pack";
	public const string SKU_STARTER_PACK_SMALL = "sku_starter_pack_small";
	public const string SKU_BASKETBALL_PACK = "sku_basketball_pack";

	/// <summary>
	/// Localized price strings keyed by product ID, filled in OnInitialized. It stays empty if
	/// initialization fails, so every lookup then falls back to priceError.
	/// </summary>
	private Dictionary<string, string> _priceDictionary = new Dictionary<string, string>();

	/// <summary>
	/// Placeholder returned by GetPriceAndCurrency for unknown IDs. It is public and static, so any
	/// code can change it for all callers.
	/// </summary>
	public static string priceError = "-";

	/// <summary>
	/// Products that already held a receipt at store start-up while PlayFab was not ready. Entries
	/// are not removed here, so each CheckReceipts call resubmits all of them.
	/// </summary>
	private List<Product> _ownedReceipts = new List<Product>();
	
	private bool _delegatesActive = false;
	/// <summary>
	/// Allows one purchase at a time. BuyItem sets it after InitiatePurchase; ValidationFailed,
	/// ReceiptValidated and OnPurchaseFailed clear it. The early Pending returns in ProcessPurchase
	/// do not clear it.
	/// </summary>
	private bool _processingPayment = false;

	/// <summary>
	/// Replays the queued receipts on demand, for when the PlayFab start-up event has already
	/// fired.
	/// </summary>
	public void ManualCheck()
	{
		CheckReceipts();
	}
	
	/// <summary>
	/// The PlayFab subscription is added before the store starts, so receipts queued in
	/// OnInitialized are replayed once PlayFab reports readiness. Calling Initialize again adds a
	/// second subscription.
	/// </summary>
	public void Initialize()
    {
		PlayfabManager.PlayfabInitialized += CheckReceipts;
		
        // Each AddProduct maps an internal ID to the same store ID on Apple and Google, except the
        // basketball pack, whose Apple ID differs. All products are consumables except the
        // basketball pack, which is non-consumable, so its receipt stays with the store and can be
        // restored.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Coin Packs
		builder.AddProduct(SKU_850_COIN_BUNDLE, ProductType.Consumable, new IDs
		                   {
							{ "com.pribevik.driveaheadsports.850coinbundle", "AppleAppStore" },
							{ "com.pribevik.driveaheadsports.850coinbundle", GooglePlay.Name }
							});
		builder.AddProduct(SKU_2800_COIN_BUNDLE, ProductType.Consumable, new IDs
		                   {
							{ "com.pribevik.driveaheadsports.2800coinbundle", "AppleAppStore" },
							{ "com.pribevik.driveaheadsports.2800coinbundle", GooglePlay.Name }
							});
		builder.AddProduct(SKU_7500_COIN_BUNDLE, ProductType.Consumable, new IDs
		                   {
							{ "com.pribevik.driveaheadsports.7500coinbundle", "AppleAppStore" },
							{ "com.pribevik.driveaheadsports.7500coinbundle", GooglePlay.Name }
							});
		builder.AddProduct(SKU_17000_COIN_BUNDLE, ProductType.Consumable, new IDs
		                   {
							{ "com.pribevik.driveaheadsports.17000coinbundle", "AppleAppStore" },
							{ "com.pribevik.driveaheadsports.17000coinbundle", GooglePlay.Name }
							});
		builder.AddProduct(SKU_30000_COIN_BUNDLE, ProductType.Consumable, new IDs
		                   {
							{ "com.pribevik.driveaheadsports.30000coinbundle", "AppleAppStore" },
							{ "com.pribevik.driveaheadsports.30000coinbundle", GooglePlay.Name }
							});
		// Ticket Packs							
		builder.AddProduct(SKU_10_TICKET_BUNDLE, ProductType.Consumable, new IDs
		                   {
							{ "com.pribevik.driveaheadsports.10ticketbundle", "AppleAppStore" },
							{ "com.pribevik.driveaheadsports.10ticketbundle", GooglePlay.Name }
							});
		builder.AddProduct(SKU_50_TICKET_BUNDLE, ProductType.Consumable, new IDs
		                   {
							{ "com.pribevik.driveaheadsports.50ticketbundle", "AppleAppStore" },
							{ "com.pribevik.driveaheadsports.50ticketbundle", GooglePlay.Name }
							});
		// Starter Packs
		builder.AddProduct(SKU_STARTER_PACK, ProductType.Consumable, new IDs
		{
							{ "com.pribevik.driveaheadsports.starterpack", "AppleAppStore" },
							{ "com.pribevik.driveaheadsports.starterpack", GooglePlay.Name }
							});
		builder.AddProduct(SKU_STARTER_PACK_SMALL, ProductType.Consumable, new IDs
		                   {
							{ "com.pribevik.driveaheadsports.starterpacksmall", "AppleAppStore" },
							{ "com.pribevik.driveaheadsports.starterpacksmall", GooglePlay.Name }
							});
		// Basketball Pack
		builder.AddProduct(SKU_BASKETBALL_PACK, ProductType.NonConsumable, new IDs
		                   {
							{ "com.pribevik.driveaheadsports.basketballpack2", "AppleAppStore" },
							{ "com.pribevik.driveaheadsports.basketballpack", GooglePlay.Name }
							});
        // Initialization is asynchronous; the result arrives later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
	}
	
	private void SetupDelegates(bool activate)
	{
		if (activate != _delegatesActive)
		{
			_delegatesActive = activate;
		}
	}
	
	/// <summary>
	/// Falls back to the sku itself when the product is unknown or its localized title is empty, so
	/// the caller still gets a label to show.
	/// </summary>
	public string GetProductName(string sku)
	{
		Product product = _StoreController.products.WithID(sku);
		if (product == null || product.metadata.localizedTitle.Equals(string.Empty))
			return sku;
		
		return product.metadata.localizedTitle;
	}

	/// <summary>
	/// When the product is not found, every field keeps its default value: a null itemID, 0 for the
	/// price and a null currency code.
	/// </summary>
	public struct MarketItemInfo
	{
		public string itemID;
		public double localizedPrice;
		public string currencyCode;
	}

	/// <summary>
	/// A miss returns a default struct with a null itemID, which lets callers tell a missing
	/// product from a real price. The store's decimal price is converted to double for callers.
	/// </summary>
	public MarketItemInfo GetMarketItemInfo(string sku)
	{
		
		Debug.Log("GetMarketItemInfo with sku " + sku);
		Product product = _StoreController.products.WithID(sku);
		Debug.Log("Found product " + sku + " from _StoreController.products: " + !(product == null));
		MarketItemInfo info = new MarketItemInfo();
		if (product != null)
		{
			info.itemID = sku;
			info.localizedPrice = (double)product.metadata.localizedPrice;
			info.currencyCode = product.metadata.isoCurrencyCode;
		}
		return info;
	}
	
	/// <summary>
	/// OnInitialized sets both fields together, so either one being null means the store has not
	/// started.
	/// </summary>
	private bool IsInitialized()
	{
		return _StoreController != null && _StoreExtensionProvider != null;
	}
	
	/// <summary>
	/// Returns false only when a payment is already in progress. It returns true otherwise, even
	/// when the store is not initialized, the product is missing or unavailable, or
	/// InitiatePurchase throws, so the result is not a success signal. The real outcome arrives
	/// later through ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public bool BuyItem(string sku)
	{
		if( _processingPayment ) {
			Debug.Log("Controller: " + _StoreController);
			Debug.Log("Extension: " + _StoreExtensionProvider);
			Debug.Log( "#IAP Processing payment. Allow only one at a time" );
			return false;
		}
		
		try {
			if( IsInitialized() ) {
				Product product = _StoreController.products.WithID(sku);
				
				if( product != null && product.availableToPurchase) {
					Debug.Log( string.Format ("#IAP Purchasing product asychronously: '{0}'", product.definition.id ) );
					_StoreController.InitiatePurchase( product );
					// Set only after InitiatePurchase returns. If that call throws, the catch
					// leaves the flag unset and a later attempt is allowed.
					_processingPayment = true;
				} else {
					Debug.Log( "#IAP BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase" );
				}
			} else {
				Debug.Log( "#IAP BuyProductID FAIL. Not initialized." );
			}
		} catch (System.Exception e) {
			Debug.Log("#IAP BuyProductID: FAIL. Exception during purchase. " + e);
		}
		return true;
	}
	
	public void RestoreTransactions()
	{
		if( !IsInitialized() )
		{
			Debug.Log( "#IAP RestorePurchases FAIL. Not initialized." );
			return;
		}
		
		// RestoreTransactions is Apple only, all other platforms fail early
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
		    Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log( "#IAP RestorePurchases started ..." );
			
			// Fetch the Apple store-specific subsystem, and call RestoreTransactions.
			var apple = _StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// Each restored item comes back through ProcessPurchase, not through this callback.
			apple.RestoreTransactions((bool result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Debug.Log( "#IAP RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore." );
			});
		}
		else
		{
			Debug.Log( "#IAP RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform );
		}
	}
	
	public bool ProcessingPayment()
	{
		return _processingPayment;
	}
	
	private bool VerifyDeveloperPayload(string developerPayload)
	{
		return true;
	}
	
	/// <summary>
	/// Grants goods for a validated sku by comparing it, in order, with the store-asset ItemIds,
	/// then saves and, outside debug builds, reports analytics. Coin packs add CurrencyAmount to
	/// PlayerData.coins and record it in coinsReceived. Ticket packs add tickets and leave
	/// coinsReceived at 0. An sku that matches no branch grants nothing but is still saved and
	/// reported.
	/// </summary>
	public void ProvideContent(string sku, string purchaseReceipt, string purchaseSignature)
	{
		GameManager gm = SingletonBase<GameManager>.Instance;
		int coinsReceived = 0;
		string purchaseType = "CoinPack";
		string itemName = string.Empty;
		
		if (sku.Equals(DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.ItemId))
		{
			gm.PlayerData.coins += DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.CurrencyAmount;
			coinsReceived = DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.CurrencyAmount;
			itemName = DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.Name;
			Debug.Log(DriveAheadStoreAssets.IAP_850_COIN_BUNDLE.CurrencyAmount + " Coins added to account");
		}
		else if (sku.Equals(DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.ItemId))
		{
			gm.PlayerData.coins += DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.CurrencyAmount;
			coinsReceived = DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.CurrencyAmount;
			itemName = DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.Name;
			Debug.Log(DriveAheadStoreAssets.IAP_2800_COIN_BUNDLE.CurrencyAmount + " Coins added to account");
		}
		else if (sku.Equals(DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.ItemId))
		{
			gm.PlayerData.coins += DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.CurrencyAmount;
			coinsReceived = DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.CurrencyAmount;
			itemName = DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.Name;
			Debug.Log(DriveAheadStoreAssets.IAP_7500_COIN_BUNDLE.CurrencyAmount + " Coins added to account");
		}
		else if (sku.Equals(DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.ItemId))
		{
			gm.PlayerData.coins += DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.CurrencyAmount;
			coinsReceived = DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.CurrencyAmount;
			itemName = DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.Name;
			Debug.Log(DriveAheadStoreAssets.IAP_17000_COIN_BUNDLE.CurrencyAmount + " Coins added to account");
		}
		else if (sku.Equals(DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.ItemId))
		{
			gm.PlayerData.coins += DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.CurrencyAmount;
			coinsReceived = DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.CurrencyAmount;
			itemName = DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.Name;
			Debug.Log(DriveAheadStoreAssets.IAP_30000_COIN_BUNDLE.CurrencyAmount + " Coins added to account");
		}
		else if (sku.Equals(DriveAheadStoreAssets.IAP_10_TICKET_BUNDLE.ItemId))
		{
			gm.PlayerData.tickets += DriveAheadStoreAssets.IAP_10_TICKET_BUNDLE.CurrencyAmount;
			itemName = DriveAheadStoreAssets.IAP_10_TICKET_BUNDLE.Name;
			Debug.Log(DriveAheadStoreAssets.IAP_10_TICKET_BUNDLE.CurrencyAmount + " Tickets added to account");
			coinsReceived = 0;
		}
		else if (sku.Equals(DriveAheadStoreAssets.IAP_50_TICKET_BUNDLE.ItemId))
		{
			gm.PlayerData.tickets += DriveAheadStoreAssets.IAP_50_TICKET_BUNDLE.CurrencyAmount;
			itemName = DriveAheadStoreAssets.IAP_50_TICKET_BUNDLE.Name;
			Debug.Log(DriveAheadStoreAssets.IAP_50_TICKET_BUNDLE.CurrencyAmount + " Tickets added to account");
			coinsReceived = 0;
		}
		else if (sku.Equals(DriveAheadStoreAssets.IAP_STARTER_PACK.ItemId))
		{
			// One random car and three random levels from the slot-machine locked pools, plus 30
			// tickets and 10000 coins. A random grant does nothing once its pool is empty.
			GiveRandomCarToPlayer();
			GiveRandomLevelToPlayer();
			GiveRandomLevelToPlayer();
			GiveRandomLevelToPlayer();
			gm.PlayerData.tickets += 30;
			gm.PlayerData.coins += 10000;
			gm.PlayerData.starterPackBought = true;
			itemName = DriveAheadStoreAssets.IAP_STARTER_PACK.Name;
			coinsReceived = 10000;
		}
		else if (sku.Equals(DriveAheadStoreAssets.IAP_STARTER_PACK_SMALL.ItemId))
		{
			// One car, one level, 15 tickets and 5000 coins. It sets the same starterPackBought
			// flag as the full pack.
			GiveRandomCarToPlayer();
			GiveRandomLevelToPlayer();
			gm.PlayerData.tickets += 15;
			gm.PlayerData.coins += 5000;
			gm.PlayerData.starterPackBought = true;
			itemName = DriveAheadStoreAssets.IAP_STARTER_PACK_SMALL.Name;
			coinsReceived = 5000;
		}
		else if (sku.Equals(DriveAheadStoreAssets.IAP_BASKETBALL_PACK.ItemId))
		{
			// The basketballPackBought flag stops a repeated or restored receipt from granting the
			// fixed car, the three levels and the 10 tickets twice.
			if (!gm.PlayerData.basketballPackBought)
			{
				// Give Car
				SingletonBase<GameManager>.Instance.AddItemToPlayersCollection(Utils.ItemType.Car, 12, false);
				// Give Level
				SingletonBase<GameManager>.Instance.AddItemToPlayersCollection(Utils.ItemType.Level, 126, false);
				SingletonBase<GameManager>.Instance.AddItemToPlayersCollection(Utils.ItemType.Level, 127, false);
				SingletonBase<GameManager>.Instance.AddItemToPlayersCollection(Utils.ItemType.Level, 131, false);
				gm.PlayerData.basketballPackBought = true;
				coinsReceived = 0;
				gm.PlayerData.tickets += 10;
			}
		}
		// The save runs before analytics, so the grant is already stored if reporting throws.
		gm.SaveGame();
		// Purchases made in debug builds are not reported to either analytics service.
		if (!Debug.isDebugBuild)
		{
			SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.IAPClicked, new Dictionary<string, string>() { { "SKU", sku } });
			SingletonBase<AnalyticsController>.Instance.IapItemBought(sku, purchaseType, coinsReceived, purchaseReceipt, purchaseSignature);
		}

		// Passes the coin amount recorded above to GameManager.AddCoins after the save. Ticket and
		// basketball purchases leave it at 0 and skip the call.
		if (coinsReceived > 0)
			gm.AddCoins(coinsReceived);
	}

	/// <summary>
	/// Picks uniformly among locked cars that the slot machine can unlock. The integer Random.Range
	/// excludes its upper bound, so with 4 locked cars the index runs from 0 to 3.
	/// </summary>
	private void GiveRandomCarToPlayer()
	{
		GameManager gm = SingletonBase<GameManager>.Instance;
		int[] carsLocked = gm.HashSetToIntArray(gm.GetLockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine));
		if (carsLocked.Length == 0)
			return;
		int index = UnityEngine.Random.Range(0, carsLocked.Length);
		int randomCarID = carsLocked[index];
		gm.AddItemToPlayersCollection(Utils.ItemType.Car, randomCarID, false);
	}
	/// <summary>
	/// Same selection over locked levels. Each call reads the locked set afresh.
	/// </summary>
	private void GiveRandomLevelToPlayer()
	{
		GameManager gm = SingletonBase<GameManager>.Instance;
		int[] levelsLocked = gm.HashSetToIntArray(gm.GetLockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine));
		if (levelsLocked.Length == 0)
			return;
		int index = UnityEngine.Random.Range(0, levelsLocked.Length);
		int randomLevelID = levelsLocked[index];
		gm.AddItemToPlayersCollection(Utils.ItemType.Level, randomLevelID, false);
	}
	
	private void ConsumePurchase()
	{
		Debug.Log("Consuming...");
	}
	
	/// <summary>
	/// Nothing is granted. Clearing the flag lets BuyItem accept the next purchase.
	/// </summary>
	private void ValidationFailed(string sku)
	{
		Debug.Log("#IAP receipt validation failed for item: " + sku);
		_processingPayment = false;
	}
	
	private void ReceiptValidated(string sku, string purchaseReceipt, string purchaseSignature)
	{
		// The flag is cleared before ProvideContent, so an exception while granting does not block
		// later purchases.
		_processingPayment = false;
		Debug.Log("#IAP receipt validation succeeded for item: " + sku);
		
		ProvideContent(sku, purchaseReceipt, purchaseSignature);
	}
	
	/// <summary>
	/// Reads the price string cached at store start-up. It returns priceError ("-") for IDs not
	/// seen, or for any ID before OnInitialized runs.
	/// </summary>
	public string GetPriceAndCurrency(string itemId)
	{
		string price = null;
		if (_priceDictionary.ContainsKey(itemId))
		{
			price = _priceDictionary[itemId];
		}
		Debug.Log("#IAP get price for item " + itemId + ": " + (price == null ? "(null)" : price));
		if( price == null ) {
			return priceError;
		} else {
			return price;
		}
	}
	
	/// <summary>
	/// Failure is only logged. The controller stays null, so BuyItem and RestoreTransactions log
	/// and return.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("#IAP OnInitialized error: " + error);
	}

	/// <summary>
	/// Called for each new or restored purchase. It forwards the raw receipt and product ID to the
	/// overload below.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Debug.Log("#IAP processPurchase" + args);
		return ProcessPurchase(args.purchasedProduct.receipt, args.purchasedProduct.definition.id);
	}

	/// <summary>
	/// Every path returns Pending, so Unity IAP keeps the transaction open. Receipts that are not
	/// in Google Play's Payload/json/signature form stop here before PlayFab is contacted.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(string productReceipt, string productSku)
	{
		Debug.Log("#IAP process purchase " + productSku + " receipt: " + productReceipt);
		string receiptString = GetAndroidReceiptFromUnityJson(productReceipt);
		string signatureString = GetAndroidSignatureFromUnityJson(productReceipt);
		if( receiptString == null || signatureString == null ) {
			return PurchaseProcessingResult.Pending;
		}
		
		// A null controller throws here, so this path needs an initialized store.
		Product product = _StoreController.products.WithID(productSku);

		// purchaseReceipts acts as a one-shot skip: an ID added by OnPurchaseFailed or by a
		// PlayFab error is skipped and removed on its next pass, and the pass after that is
		// validated again.
		if (SingletonBase<GameManager>.Instance.PlayerData.purchaseReceipts.Contains(product.definition.id))
		{
			Debug.Log("#IAP Found broken IAP - " + product.definition.id + " Removing product.");
			SingletonBase<GameManager>.Instance.PlayerData.purchaseReceipts.Remove(product.definition.id);
			return PurchaseProcessingResult.Pending;
		}
		
		ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest()
		{
			ReceiptJson = receiptString,
			Signature = signatureString
		};
		// Both callbacks run after this method has already returned Pending.
		PlayFabClientAPI.ValidateGooglePlayPurchase(request, receipt => {
			ReceiptValidated(productSku, receiptString, signatureString);
		}, 
		        receipt => {
			// For error code 1022 or Unknown, the ID is added to purchaseReceipts without
			// duplicates and GameManager.CheckReceipts runs. Every error, matched or not, ends in
			// ValidationFailed.
			if ((int)receipt.Error == 1022 || receipt.Error == PlayFabErrorCode.Unknown)
			{
				Debug.Log("#IAP Found broken IAP - " + product.definition.id + " Adding to list from Playfab");
				if (!SingletonBase<GameManager>.Instance.PlayerData.purchaseReceipts.Contains(productSku))
				{
					SingletonBase<GameManager>.Instance.PlayerData.purchaseReceipts.Add(productSku);
				}
				SingletonBase<GameManager>.Instance.CheckReceipts();
			}
			Debug.Log("#IAP error: " + receipt.ErrorMessage);
			Debug.Log("#IAP error: " + receipt.Error);
			Debug.Log("#IAP error: " + receipt.ErrorDetails);
			Debug.Log("#IAP code: " + receipt.HttpCode);
			Debug.Log("#IAP status: " + receipt.HttpStatus);
			ValidationFailed(productSku);
		}, null);
		return PurchaseProcessingResult.Pending;
	}

	/// <summary>
	/// Returns the raw Payload string of a Unity receipt, or null when the receipt JSON does not
	/// parse.
	/// </summary>
	private string GetIosReceiptFromUnityJson(string unityReceiptJson)
	{
		JSONNode unityReceiptJsonNode = JSON.Parse(unityReceiptJson);
		if (unityReceiptJsonNode == null)
		{
			return null;
		}
		
		string payload = unityReceiptJsonNode["Payload"];
		return payload;
	}
	
	/// <summary>
	/// The Payload is itself a JSON string. Each level that is missing or unparseable yields null,
	/// which makes ProcessPurchase return Pending.
	/// </summary>
	private string GetAndroidReceiptFromUnityJson(string unityReceiptJson)
	{
		// Flow is:
		// unityReceiptJson -(key: Payload)> payload
		// payload -(key: json)> receiptJson
		JSONNode unityReceiptJsonNode = JSON.Parse(unityReceiptJson);
		if (unityReceiptJsonNode == null)
		{
			return null;
		}
		string payload = unityReceiptJsonNode["Payload"];
		if (payload == null)
		{
			Debug.LogError("#IAP error: no payload for product response");
			return null;
		}
		JSONNode payloadJsonNode = JSON.Parse(payload);
		if (payloadJsonNode == null)
		{
			Debug.LogError("#IAP error: no proper payload for product response");
			return null;
		}
		string receiptJson = payloadJsonNode["json"];
		if (receiptJson == null)
		{
			Debug.LogError("#IAP error: no receipt for product response");
			return null;
		}
		return receiptJson;
	}
	/// <summary>
	/// Same two-level parse as the receipt extractor, but it reads the signature field. A null
	/// result also sends ProcessPurchase back with Pending.
	/// </summary>
	private string GetAndroidSignatureFromUnityJson(string unityReceiptJson)
	{
		// Flow is:
		// unityReceiptJson -(key: Payload)> payload
		// payload -(key: signature)> signature
		JSONNode unityReceiptJsonNode = JSON.Parse(unityReceiptJson);
		if (unityReceiptJsonNode == null)
		{
			return null;
		}
		string payload = unityReceiptJsonNode["Payload"];
		if (payload == null)
		{
			Debug.LogError("#IAP error: no payload for product response");
			return null;
		}
		JSONNode payloadJsonNode = JSON.Parse(payload);
		if (payloadJsonNode == null)
		{
			Debug.LogError("#IAP error: no proper payload for product response");
			return null;
		}
		string receiptSignature = payloadJsonNode["signature"];
		if (receiptSignature == null)
		{
			Debug.LogError("#IAP error: no signature for product response");
			return null;
		}
		return receiptSignature;
	}
	
	/// <summary>
	/// Records the failed ID once in purchaseReceipts and asks GameManager to recheck receipts, so
	/// ProcessPurchase skips that ID on its next pass. The in-flight flag is cleared whatever the
	/// failure reason.
	/// </summary>
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", i.definition.storeSpecificId, p));
		if (!SingletonBase<GameManager>.Instance.PlayerData.purchaseReceipts.Contains(i.definition.id))
		{
			Debug.Log("#IAP Found broken IAP - " + i.definition.id + " Adding to list from Failed.");
			SingletonBase<GameManager>.Instance.PlayerData.purchaseReceipts.Add(i.definition.id);
			SingletonBase<GameManager>.Instance.CheckReceipts();
		}
		_processingPayment = false;
	}
	
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("#IAP OnInitialized: PASS");
		// The controller must be stored before the loop, because ProcessPurchase reads
		// _StoreController.
		this._StoreController = controller;
		this._StoreExtensionProvider = extensions;

		foreach (Product product in controller.products.all)
		{
			Debug.Log("#IAP Item: " + product.definition.id + " price: " + product.metadata.localizedPriceString);
			this._priceDictionary[product.definition.id] = product.metadata.localizedPriceString;
			// A held receipt is processed now if PlayFab is ready; otherwise it is queued for
			// CheckReceipts.
			if( product.hasReceipt ) {
				if (SingletonBase<GameManager>.Instance.PlayfabManager.Initialized)
				{
					ProcessPurchase(product.receipt, product.definition.id);
				}
				else
				{
					_ownedReceipts.Add(product);
				}				
			}
		}
		Debug.Log("#IAP Done listing items");
	}
	
	/// <summary>
	/// Runs from PlayfabInitialized or ManualCheck and resubmits each queued product's current
	/// receipt.
	/// </summary>
	private void CheckReceipts()
	{
		Debug.Log("#IAP Checking Receipts");
		foreach (Product product in this._ownedReceipts)
		{
			Debug.Log("#IAP Receipt: " + product);
			ProcessPurchase(product.receipt, product.definition.id);
		}
	}
}
