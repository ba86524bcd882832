/*
 * Sends purchase and gameplay events to GameAnalytics and raises a static event for in-app
 * purchases. While enabled, it listens for Everyplay upload completion and turns each one into a
 * design event. IapItemBought gets the product name and market info from GameManager's IAPManager,
 * raises IapBought, then sends a business event. It uses the receipt-carrying Google Play form
 * only when both receipt and signature are present. The static Event overloads build a
 * colon-separated design event ID from the hierarchy, the name and the sorted parameters, and they
 * send nothing in debug builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsController : SingletonBase<AnalyticsController>
{

    public delegate void IapBoughtEventHandler(string name, int coinAmount);
    /// <summary>
    /// Static, so listeners are shared across all instances and stay attached until they remove
    /// themselves.
    /// </summary>
    public static event IapBoughtEventHandler IapBought;

    void Start()
    {
    }

	void OnEnable()
	{
		// Paired with the removal in OnDisable so that an inactive controller is no longer called
		// on uploads.
		Everyplay.UploadDidComplete += EveryplayVideoUploadComplete;
	}
	
	void OnDisable()
	{
		Everyplay.UploadDidComplete -= EveryplayVideoUploadComplete;
	}

    public void IapItemBought(string sku, string itemType, int coinAmount, string purchaseReceipt, string purchaseSignature)
    {
        string name = GameManager.Instance.IAPManager.GetProductName(sku);

        // Listeners are notified before market info is fetched or any analytics call is made.
        OnIapBought(name, coinAmount);

        Debug.Log("IapItemBought - sku: " + sku);


        IAPManager.MarketItemInfo marketItemInfo = GameManager.Instance.IAPManager.GetMarketItemInfo(sku);

        ///////// Appsflyer iap tracking
        Dictionary<string, string> additionalParameters = new Dictionary<string, string>();
        additionalParameters.Add("af_currency", marketItemInfo.currencyCode);
        additionalParameters.Add("af_revenue", marketItemInfo.localizedPrice.ToString());
        additionalParameters.Add("af_quantity", "1");
        additionalParameters.Add("af_content_type", "iap");
        additionalParameters.Add("af_content_id", marketItemInfo.itemID);
        /////// End Appsflyer iap tracking

        if (purchaseReceipt != null && purchaseSignature != null)
        {
            UnityEngine.Debug.Log("Sending GameAnalytics Android business event NewBusinessEventGooglePlay itemID: " + marketItemInfo.itemID + ", price: " + marketItemInfo.localizedPrice);
            // The price is sent in hundredths. For example, a localizedPrice of 2.5 becomes 250,
            // and the int cast truncates any fraction left by the multiplication.
            GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(marketItemInfo.currencyCode, (int)(marketItemInfo.localizedPrice * 100), itemType, marketItemInfo.itemID, "cart", purchaseReceipt, purchaseSignature);
        }
        else
        {
            UnityEngine.Debug.Log("Sending GameAnalytics Android business event NewBusinessEvent itemID: " + marketItemInfo.itemID);
            // Same currency, amount, item type and ID as the receipt form, but without receipt
            // data.
            GameAnalyticsSDK.GameAnalytics.NewBusinessEvent(marketItemInfo.currencyCode, (int)(marketItemInfo.localizedPrice * 100), itemType, marketItemInfo.itemID, "cart");
        }
    }

	private void EveryplayVideoUploadComplete(int videoID)
	{
		// The video ID is not used; with this hierarchy the event ID becomes "Everyplay:Video
		// Upload Complete".
		Event("Video Upload Complete", new string[] { "Everyplay"} );
	}

    /// <summary>
    /// Event method for event with a value.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    /// <param name="hierarchy">Optional hierarchy parameter ["Scene1","Button1"].</param>
    public static void Event(string eventName, float value, string[] hierarchy = null)
    {
        // The value travels as a string under the "value" key; the other overload leaves it out of
        // the event ID and parses it back with Single.Parse.
        Event(eventName, hierarchy, new Dictionary<string, string>() { { "value", value.ToString() } });
    }

    /// <summary>
    /// Event method for event with value or parameters.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    /// <param name="hierarchy">Optional hierarchy parameter ["Scene1","Button1"].</param>
    /// <param name="parameters">Optional parameters dictionary ("altitude","3200").</param>
    public static void Event(string eventName, string[] hierarchy = null, Dictionary<string, string> parameters = null)
    {
        // Debug.isDebugBuild is true in the editor and in development builds, so no events are
        // sent there.
        if (Debug.isDebugBuild) return;
        if (eventName == null || eventName.Length == 0)
            return;

        string eventID;

        List<string> sortedParameterList = new List<string>();

        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                // "value" is sent as the event's number, not as part of its ID.
                if (kvp.Key.Equals("value")) continue;
                sortedParameterList.Add(kvp.Key + " - " + kvp.Value);
            }
            sortedParameterList.Sort(); // Sort parameters to ensure consistancy for querying
        }

        // Example: hierarchy ["Menu","Shop"], name "Open" and parameters {"tab":"coins"} give
        // "Menu:Shop:Open:tab - coins".
        if (hierarchy != null && hierarchy.Length > 0)
        {
            eventID = hierarchy[0];
            for (int i = 1; i < hierarchy.Length; i++)
            {
                eventID += ":" + hierarchy[i];
            }
            eventID += ":" + eventName;

            foreach (String str in sortedParameterList)
            {
                eventID += (":" + str);
            }
        }
        else
        {
            // Without a hierarchy, the ID is just the name, and any non-value parameters are left
            // out.
            eventID = eventName;
        }

        if (parameters != null && parameters.ContainsKey("value"))
        {
            // Single.Parse throws if the stored value is not a number in the current culture's
            // format.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventID, Single.Parse(parameters["value"]));
            Debug.Log("Send GA event: " + eventID + ", value: " + parameters["value"]);
        }
        else
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventID);
            Debug.Log("Send GA event: " + eventID);
        }
    }

    private string readIOSReceipt(string originalReceiptUrl)
    {
        string appleReceipt = string.Empty;

        if (originalReceiptUrl.StartsWith("file://"))
        {
            appleReceipt = originalReceiptUrl.Substring(7);
        }
        else
        {
            appleReceipt = originalReceiptUrl;
        }

        return Convert.ToBase64String(System.IO.File.ReadAllBytes(appleReceipt));
    }

    private void OnIapBought(string name, int coinAmount)
    {
        // The event is null when nothing has subscribed.
        if (IapBought != null)
        {
            IapBought(name, coinAmount);
        }
    }
}
