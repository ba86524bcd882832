/*
 * These tests cover the rewarded ads through the shop's ad button, the ad network choice kept in
 * player data, and the ad-skip counter label. Each test wraps a GameRun in a using block, so the
 * game is torn down when the test ends, and it steps frames with run.Frames so that components'
 * start-up and per-frame code can run. The Vungle class reports no ad as available and never
 * raises onAdFinishedEvent, so the tests expect the ad button to stay off and the coins to stay
 * the same. Objects a test builds by hand are destroyed at its end.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The rewarded ads: AdsHelper and its networks against the ad stand-ins, where no ad is ever ready.</summary>
    public class AdsTests
    {
        [Fact]
        public void TheShopsAdButtonStaysOffAndItsClickRewardsNothing()
        {
            using (var run = new GameRun())
            {
                run.Frames(70);                           // past the shop's one-second click cooldown
                var root = new GameObject("Menu");
                var go = new GameObject("Shop");
                // The shop is kept inactive until every field below is set, because AddComponent
                // on an inactive object delays the component's Awake and OnEnable until
                // SetActive(true).
                go.SetActive(false);
                go.transform.SetParent(root.transform);
                var shop = go.AddComponent<IAPShopMenu>();
                var content = new GameObject("Content", typeof(RectTransform), typeof(HorizontalLayoutGroup));
                content.transform.SetParent(go.transform);
                shop.scrollViewContent = shop.contentRect = content.GetComponent<RectTransform>();
                shop.descriptionText = new GameObject("Description", typeof(Text)).GetComponent<Text>();
                shop.descriptionText.transform.SetParent(go.transform);
                // One item prefab serves as the template for the IAP, Facebook and ticket buttons
                // alike, and it is built under root so it is destroyed with it.
                shop.IapButtonPrefab = shop.FacebookButton = shop.TicketButton = ShopTests.ItemPrefab("Item", root.transform);
                go.SetActive(true);
                // The ad offer is taken as the first child of the scroll content, which the shop
                // fills when it is activated.
                Button adButton = shop.scrollViewContent.GetChild(0).Find("Button").GetComponent<Button>();
                Assert.False(adButton.interactable);
                int coins = run.Game.PlayerData.coins;

                // UnityEvent.Invoke calls the listeners even though the button is not
                // interactable, so this checks that the handler itself grants no coins.
                adButton.onClick.Invoke();
                run.Frames(2);

                Assert.False(adButton.interactable);
                Assert.Equal(coins, run.Game.PlayerData.coins);
                Object.DestroyImmediate(root);
            }
        }

        // The network asked first is drawn once (an id out of 1..4 is drawn again) and kept in the save.
        [Theory]
        [InlineData(0, false)]
        [InlineData(3, true)]
        [InlineData(5, false)]
        public void ThePreferredAdNetworkIsDrawnOnceAndKept(int savedId, bool kept)
        {
            using (var run = new GameRun())
            {
                // The saved id is set before the first frame. For savedId 3 the id must come back
                // as 3. For 0 and 5 only the 1 to 4 range is checked, because the redrawn value is
                // random.
                run.Game.PlayerData.adNetworkId = savedId;
                run.Frames(1);
                int id = run.Game.PlayerData.adNetworkId;
                Assert.InRange(id, 1, 4);
                if (kept) Assert.Equal(savedId, id);
                Assert.False(AdsHelper.Instance.IsAdReady());

                // After the restart, the first frame must yield the same id, which shows that the
                // drawn value is read from the save and not drawn again.
                run.Restart();
                run.Frames(1);
                Assert.Equal(id, run.Game.PlayerData.adNetworkId);
            }
        }

        [Fact]
        public void TheAdSkipLabelShowsTheSkipsLeft()
        {
            using (var run = new GameRun())
            {
                var go = new GameObject("AdSkip");
                var script = go.AddComponent<AdSkipScript>();
                script.SkipNumber = new GameObject("Number", typeof(Text)).GetComponent<Text>();
                script.SkipNumber.transform.SetParent(go.transform);
                run.Frames(1);
                // A new player starts with three skips. Setting skipWithAd to 0 and stepping a
                // frame shows that the label is re-read after start-up.
                Assert.Equal("3", script.SkipNumber.text);
                run.Game.PlayerData.skipWithAd = 0;
                run.Frames(1);
                Assert.Equal("0", script.SkipNumber.text);
                Object.DestroyImmediate(go);
            }
        }
    }
}
