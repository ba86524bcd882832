/*
 * Declares the store catalogue: product ID constants, coin prices for characters and levels keyed
 * by numeric ID, pack contents, and the currency, currency-pack and good objects built from those
 * constants. The static fields are created once, when the class is first used. The Get methods
 * return a new array on each call, but the arrays hold the same shared objects. Price-and-currency
 * text comes from GameManager's IAPManager.
 */
using System.Collections.Generic;

public class DriveAheadStoreAssets
{
    // Android item ids
    public const string ANDROID_TEST_BUY_ID = "android.test.purchased";
    /// <summary>
    /// Google Play's reserved test product IDs, which return a fixed purchase outcome without a
    /// real charge.
    /// </summary>
    public const string ANDROID_TEST_CANCELED_ID = "android.test.canceled";
    public const string ANDROID_TEST_REFUNDED_ID = "android.test.refunded";
    public const string ANDROID_TEST_ITEM_UNAVAILABLE_ID = "android.test.item_unavailable";

    // ios (apple app store) item ids
    public const string IAP_50_TICKET_BUNDLE_PROD_ID = "sku_50_ticket_bundle";
    /// <summary>
    /// These strings become the ItemId of the packs and goods below, so renaming one changes the ID
    /// those objects carry.
    /// </summary>
    public const string IAP_10_TICKET_BUNDLE_PROD_ID = "sku_10_ticket_bundle";
    public const string IAP_850_COIN_BUNDLE_PROD_ID = "sku_850_coin_bundle";
    public const string IAP_2800_COIN_BUNDLE_PROD_ID = "sku_2800_coin_bundle";
    public const string IAP_7500_COIN_BUNDLE_PROD_ID = "sku_7500_coin_bundle";
    public const string IAP_17000_COIN_BUNDLE_PROD_ID = "sku_17000_coin_bundle";
    public const string IAP_30000_COIN_BUNDLE_PROD_ID = "sku_30000_coin_bundle";
    public const string IAP_STARTER_PACK_PROD_ID = "sku_starter_pack";
    public const string IAP_STARTER_PACK_SMALL_PROD_ID = "sku_starter_pack_small";
    public const string IAP_BASKETBALL_PACK_PROD_ID = "sku_basketball_pack";

    /// <summary>
    /// All three rarity tiers hold the same value, so every character in CHARACTERPRIZES costs 2000
    /// whichever tier is referenced.
    /// </summary>
    public const int CHARACTER_COMMON = 2000;
    public const int CHARACTER_UNCOMMON = 2000;
    public const int CHARACTER_EPIC = 2000;

    /// <summary>
    /// Likewise, every level in LEVELPRICES costs 1000.
    /// </summary>
    public const int LEVEL_COMMON = 1000;
    public const int LEVEL_UNCOMMON = 1000;
    public const int LEVEL_EPIC = 1000;

    /// <summary>
    /// Maps character ID to coin price. Keys must stay unique: a repeated key makes this collection
    /// initializer throw when the class is first used. So any constant used as a key here must not
    /// equal another key.
    /// </summary>
    public static Dictionary<int, int> CHARACTERPRIZES = new Dictionary<int, int>()
	{
        {1, CHARACTER_COMMON},
        {2, CHARACTER_COMMON},
        {3, CHARACTER_COMMON},
        {4, CHARACTER_COMMON},
        {5, CHARACTER_COMMON},
        {6, CHARACTER_COMMON},
        {7, CHARACTER_COMMON},
        {8, CHARACTER_COMMON},
        {9, CHARACTER_COMMON},
        {BASKETBALL_PACK_TICKET_AMOUNT, CHARACTER_COMMON},
        {11, CHARACTER_COMMON},  //basician
        {BASKETBALL_PACK_CHARACTER_ID, CHARACTER_COMMON}, //basketball
	};

    /// <summary>
    /// Maps level ID to coin price, with the same uniqueness rule. The basketball pack levels get
    /// their keys (126, 127, 131) from the constants further down.
    /// </summary>
    public static Dictionary<int, int> LEVELPRICES = new Dictionary<int, int>()
    {
        {51, LEVEL_COMMON}, // random goalkeeper
        {52, LEVEL_COMMON}, // random player
        { 95, LEVEL_COMMON  }, // grass pitch
        { 98, LEVEL_COMMON  }, // soccer pitch
        { 101, LEVEL_COMMON  }, // frozen arena
        { 103, LEVEL_COMMON  }, // urban arena
        { 104, LEVEL_COMMON  }, // fortres arena
        { 105, LEVEL_COMMON  }, // newyork arena
        { 106, LEVEL_COMMON  }, // mountain top
        { 107, LEVEL_COMMON  }, // paris arena
        { 108, LEVEL_COMMON  }, // haunted
        { 110, LEVEL_COMMON  }, // chineese
        { 112, LEVEL_COMMON  }, // trafalgar
        { 113, LEVEL_COMMON  }, // belgium
        { 114, LEVEL_COMMON  }, // quebec
        { 115, LEVEL_COMMON  }, // scssc asian
        { 116, LEVEL_COMMON  }, // scssc australia
        { 117, LEVEL_COMMON  }, // scssc brasil
        { 118, LEVEL_COMMON  }, // scssc england
        { 119, LEVEL_COMMON  }, // scssc italy
        { 121, LEVEL_COMMON  }, // irish
        { 123, LEVEL_COMMON  }, // london
        { 124, LEVEL_COMMON  }, // normal arena
        { 125, LEVEL_COMMON  }, // tropical
        { BASKETBALL_PACK_LEVEL1_ID, LEVEL_COMMON  }, // baseball daytaime
        { BASKETBALL_PACK_LEVEL2_ID, LEVEL_COMMON  }, // baseball nighttime
        { 128, LEVEL_COMMON  }, // basketball day
        { 129, LEVEL_COMMON  }, // basketball night
        { 130, LEVEL_COMMON  }, // basketball retro
        { BASKETBALL_PACK_LEVEL3_ID, LEVEL_COMMON  }, // Level Basketball with goals
    };

    /// <summary>
    /// The small starter pack below grants half of each: 5000 coins and 15 tickets.
    /// </summary>
    public const int STARTER_PACK_COIN_AMOUNT = 10000;
    public const int STARTER_PACK_TICKET_AMOUNT = 30;

    public const int STARTER_PACK_SMALL_COIN_AMOUNT = 5000;
    public const int STARTER_PACK_SMALL_TICKET_AMOUNT = 15;

    /// <summary>
    /// These are const, so the price tables above can use them even though they are declared later.
    /// A plain static field would still hold its default value when those tables are built.
    /// </summary>
    public const int BASKETBALL_PACK_CHARACTER_ID = 12;
    public const int BASKETBALL_PACK_LEVEL1_ID = 126;
    public const int BASKETBALL_PACK_LEVEL2_ID = 127;
    public const int BASKETBALL_PACK_LEVEL3_ID = 131;
    /// <summary>
    /// Also used as the amount of the 10 ticket bundle.
    /// </summary>
    public const int BASKETBALL_PACK_TICKET_AMOUNT = 10;

    // Virtual Currencies
    public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency(
        "Coin",
        "Coin currency",
        "coin_currency_id");

    /// <summary>
    /// Static fields start in the order they are written, so COIN_CURRENCY already exists here.
    /// Ticket bundles name the coin currency's ID as their CurrencyId, as coin bundles do.
    /// </summary>
    public static VirtualCurrencyPack IAP_50_TICKET_BUNDLE = new VirtualCurrencyPack(
        "50 Ticket Bundle",
        "A bundle of tickets to skip mission or mission waiting time",
        IAP_50_TICKET_BUNDLE_PROD_ID,
        50,
        COIN_CURRENCY.ItemId);

    /// <summary>
    /// CurrencyAmount comes from BASKETBALL_PACK_TICKET_AMOUNT, which is 10.
    /// </summary>
    public static VirtualCurrencyPack IAP_10_TICKET_BUNDLE = new VirtualCurrencyPack(
        "10 Ticket Bundle",
        "A bundle of tickets to skip mission or mission waiting time",
        IAP_10_TICKET_BUNDLE_PROD_ID,
        BASKETBALL_PACK_TICKET_AMOUNT,
        COIN_CURRENCY.ItemId);

    public static VirtualCurrencyPack IAP_850_COIN_BUNDLE = new VirtualCurrencyPack(
        "850 Coin Bundle",
        "A bundle of coins to spend on prizes.",
        IAP_850_COIN_BUNDLE_PROD_ID,
        850,
        COIN_CURRENCY.ItemId);

    public static VirtualCurrencyPack IAP_2800_COIN_BUNDLE = new VirtualCurrencyPack(
        "2800 Coin Bundle",
        "A bundle of coins to spend on prizes.",
        IAP_2800_COIN_BUNDLE_PROD_ID,
        2800,
        COIN_CURRENCY.ItemId);

    public static VirtualCurrencyPack IAP_7500_COIN_BUNDLE = new VirtualCurrencyPack(
        "7500 Coin Bundle",
        "A bundle of coins to spend on prizes.",
        IAP_7500_COIN_BUNDLE_PROD_ID,
        7500,
        COIN_CURRENCY.ItemId);

    public static VirtualCurrencyPack IAP_17000_COIN_BUNDLE = new VirtualCurrencyPack(
        "17000 Coin Bundle",
        "A bundle of coins to spend on prizes.",
        IAP_17000_COIN_BUNDLE_PROD_ID,
        17000,
        COIN_CURRENCY.ItemId);

    public static VirtualCurrencyPack IAP_30000_COIN_BUNDLE = new VirtualCurrencyPack(
        "30000 Coin Bundle",
        "A bundle of coins to spend on prizes.",
        IAP_30000_COIN_BUNDLE_PROD_ID,
        30000,
        COIN_CURRENCY.ItemId);

    /// <summary>
    /// Goods carry only a name, description and ID; what a pack grants is given by the constants
    /// above, not by these objects.
    /// </summary>
    public static VirtualGood IAP_STARTER_PACK = new VirtualGood(
        "Starter Pack",
        "A new character, three arenas, coins and tickets",
        IAP_STARTER_PACK_PROD_ID);


    public static VirtualGood IAP_STARTER_PACK_SMALL = new VirtualGood(
        "Starter Pack Small",
        "A new character, one new arena, coins and tickets",
        IAP_STARTER_PACK_SMALL_PROD_ID);

    public static VirtualGood IAP_BASKETBALL_PACK = new VirtualGood(
        "Basketball Pack",
        "Basketball character, three basketball arenas and 10 tickets",
        IAP_BASKETBALL_PACK_PROD_ID );

    public int GetVersion()
    {
        return 19;
    }

    /// <summary>
    /// Returns a fresh array, so a caller changing it affects no other caller.
    /// </summary>
    public VirtualCurrency[] GetCurrencies()
    {
        return new VirtualCurrency[]
        {
            COIN_CURRENCY
        };
    }

    public VirtualGood[] GetGoods()
    {
        return new VirtualGood[]
        {
            IAP_STARTER_PACK,
            IAP_STARTER_PACK_SMALL,
            IAP_BASKETBALL_PACK
        };
    }

    /// <summary>
    /// Coin bundles come in ascending amount, followed by the 10 and 50 ticket bundles.
    /// </summary>
    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return new VirtualCurrencyPack[]
        {
            IAP_850_COIN_BUNDLE,
            IAP_2800_COIN_BUNDLE,
            IAP_7500_COIN_BUNDLE,
            IAP_17000_COIN_BUNDLE,
            IAP_30000_COIN_BUNDLE,
            IAP_10_TICKET_BUNDLE,
            IAP_50_TICKET_BUNDLE
        };
    }

    /// <summary>
    /// Needs GameManager.Instance and its IAPManager to exist when called.
    /// </summary>
    public static string GetMarketPriceAndCurrencyForItem(string itemID)
    {
        return GameManager.Instance.IAPManager.GetPriceAndCurrency(itemID);
    }
}
