/*
 * Tests of the in-app shop, each run inside a GameRun that a using block disposes, with run.Frames
 * advancing time so the store and the backend can answer. Helpers build the shop carousel, its
 * item prefabs and the shop screen as GameObject hierarchies that stay inactive until a test
 * activates them, so each component's activation code runs only once every field is set. Purchases
 * go through IAPManager (BuyItem, ProcessingPayment, GetPriceAndCurrency, ProvideContent) and
 * through UnityPurchasing.CompletePurchaseForTest with a receipt built here. Tests that build a
 * menu root destroy it at the end, and the content theory restores the static car and arena arrays
 * it replaces.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The shop: its screens, its buttons and the purchases through IAPManager against the billing stand-in.</summary>
    public class ShopTests
    {
        /// <summary>
        /// The SKU most tests buy; going by the order comment in the first test, the carousel shows
        /// it as its fifth item, at index 4.
        /// </summary>
        const string Coins850 = "sku_850_coin_bundle";

        // A shop item prefab as the scene holds it: an image with a "Button" that has a "Text" label.
        internal static GameObject ItemPrefab(string name, Transform parent)
        {
            var prefab = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(IAPButtonHandler));
            // Deactivated right away so the template does not take part in the scene as a live
            // item.
            prefab.SetActive(false);
            prefab.transform.SetParent(parent);
            var button = new GameObject("Button", typeof(RectTransform), typeof(Image), typeof(Button));
            button.transform.SetParent(prefab.transform);
            // Label and Click look up exactly this path, "Button/Text" and "Button", so any item
            // built from this prefab must keep it.
            new GameObject("Text", typeof(RectTransform), typeof(Text)).transform.SetParent(button.transform);
            return prefab;
        }

        // The shop carousel as the scene holds it, inactive until the test opens it.
        static IAPShopMenu Shop(Transform parent)
        {
            var go = new GameObject("Shop");
            // Kept inactive so IAPShopMenu's activation code does not run until the test calls
            // SetActive(true), after every field below is set.
            go.SetActive(false);
            go.transform.SetParent(parent);
            var shop = go.AddComponent<IAPShopMenu>();
            var content = new GameObject("Content", typeof(RectTransform), typeof(HorizontalLayoutGroup));
            content.transform.SetParent(go.transform);
            // Both fields point to the same Content rect, and Item reads the carousel's entries
            // from the children of scrollViewContent.
            shop.scrollViewContent = shop.contentRect = content.GetComponent<RectTransform>();
            shop.descriptionText = new GameObject("Description", typeof(Text)).GetComponent<Text>();
            shop.descriptionText.transform.SetParent(go.transform);
            // The templates are parented to the caller's transform, not to Content, so they never
            // count as carousel items, yet they are still destroyed with the test's root.
            shop.IapButtonPrefab = ItemPrefab("Item", parent);
            shop.FacebookButton = ItemPrefab("Facebook", parent);
            shop.TicketButton = ItemPrefab("Tickets", parent);
            shop.StarterPackButton = ItemPrefab("StarterPack", parent);
            shop.BasketballPackButton = ItemPrefab("BasketballPack", parent);
            return shop;
        }

        /// <summary>
        /// The index follows the order in which the shop fills Content, so a change to that order
        /// moves every index the tests use.
        /// </summary>
        static Transform Item(IAPShopMenu shop, int index) { return shop.scrollViewContent.GetChild(index); }

        static string Label(Transform item) { return item.Find("Button/Text").GetComponent<Text>().text; }

        static void Click(Transform item) { item.Find("Button").GetComponent<Button>().onClick.Invoke(); }

        // The shop drops clicks within a second of the last one: let more than a second pass.
        static void WaitOutTheClickCooldown(GameRun run) { run.Frames(70); }

        // A Google Play purchase receipt in the form the store hands the game.
        static string Receipt()
        {
            // The payload is a JSON string that itself holds a "json" field that is again a JSON
            // string, so the order body is quoted once inside the payload and the payload is
            // quoted again inside the receipt.
            string payload = "{\"json\":" + Quote("{\"orderId\":\"GPA.1\"}") + ",\"signature\":\"c2ln\"}";
            return "{\"Store\":\"GooglePlay\",\"TransactionID\":\"GPA.1\",\"Payload\":" + Quote(payload) + "}";
        }

        /// <summary>
        /// Backslashes are escaped before quotes so the backslashes added for quotes are not
        /// doubled a second time; {"a":1} becomes "{\"a\":1}", and quoting that result again gives
        /// \\\" for each inner quote.
        /// </summary>
        static string Quote(string s) { return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""; }

        [Fact]
        public void BuyingACoinPackFromTheShopIsDeclinedAndGrantsNothing()
        {
            using (var run = new GameRun())
            {
                // Lets the store answer and any cooldown from the start of the run pass, so the
                // click below is neither dropped nor priced with the error text.
                WaitOutTheClickCooldown(run);
                var root = new GameObject("Menu");
                IAPShopMenu shop = Shop(root.transform);
                shop.gameObject.SetActive(true);
                int coins = run.Game.PlayerData.coins;
                // Order: the ad, the like, the two ticket packs, then the coin packs from the smallest.
                Transform pack = Item(shop, 4);
                // The label must show the store's price for the SKU, which differs from priceError
                // only once the store has answered.
                Assert.Equal(run.Game.IAPManager.GetPriceAndCurrency(Coins850), Label(pack));
                Assert.NotEqual(IAPManager.priceError, Label(pack));

                Click(pack);
                // The click makes the payment pending at once; the next frame brings the store's
                // decline.
                Assert.True(run.Game.IAPManager.ProcessingPayment());
                run.Frames(1);

                Assert.False(run.Game.IAPManager.ProcessingPayment());
                Assert.Equal(coins, run.Game.PlayerData.coins);
                // A declined purchase grants no coins but leaves the SKU in purchaseReceipts, the
                // mark the declined-product test later expects to be cleared.
                Assert.Equal(new[] { Coins850 }, run.Game.PlayerData.purchaseReceipts);
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void PricesAreTheStoresOnceItHasAnsweredAndThePriceErrorBefore()
        {
            using (var run = new GameRun())
            {
                // Before the first frame the store has not answered, so every SKU reads
                // priceError; after one frame a known SKU has a price while an unknown one still
                // gets priceError.
                Assert.Equal(IAPManager.priceError, run.Game.IAPManager.GetPriceAndCurrency(Coins850));
                run.Frames(1);
                Assert.NotEqual(IAPManager.priceError, run.Game.IAPManager.GetPriceAndCurrency(Coins850));
                Assert.Equal(IAPManager.priceError, run.Game.IAPManager.GetPriceAndCurrency("sku_unknown"));
            }
        }

        [Fact]
        public void OnlyOnePaymentIsPendingAtATime()
        {
            using (var run = new GameRun())
            {
                IAPManager iap = run.Game.IAPManager;
                // BuyItem reports true even before the store has answered, yet no payment becomes
                // pending.
                Assert.True(iap.BuyItem(Coins850));
                Assert.False(iap.ProcessingPayment());   // the store has not answered yet
                run.Frames(1);
                // An unknown SKU is also accepted without leaving a payment pending.
                Assert.True(iap.BuyItem("sku_unknown"));
                Assert.False(iap.ProcessingPayment());

                Assert.True(iap.BuyItem(Coins850));
                Assert.True(iap.ProcessingPayment());
                // While one payment is pending a second BuyItem is refused, whatever the SKU.
                Assert.False(iap.BuyItem("sku_50_ticket_bundle"));
                run.Frames(1);
                Assert.False(iap.ProcessingPayment());
                Assert.True(iap.BuyItem("sku_50_ticket_bundle"));
                Assert.True(iap.ProcessingPayment());
                run.Frames(1);                            // the store answers before the game quits
            }
        }

        [Fact]
        public void AClickWithinASecondOfTheLastIsDropped()
        {
            using (var run = new GameRun())
            {
                WaitOutTheClickCooldown(run);
                var root = new GameObject("Menu");
                IAPShopMenu shop = Shop(root.transform);
                shop.gameObject.SetActive(true);
                // This click leaves no payment pending after a frame, yet it still starts the
                // cooldown that drops the next click.
                shop.OnButtonClick(1);
                run.Frames(1);                            // declined: no payment pending
                shop.OnButtonClick(2);
                Assert.False(run.Game.IAPManager.ProcessingPayment());
                WaitOutTheClickCooldown(run);
                shop.OnButtonClick(2);
                // Once the cooldown has passed, the same click on index 2 makes a payment pending
                // immediately.
                Assert.True(run.Game.IAPManager.ProcessingPayment());
                run.Frames(1);                            // the store answers before the game quits
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void APaidPurchaseGrantsNothingWhileTheBackendCannotValidateItsReceipt()
        {
            using (var run = new GameRun())
            {
                // One frame so the store has answered before the purchase completes.
                run.Frames(1);
                int coins = run.Game.PlayerData.coins;
                // The purchase is held as Pending while its receipt goes to the backend for
                // validation.
                Assert.Equal(PurchaseProcessingResult.Pending, UnityPurchasing.CompletePurchaseForTest(Coins850, Receipt()));
                run.Frames(1);                            // the backend answers: service unavailable
                Assert.Equal(coins, run.Game.PlayerData.coins);
                // Nothing is recorded either, so no mark is left behind for this SKU.
                Assert.Empty(run.Game.PlayerData.purchaseReceipts);
            }
        }

        [Fact]
        public void APaidPurchaseOfADeclinedProductClearsItsMarkWithoutValidation()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                // A declined buy, as in the first test, leaves the SKU's mark in purchaseReceipts.
                run.Game.IAPManager.BuyItem(Coins850);
                run.Frames(1);
                Assert.Contains(Coins850, run.Game.PlayerData.purchaseReceipts);
                int coins = run.Game.PlayerData.coins;

                // Completing a paid purchase of a marked SKU clears the mark at once, before any
                // frame passes, and one frame later the coins are still unchanged.
                Assert.Equal(PurchaseProcessingResult.Pending, UnityPurchasing.CompletePurchaseForTest(Coins850, Receipt()));

                Assert.Empty(run.Game.PlayerData.purchaseReceipts);
                run.Frames(1);
                Assert.Equal(coins, run.Game.PlayerData.coins);
            }
        }

        // What ReceiptValidated hands on once the backend has validated a purchase.
        [Theory]
        [InlineData("sku_850_coin_bundle", 850, 0, 0, 0)]
        [InlineData("sku_50_ticket_bundle", 0, 50, 0, 0)]
        [InlineData("sku_starter_pack", 10000, 30, 1, 3)]
        [InlineData("sku_starter_pack_small", 5000, 15, 1, 1)]
        [InlineData("sku_basketball_pack", 0, 10, 1, 3)]
        public void AValidatedPurchaseGrantsItsProductsContentOnceAndSavesIt(string sku, int coins, int tickets, int cars, int levels)
        {
            // The test replaces these static arrays, and the finally block puts them back so later
            // tests see the originals.
            CarBehavior[] savedCars = StaticDataObjects.Cars;
            Arena[] savedLevels = StaticDataObjects.Levels;
            using (var run = new GameRun())
            {
                try
                {
                    // The prize machine's cars and arenas, as their prefabs would load (the art is not here).
                    var prefabs = new GameObject("Prefabs");
                    prefabs.SetActive(false);
                    // Three cars and seven arenas, all unlocked by the slot machine, enough for
                    // the largest grant in the rows above: one car and three arenas.
                    StaticDataObjects.Cars = new[] { 5, 7, 12 }.Select(id => Prefab<CarBehavior>(prefabs, c => { c.id = id; c.unlockedBy = Utils.UnlockedBy.SlotMachine; })).ToArray();
                    StaticDataObjects.Levels = new[] { 51, 101, 103, 104, 126, 127, 131 }.Select(id => Prefab<Arena>(prefabs, a => { a.id = id; a.unlockedBy = Utils.UnlockedBy.SlotMachine; })).ToArray();
                    // One frame first, so the baseline counts are read after the game has started.
                    run.Frames(1);
                    Serializer.PlayerDataObject data = run.Game.PlayerData;
                    int coinsBefore = data.coins, ticketsBefore = data.tickets, carsBefore = data.openCarIds.Count, levelsBefore = data.openLevelIds.Count;

                    // ProvideContent is called directly with null for its last two arguments, so
                    // no receipt validation takes part.
                    run.Game.IAPManager.ProvideContent(sku, null, null);

                    // Reading the player data after a restart checks that the grant was saved and
                    // not only held in memory; for the sku_starter_pack row that is +10000 coins,
                    // +30 tickets, one more car, three more arenas and starterPackBought set.
                    run.Restart();
                    data = run.Game.PlayerData;
                    Assert.Equal(coinsBefore + coins, data.coins);
                    Assert.Equal(ticketsBefore + tickets, data.tickets);
                    Assert.Equal(carsBefore + cars, data.openCarIds.Count);
                    Assert.Equal(levelsBefore + levels, data.openLevelIds.Count);
                    // StartsWith makes sku_starter_pack_small set starterPackBought as well.
                    Assert.Equal(sku.StartsWith("sku_starter_pack"), data.starterPackBought);
                    Assert.Equal(sku == "sku_basketball_pack", data.basketballPackBought);
                }
                finally
                {
                    StaticDataObjects.Cars = savedCars;
                    StaticDataObjects.Levels = savedLevels;
                }
            }
        }

        /// <summary>
        /// The parent is inactive, so each component is added and configured by set without its own
        /// activation code running.
        /// </summary>
        static T Prefab<T>(GameObject parent, Action<T> set) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(parent.transform);
            T component = go.AddComponent<T>();
            set(component);
            return component;
        }

        [Fact]
        public void TheBasketballPackIsNotGrantedASecondTime()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                run.Game.IAPManager.ProvideContent("sku_basketball_pack", null, null);
                int tickets = run.Game.PlayerData.tickets;
                // The first grant adds the pack's ten tickets; the second must leave the count
                // where it is.
                run.Game.IAPManager.ProvideContent("sku_basketball_pack", null, null);
                Assert.Equal(tickets, run.Game.PlayerData.tickets);
            }
        }

        // The shop screen with its shop and prize machine panels and the two buttons that switch them.
        static ShopMenuHandler ShopScreen(Transform parent)
        {
            var go = new GameObject("ShopScreen");
            // Inactive until the test activates it, so ShopMenuHandler chooses its panel only
            // after the panel states and the flag are set.
            go.SetActive(false);
            go.transform.SetParent(parent);
            var screen = go.AddComponent<ShopMenuHandler>();
            screen.casino = new GameObject("Casino");
            screen.casino.transform.SetParent(go.transform);
            screen.shop = new GameObject("Shop");
            screen.shop.transform.SetParent(go.transform);
            screen.showShopButton = new GameObject("ShowShop", typeof(Button)).GetComponent<Button>();
            screen.showCasinoButton = new GameObject("ShowCasino", typeof(Button)).GetComponent<Button>();
            screen.showShopButton.transform.SetParent(go.transform);
            screen.showCasinoButton.transform.SetParent(go.transform);
            return screen;
        }

        [Theory]
        [InlineData(false, true, false)]
        [InlineData(false, false, true)]
        [InlineData(true, true, true)]
        public void TheShopScreenOpensOnTheShopUnlessThePrizeMachineIsAskedForOrWasLeftOpen(bool prizeAskedFor, bool shopLeftOpen, bool casinoShown)
        {
            using (var run = new GameRun())
            {
                var root = new GameObject("Menu");
                ShopMenuHandler screen = ShopScreen(root.transform);
                // The rows cover a shop left open (stays on the shop), the prize machine left open
                // (stays there) and a request for the prize machine (wins over an open shop).
                screen.shop.SetActive(shopLeftOpen);
                screen.casino.SetActive(!shopLeftOpen);
                run.Game.showPrizeInsteadOfShop = prizeAskedFor;

                screen.gameObject.SetActive(true);

                Assert.Equal(casinoShown, screen.casino.activeSelf);
                Assert.Equal(!casinoShown, screen.shop.activeSelf);
                Assert.Equal(casinoShown, screen.showShopButton.interactable);
                Assert.Equal(!casinoShown, screen.showCasinoButton.interactable);
                // The request flag is cleared once the screen has used it, so it does not carry
                // over to the next opening.
                Assert.False(run.Game.showPrizeInsteadOfShop);
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void TheShopScreenStartsTheBasketballPackOfferWhichTheShopThenShows()
        {
            using (var run = new GameRun())
            {
                run.Frames(1);
                run.Game.matchSettings = new GameManager.MatchSettings();   // as the scene holds it
                var root = new GameObject("Menu");
                // The root stays inactive until every component below is wired, so all of them
                // activate together when it is switched on.
                root.SetActive(false);
                var screen = new GameObject("IAPShopMenu", typeof(RectTransform));
                screen.transform.SetParent(root.transform);
                var top = new GameObject("AnimateFromTop", typeof(RectTransform));
                top.transform.SetParent(screen.transform);
                // Starts the AnimateFromTop container away from zero; the drone placed in it is
                // expected at local zero regardless.
                top.transform.localPosition = new Vector3(0, 400, 0);
                // The casino drone the screen fetches from the drone handler beside it.
                var drones = screen.AddComponent<DroneMenuHandler>();
                var layout = new GameObject("Layout");
                layout.transform.SetParent(root.transform);
                new GameObject("Slot", typeof(RectTransform)).transform.SetParent(layout.transform);
                // One layout with a single Slot child for the drone handler to use.
                drones.layouts = new[] { layout };
                drones.prefabCasinoDrone = new GameObject("CasinoDrone", typeof(RectTransform), typeof(DroneMenuItem));
                drones.prefabCasinoDrone.SetActive(false);
                drones.prefabCasinoDrone.transform.SetParent(root.transform);
                screen.AddComponent<MainIAPMenu>();
                IAPShopMenu shop = Shop(screen.transform);
                // Activating the root starts both pack offers: their start dates are set to now
                // and the basketball pack promo is recorded as a seen guide item.
                root.SetActive(true);

                Serializer.PlayerDataObject data = run.Game.PlayerData;
                // Less than a minute covers the time the test itself takes between activation and
                // this check.
                Assert.True((DateTime.Now - data.basketballPackStartDate).TotalMinutes < 1);
                Assert.True((DateTime.Now - data.starterPackStartDate).TotalMinutes < 1);
                Assert.Contains("basketball_pack_promo", data.seenGuideItems);

                // WillEnterMenu puts an active casino drone as the first child of AnimateFromTop
                // at local zero.
                screen.GetComponent<MainIAPMenu>().WillEnterMenu();
                Transform drone = screen.transform.Find("AnimateFromTop").GetChild(0);
                Assert.True(drone.gameObject.activeInHierarchy);
                Assert.NotNull(drone.GetComponent<DroneMenuItem>());
                Assert.Equal(Vector3.zero, drone.localPosition);

                shop.gameObject.SetActive(true);
                // With the basketball offer started, the shop lists the basketball pack first;
                // StartsWith allows for a suffix on the item's name.
                Assert.StartsWith("BasketballPack", Item(shop, 0).name);
                Object.DestroyImmediate(root);
            }
        }
    }
}
