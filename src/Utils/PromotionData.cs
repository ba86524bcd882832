/*
 * Defines a static table of promotion items. Each item is built by a setup lambda that sets its
 * id, text keys, priority, timing limits, optional button and show hooks, and a canShow predicate.
 * The predicates read GameManager state when they are called, not when the table is built. The
 * referral-reward item needs gamePhase equal to RefferalFriendFounded. The what's-new,
 * new-challenge and Everyplay items need a later phase, so none of those three can pass together
 * with it.
 */
using System;
using System.Collections.Generic;

namespace Utils {
	public class PromotionData {
		public static PromotionItem[] PromotionItems = new PromotionItem[] {
			//Referral reward
			PromotionItem.ItemWithAction((PromotionItem i) => {
				i.id = (byte)PromotionItem.Index.CongratulationsTakeTickets;
				i.textKeys = new string[] { "congratulations_take_tickets" };

				i.canShow = () => {
					// Shown only in the referral-reward phase, and it cannot be dismissed.
					return GameManager.Instance.PlayerData.gamePhase == (int)Utils.GamePhase.RefferalFriendFounded; 
				};
					i.dismissable = false;
				i.priority = 10000;
			}),

			//What's new
			PromotionItem.ItemWithAction((PromotionItem i) => {
				string imagePath = "promotionitem-0";
				i.id = (byte)PromotionItem.Index.CheckOutWhatsNew;
				i.textKeys = new string[] { "check_out_whats_new" };
				i.btn1TextKey = "click_to_watch";
				i.priority = 10000;

				i.canShow = () => { 
					return GameManager.Instance.ShouldShowWhatsNewVideo() && GameManager.Instance.PlayerData.gamePhase > (int)Utils.GamePhase.RefferalFriendFounded; 
				};
			}),
			//Waiting for new koth
			PromotionItem.ItemWithAction((PromotionItem i) => {
				i.id = (byte)PromotionItem.Index.WaitingForNewKoth;
				i.minShowDelay = 0;
				i.minTimeBetweenShows = 30f;
				i.textKeys = new string [] {"next_challenge_is_open"};
                
				// True once the player is no longer waiting for a new level, past the referral
				// phase. It can be re-shown after 30, against 1800 (30 * 60) for the Facebook
				// item.
				i.canShow = () => {
					return GameManager.Instance.PlayerData.waitingForNewLevel == false 
						&& GameManager.Instance.PlayerData.gamePhase > (int)Utils.GamePhase.RefferalFriendFounded; 
				};

				i.dismissable = false;
				i.priority = 10000;
			}),

			//FB-like reward
			PromotionItem.ItemWithAction((PromotionItem i) => {
				i.id = (byte)PromotionItem.Index.LikeOnFacebook;
				i.textKeys = new string[] {"like_us_on_facebook"};
				i.priority = 85;
				i.minShowDelay = 2;
				i.minTimeBetweenShows = 30 * 60;

				// Offered until the Facebook-like reward has been reclaimed.
				i.canShow = () => { 
					return GameManager.Instance.PlayerData.fbLikeRewardReclaimed == false;
				};
			}),
			//Spend coins to win new content
			PromotionItem.ItemWithAction((PromotionItem i) => {
				i.id = (byte)PromotionItem.Index.SoendCoinsToWinNewContent;
				i.minTimeBetweenShows = 0f;
				i.textKeys = new string[] { "spend_coins_to_win_new_content" };
				i.priority = 90;
				i.minTimeBetweenShows = 60;
				i.btn1TextKey = "";
				// The button moves the current menu to the Casino screen.
				i.btn1Delegate = (IMenuScreen menu) =>  {
					menu.TransitionToNextScreen(Menus.Casino);
				};
				
				// True with at least 300 coins and more locked than open items. The open count is
				// open cars plus open levels. The locked sum adds slot-locked cars and the
				// slot-locked level query twice. For example, 2 open cars and 3 open levels give
				// 5, and 4 locked cars with 2 locked levels give 4 + 2 + 2 = 8, so the result is
				// true.
				i.canShow = () =>  {
					var gameManager = GameManager.Instance;
					var playerData = gameManager.PlayerData;

					var carsOpenByCoins = playerData.openCarIds.Count;
					var levelsOpenByCoins = playerData.openLevelIds.Count;

					var carsLockedBySlots = gameManager.GetLockedItems(ItemType.Car, UnlockedBy.SlotMachine).Count;
					var levelsLockedBySlots = gameManager.GetLockedItems(ItemType.Level, UnlockedBy.SlotMachine).Count;

					var totalLockedBySlots = carsOpenByCoins + levelsOpenByCoins;
					var totalNumberOfLockedItems = carsLockedBySlots + levelsLockedBySlots + gameManager.GetLockedItems(ItemType.Level, UnlockedBy.SlotMachine).Count;

					if (playerData.coins >= 300 && totalLockedBySlots < totalNumberOfLockedItems) {
						return true;
					}

					return false;
				};

			}),
			
			//upgrade vehicles
			PromotionItem.ItemWithAction((PromotionItem i) => {
				i.id = (byte)PromotionItem.Index.UpgradeCharacters;
				i.textKeys = new string [] { "upgrade_vehicles_help_text" };
				i.priority = 95;
				// Sums the upgrade points across all characters and needs 16 or more. An empty
				// dictionary gives 0, so the item is not shown.
				i.canShow = () =>  {
					int totalUpgradePoints = 0;
					foreach(int i2 in GameManager.Instance.PlayerData.characterUpgradePoints.Values) {
						totalUpgradePoints += i2;
					}

					return totalUpgradePoints > 15;
				};
			}),
			
			// Cross-promo
			PromotionItem.ItemWithAction((PromotionItem i) => {
				string imagePath = "promotionitem-5";
				i.id = (byte)PromotionItem.Index.DriveAhead;
				i.textKeys = new string[] { "play_drive_ahead_and_smash_some_helmets" };
				i.minIndex = 3;
				i.minShowDelay = 6;
				i.btn1TextKey = "check_out";

				i.priority = 100;
				// Shown only while GameManager allows the DriveAhead campaign. It also has the
				// highest priority among the non-10000 items.
				i.canShow = () => { 
					return GameManager.Instance.ShouldShowCampaign("DriveAhead");
				};

				// Reports a Crosspromo analytics event tagged DriveAhead, with MainMenuBobbleHead
				// set to Shown.
				i.onShow = () => {
					AnalyticsController.Event("Crosspromo", new string[] {"DriveAhead"}, new Dictionary<string, string> { { "MainMenuBobbleHead", "Shown"}});
				};
			}),

			//Youtube video
			PromotionItem.ItemWithAction((PromotionItem i) => {
				string imagePath = "promotionitem-6";
				i.id = (byte)PromotionItem.Index.YoutubeVideo;
				i.textKeys = new string[] { "check_out_this_video" };
				i.btn1TextKey = "click_to_watch";
				i.priority = 87;
				
				i.canShow = () => { 
					return GameManager.Instance.ShouldShowYoutubeVideo();
				};
			}),

			PromotionItem.ItemWithAction((PromotionItem i) => {
				string imagePath = "promotionitem-7";
				i.id = (byte)PromotionItem.Index.EveryplayVideo;
				i.textKeys = new string[] { "checkout_this_everyplay_video" };
				i.btn1TextKey = "click_to_watch";
				i.priority = 10000;
				
				i.canShow = () => { 
					// Same phase gate as the what's-new and new-challenge items.
					return GameManager.Instance.ShouldShowEveryplayVideo() && GameManager.Instance.PlayerData.gamePhase > (int)Utils.GamePhase.RefferalFriendFounded; 
				};
			}),

		};
	}
}
