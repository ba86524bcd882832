/*
 * Describes one promotion entry: text keys, an optional video request, display rules and button
 * callbacks, usually built with ItemWithAction. When a video request is set, Preload creates a
 * "VideoQuery" GameObject with an EveryplayVideoFetcher and runs the request's QueryString. On
 * completion, VideoLoadComplete fills loadedVideo and removes that object. PromotionSeenData
 * records a view count, last index and last time shown.
 */
using System;
using UnityEngine;

namespace Utils
{
	public class PromotionItem
	{
		/// <summary>
		/// Item ids, which SportsBobbleHeadManager matches to pick each item's bubble and button
		/// (98 onboarding tickets, 100 what's new video, 101 mission, 102 Facebook, 103 casino,
		/// 104 upgrade, 105 cross-promo, 106 video, 107 Everyplay video). No item here uses 99.
		/// </summary>
		public enum Index
		{
			CongratulationsTakeTickets = 98,
			CheckOutWhatsNew = 100,
			WaitingForNewKoth,
			LikeOnFacebook,
			SoendCoinsToWinNewContent,
			UpgradeCharacters,
			DriveAhead,
			YoutubeVideo,
			EveryplayVideo
		}

		/// <summary>
		/// NonSerialized keeps the runtime GameObject out of serialized data.
		/// </summary>
		[NonSerialized]
		private GameObject _queryObject;
		public int id;

		//text settings
		public string[] textKeys;
		public string[] promotionItemDescriptionReplaceStrings;
		public float textTime;

		//video settings
		public ReplayVideoRequest video;
		public ReplayVideo loadedVideo;

		public Func<bool> canShow;
		public Action onShow;

		//rules
		public int minShowDelay = 2;
		public int priority = 100;
		public int maxViewCount;
		public int minIndex;
		public float minTimeBetweenShows;

		//button stuff
		public string btn1TextKey;
		public string btn2TextKey;
		public Action<IMenuScreen> btn1Delegate;
		public Action<IMenuScreen> btn2Delegate;
		public Action btn3Delegate;

		public bool dismissable;

		public static PromotionItem ItemWithAction(Action<PromotionItem> action)
		{
			var p = new PromotionItem();
			action (p);
			return p;
		}

		public void Preload()
		{
			if (video != null)
			{
				// Clears the previous result and tears down any fetch still running, so a late
				// callback from an old fetcher cannot overwrite the new one.
				loadedVideo = null;
				DestroyQueryObject();
				_queryObject = null;
				_queryObject = new GameObject("VideoQuery");
				var fetcher = _queryObject.AddComponent<EveryplayVideoFetcher>();
				fetcher.LoadComplete += VideoLoadComplete;
				fetcher.FetchVideoWithFullQuery(video.QueryString());
			}
		}

		private void VideoLoadComplete (EveryplayVideoFetcher fetcher)
		{
			// If either the texture or the id is missing, loadedVideo stays null.
			if (fetcher.Texture == null || fetcher.VideoId == null)
			{
				return;
			}

			loadedVideo = new ReplayVideo();
			loadedVideo.thumbImage = fetcher.Texture;
			loadedVideo.title = fetcher.Topic;
			loadedVideo.userName = fetcher.Username;
			loadedVideo.userId = fetcher.UserId;
			loadedVideo.videoId = fetcher.VideoId;
			// The URL is the Everyplay API videos path followed by the video id.
			loadedVideo.videoURL = "https://api.everyplay.com/videos/" + loadedVideo.videoId;
			DestroyQueryObject();
		}

		private void DestroyQueryObject()
		{
			if(_queryObject != null)
			{
				// Unsubscribes before destroying, so the fetcher's event holds no reference back
				// to this item.
				_queryObject.GetComponent<EveryplayVideoFetcher>().LoadComplete -= VideoLoadComplete;
				UnityEngine.Object.Destroy(_queryObject);
				_queryObject = null;
			}
		}

		public void OnShow()
		{
			// onShow is optional, so a null callback is skipped.
			if (onShow != null)
			{
				onShow();
			}
		}
	}

	[Serializable]
	public class PromotionSeenData
	{
		public int times;
		public int lastIndex;
		public DateTime lastDateTime;
	}
}
