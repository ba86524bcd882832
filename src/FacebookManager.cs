/*
 * Wraps the Facebook Unity SDK as a singleton: it initializes the SDK and logs the player in, then
 * GetAccessData fetches the user id, name, picture, pending app requests and friends' scores.
 * Scores travel as one packed integer (CodeStars/DecodeStars), and each friend's entry is aged to
 * the current season before it goes into Friends. App requests marked "ticket" become gift
 * senders, are merged with counts saved in PlayerData, saved, and then deleted on the server.
 * Outgoing tickets are limited to one per friend per day. Several replies land in shared fields
 * that coroutines poll with a timeout, so those lookups run one at a time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;

public class FacebookManager : SingletonBase<FacebookManager> {
	private string _name = string.Empty;
	public Sprite ProfilePicture;
	private string _friendName = string.Empty;
	private LoginDelegate delLogin;
	public List<Friend> Friends;
	private string _userId = "-";
	private ScoreDelegate del1 = null;
	private FriendLoaded delFriend = null;
	private SearchResult delSearch = null;

	/// <summary>
	/// Reads the SDK session on every access instead of caching it.
	/// </summary>
	public bool isLoggedIn {
		get {
			return FB.IsLoggedIn;
		}
	}

	//removes all the data that may be exist
	public void LogoutQuery() {
		FB.LogOut();
		if(Friends != null) { Friends.Clear(); }
		Friends = null;
		ProfilePicture = null;

		_name = string.Empty;
		gotImageFromFacebook = false;

		// The picture flag and all pending callbacks are reset along with the cached data, so the
		// next session starts with none of them set.
		del1 = null;
		delFriend = null;
		delPicture = null;
		delSearch = null;


		SingletonBase<AnalyticsManager>.instance.LogEventFacebook(AnalyticsManager.SportsFacebookEvents.Logout);
	}

	public void LoginWithPublish() {
		if (!FB.IsInitialized) {
			FB.Init(LoginNow,OnHideUnity);
		}
		else {
			LoginNow ();
		}	
	}
	/// <summary>
	/// All three login entry points initialize the SDK first when needed, passing LoginNow as the
	/// init callback so the login follows init. This one also stores a delegate that AuthCallback
	/// calls once with the outcome.
	/// </summary>
	public void LoginWithCallback(LoginDelegate del) {
		delLogin = del;
		if (!FB.IsInitialized) {
			FB.Init(LoginNow,OnHideUnity);
		}
		else {
			LoginNow ();
		}	
	}

	public void Login() {
		if (!FB.IsInitialized) {
			FB.Init(LoginNow,OnHideUnity);
		}
		else {
			LoginNow ();
		}	
		
	}

	private void LoginNowWithPublish() {
		loginCancelled = false;
		var permissions = new List<string>() { "publish_actions" };
		FB.LogInWithPublishPermissions(permissions, AuthCallback);
	}

	private void LoginNow() {
		// loginCancelled is cleared for each attempt and set again by AuthCallback when no session
		// opens.
		loginCancelled = false;
		var permissions = new List<string>() { "publish_actions" };
		FB.LogInWithPublishPermissions (permissions, AuthCallback);
	}

	//get the score first you have to wait for the GetScore callback
	public void GetScores(ScoreDelegate del = null, FriendLoaded del2 = null) {

		// There are three cases. A cached Friends list runs the callback at once. A callback with
		// no cached list is kept in del1, and GetScoresNow runs it when a load finishes. With no
		// callback, the score query starts. delFriend is replaced on every call.
		delFriend = del2;

		if(Friends != null && del != null) {
			del.Invoke();
			del1 = null;
			return;
		}

		if(del != null) {
			del1 = del;
			return;
		}

		FB.API("/app/scores?fields=score,user.limit(30)", HttpMethod.GET, GetScoreDel);
	}

	private void GetScoreDel(IResult result) {
		// The reply is handled in a coroutine so that each friend's picture can be waited for
		// across frames.
		StartCoroutine(GetScoresNow(result));
	}

	private IEnumerator GetScoresNow(IResult result) {
		IDictionary<string,object> data = result.ResultDictionary;
		// A failed query reads as no friends' scores, so the callbacks still fire.
		List<object> scorelist = data != null && data.ContainsKey("data") ? (List<object>) data["data"] : new List<object>();
		// Friends is replaced at the start, so during a load it holds only the entries parsed so
		// far, and GetScores already treats it as cached.
		Friends = new List<Friend>();

		foreach(var ob in scorelist) {
			var entry = (Dictionary<string, object>) ob;
			var user = (Dictionary<string, object>) entry["user"];
			// The player's own score is skipped by comparing against the id stored by
			// GetAccessData.
			if(user["id"].ToString() == SingletonBase<FacebookManager>.Instance.UserId) {//if it's your own score
				continue;
			}
			int[] decodedScore = DecodeStars(int.Parse(entry["score"].ToString()));

			int oldStars = -1;
			//different score values check

			if(decodedScore == null) {
				// DecodeStars returns null for plain star counts that were never packed. Such a
				// value, e.g. 57, becomes 57 stars in the current season with rank 0.
				oldStars = int.Parse(entry["score"].ToString());

			}


			Friend f = null;
			if(decodedScore != null) {
				f = new Friend(user["name"].ToString(), decodedScore[0], decodedScore[1], decodedScore[2], user["id"].ToString());

			}
			else {
				f = new Friend(user["name"].ToString(), SingletonBase<LeagueManager>.instance.CurrentSeason, oldStars, 0, user["id"].ToString());
			}

			f.UpdateData(SingletonBase<LeagueManager>.instance.CurrentSeason);


			float timer = 0;
			// The picture reply sets shared fields, so they are reset before each request. The
			// loop waits at most about one second of frame time, after which the friend keeps a
			// null picture.
			imageFromFacebook = null;
			gotImageFromFacebook = false;
			FB.API(user["id"].ToString() + "/picture?type=square&height=201&width=201",  HttpMethod.GET, FbGetFriendPicture);
			while(!gotImageFromFacebook) {
				timer += Time.deltaTime;
				if(timer > 1) {
					break;
				}
				yield return null;
			}
			f.profilePicture = imageFromFacebook;

			Friends.Add(f);
			// delFriend receives each friend as soon as it is ready, while del1 runs only after
			// the whole list.
			if(delFriend != null) { delFriend.Invoke(f); }
			yield return null;
		}

		//callbacks
		if(del1 != null) {
			del1.Invoke();
		}
		// Both are cleared after the run, so each callback fires for a single load.
		del1 = null;
		delFriend = null;
	}

	private void AuthCallback (ILoginResult result) {
		// On success the account data is loaded and true is reported. Otherwise false is reported
		// and loginCancelled is set. delLogin is cleared afterwards so it runs once.
		if (FB.IsLoggedIn) {

			GetAccessData();
			if(delLogin != null) { delLogin(true); }
		} else {
			if(delLogin != null) { delLogin(false); }
			Debug.Log("User cancelled login");
			loginCancelled = true;
		}
		delLogin = null;
	}

	/// <summary>
	/// One row per sender, holding how many tickets are counted for them.
	/// </summary>
	public class GiftTicketSender {
		public string senderName;
		public string senderId;
		public int amount;
		public Sprite SenderPicture;
		public GiftTicketSender(string name, string id, int amount, Sprite sprite) {
			this.senderName = name;
			this.senderId = id;
			this.amount = amount;
			this.SenderPicture = sprite;
		}
	}
	private void FbGetName(IGraphResult result) {
		if(result.ResultDictionary != null) {
			_name = result.ResultDictionary["name"].ToString();
		}
	}

	private void FbGetPicture(IGraphResult result) {
		if(result.Texture != null) {
			// The 201-pixel square rect matches the size asked for in the request. A missing
			// texture leaves the previous picture in place.
			ProfilePicture = Sprite.Create(result.Texture, new Rect(0,0,201,201), new Vector2());
		}
	}

	private bool gotImageFromFacebook = false;
	private Sprite imageFromFacebook;
	private void FbGetFriendPicture(IGraphResult result) {
		// Set even when no texture came back, so the wait in GetScoresNow ends on any reply.
		gotImageFromFacebook = true;

		if(result.Texture != null) {
			imageFromFacebook = Sprite.Create(result.Texture, new Rect(0,0,201,201), new Vector2());
		}
	}

	private void FbGetFriendName(IGraphResult result) {
		if(result.ResultDictionary != null && result.Error == null) {
			_friendName = result.ResultDictionary["name"].ToString();
		}
		else {
			// "0" marks a failed lookup, and GetTicketsCallBack skips that sender. string.Empty
			// means no reply has arrived yet.
			_friendName = "0";
		}
	}

	Sprite profilePictureForSender;
	private void FbGetSenderPicture(IGraphResult result) {
		// With no texture the field stays null, so the waiting loop runs to its two-second limit
		// and the default portrait is used.
		if(result.Texture != null) {
			profilePictureForSender = Sprite.Create(result.Texture, new Rect(0,0,201,201), new Vector2());
		}
	}

	public List<GiftTicketSender> giftsenders = null;

	public bool loginCancelled = false;

	protected override void OnAwake() {
		base.OnAwake();
		// Initializes with InitCallback, or, if the SDK is already initialized, only logs the app
		// activation.
		if (!FB.IsInitialized) {
			FB.Init (this.InitCallback, this.OnHideUnity);
		}
		else {
			FB.ActivateApp();
		}
	}

	public string Name {
		get {
			return _name;
		}
	}

	public string UserId {
		get {
			return _userId;
		}
	}

	private void GetAccessData() {
		// Runs after each successful login, and after an init that finds a live session. The
		// stored user id is what GetScoresNow uses to skip the player's own score. The four
		// requests fill _name, ProfilePicture, the gift list and Friends as their replies arrive.
		AccessToken aToken = AccessToken.CurrentAccessToken;
		Debug.Log(aToken.UserId);
		this._userId = aToken.UserId;
		foreach(string s in aToken.Permissions) {
			Debug.Log(s);
		}


		FB.API("me", HttpMethod.GET, FbGetName);
		FB.API("me/picture?type=square&height=201&width=201", HttpMethod.GET, FbGetPicture);
		FB.API("/me/apprequests", HttpMethod.GET, StartParsingGifts);

		GetScores();
	}
	private void InitCallback() {
		if (FB.IsInitialized) {
			FB.ActivateApp();
			if(FB.IsLoggedIn) {
				GetAccessData();
			}
		} else {
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	/// <summary>
	/// Pauses game time while the SDK's UI hides the game and resumes it when the game is shown
	/// again.
	/// </summary>
	private void OnHideUnity(bool isGameShown) {
		if (!isGameShown) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}

	public void PostScore() {
		var dict = new Dictionary<string, string>();
		// The posted score is the packed value from GetCodedStars, which DecodeStars on other
		// players' devices turns back into season, stars and rank.
		dict["score"] = SingletonBase<FacebookManager>.Instance.GetCodedStars().ToString();

		FB.API("/me/scores", HttpMethod.POST, delegate(IGraphResult result) {
			Debug.Log("Score Submitted successful"+result.RawResult);
		}, dict);
	}

	//we code current season, current stars and last season rank
	//we store the data like this 1+SSS+SSS+R 10320004 -> Season 032, 000 stars, rank 4
	public int GetCodedStars() {
		int currentSeason = SingletonBase<LeagueManager>.instance.CurrentSeason;
		int currentStars = SingletonBase<GameManager>.instance.PlayerData.currentLeagueStars;
		// The rank is derived from the stars earned in the previous season.
		int rankLastSeason = SingletonBase<LeagueManager>.instance.GetRank(SingletonBase<LeagueManager>.instance.starsEarnedLastSeason);

		return CodeStars(currentSeason  , currentStars  , rankLastSeason);


	}

	/// <summary>
	/// Example: season 32, 5 stars, rank 4 gives "032" + "005" + "4" → 10320054. Seasons above 999
	/// lose 999 (1032 → 33). Star counts longer than three digits become 999. The two prepends pad
	/// each part to three digits.
	/// </summary>
	public int CodeStars(int currentSeason, int currentSeasonStars, int lastSeasonRank) {

		//coding season
		string season = currentSeason.ToString();
		string currentStars = currentSeasonStars.ToString();
		if(season.Length > 3 && currentSeason > 999) {
			currentSeason -= 999;
			season = currentSeason.ToString();
		}
			
		if(season.Length < 3) {
			season = "0" + season;
		}
		if(season.Length < 3) {
			season = "0" + season;
		}
		if(currentStars.Length < 3) {
			currentStars = "0" + currentStars;
		}
		if(currentStars.Length < 3) {
			currentStars = "0" + currentStars;
		}
		if(currentStars.Length > 3) {
			currentStars = "999";
		}
		// The leading 1 keeps the season's leading zeros from being dropped by int.Parse.
		string code = "1" + season + currentStars + lastSeasonRank;
		return int.Parse(code);
	}

	public int[] DecodeStars(int codedStars) {
		// Reverses CodeStars: 10320054 → {32, 5, 4}. Any value that is not eight digits starting
		// with 1 yields null.
		string stringCode = codedStars.ToString();
		if(stringCode.Substring(0,1) != "1" || stringCode.Length != 8) {
			Debug.Log("Wrong coded values");
			return null;
		}
		string season = stringCode.Substring(1,3);
		string stars = stringCode.Substring(4,3);
		string lastRank = stringCode[7] + "";

		return new int[3] {int.Parse(season), int.Parse(stars), int.Parse(lastRank)};

	}

	public delegate void ScoreDelegate();
	public delegate void LoginDelegate(bool success);
	public delegate void SearchResult(List<object> list);
	public delegate void FriendLoaded(Friend friend);
	public delegate void profilePicture(Sprite sprite);
	public void GetInvitableFriends(SearchResult searchDel) {
		// StartFriendParsing passes null to this callback when the reply has no dictionary.
		delSearch = searchDel;
		FB.API("/me/friends", HttpMethod.GET, this.StartFriendParsing);

	}
	public void GetProfilePicture(string id, profilePicture del) {
		// Each reply is handed to the callback of its own request.
		FB.API(id + "/picture?type=square&height=201&width=201", HttpMethod.GET, delegate(IGraphResult result) { delPicture = del; GotPicture(result); });
	}

	profilePicture delPicture = null;
	private void GotPicture(IGraphResult result) {
		// The callback runs only when a texture arrived, and it is cleared afterwards either way.
		if(result.Texture != null) {
			delPicture(Sprite.Create(result.Texture, new Rect(0,0,201,201), new Vector2()));

		}
		delPicture = null;
	}

	private void StartFriendParsing(IResult result) {
		if(result.ResultDictionary != null) {
			StartCoroutine(InvitableFriendsCallback(result));
		}
		else {
			if(delSearch != null) { delSearch.Invoke(null); }
		}
	}
	/// <summary>
	/// Holds one friend's season, stars and last rank as decoded from their score, plus the picture
	/// loaded for them.
	/// </summary>
	public class Friend {
		public string Name = string.Empty;
		public int CurrentSeason = -1;
		public int CurrentStars = -1;
		public int LastRank = -1;
		public string id = string.Empty;
		public Sprite profilePicture = null;

		public Friend(string name, int season, int stars, int rank, string id) {
			this.Name = name;
			this.CurrentSeason = season;
			this.CurrentStars = stars;
			this.LastRank = rank;
			this.id = id;
		}
		public void UpdateData(int actualSeason) {
			// A season ahead of the current one is clamped to the previous season. An entry from
			// the current season is left as it is.
			if(CurrentSeason > actualSeason) {
				Debug.Log("FACEBOOK SEASON ERROR");
				CurrentSeason = actualSeason - 1;
			}
			if(CurrentSeason == actualSeason) {
				return;

			}

			// Example: current season 10 and friend's season 8 give timeRank 1. If GetRank returns
			// 5, the rank becomes 4 and the stars become RankMinStars[3]. A rank of 0 or below
			// resets both the rank and the stars to 0.
			int timeRank = (actualSeason - 1) - CurrentSeason;
			int lastRank = SingletonBase<LeagueManager>.instance.GetRank(CurrentStars);
			lastRank -= timeRank;
			if(lastRank <= 0) {
				lastRank = 0;
				CurrentStars = 0;
			}
			else {
				CurrentStars = SingletonBase<LeagueManager>.instance.RankMinStars[lastRank - 1];
			}

			LastRank = lastRank;


		}
	}
	private IEnumerator InvitableFriendsCallback (IResult result) {
		IDictionary<string,object> data = result.ResultDictionary;
		List<object> friendList = (List<object>) data["data"];
		List<string> friendIDs = new List<string>();



		// Friend ids already present in Friends, taken from the score list, are removed from the
		// reply. Each pass removes one per frame and rescans until none is left, and only the rest
		// is passed to delSearch.
		foreach(Friend f in Friends ?? new List<Friend>()) {
			friendIDs.Add(f.id);
		}
		bool foundFriend = true;
		object obToRemove = null;
		while(foundFriend) {
			foundFriend = false;
			foreach(var ob in friendList) {
				var entry = (Dictionary<string, object>) ob;

				if(friendIDs.Contains(entry["id"].ToString())) {
					foundFriend = true;
					obToRemove = ob;
					break;
				}
			}
			if(foundFriend) {
				friendList.Remove(obToRemove);
			}
			yield return null;
		}

		if(delSearch != null) { delSearch.Invoke(friendList); }
	}

	bool isParsingGifts = false;

	private void StartParsingGifts(IGraphResult result) {
		// Ignores a new reply while a previous one is still being parsed.
		if(isParsingGifts) {return;}

		isParsingGifts = true;
		StartCoroutine(GetTicketsCallBack(result));
	}


	private IEnumerator GetTicketsCallBack (IGraphResult result) {



		if(result != null && result.ResultDictionary != null && result.Error == null) {

			IDictionary<string,object> data = result.ResultDictionary;
			List<object> scorelist = (List<object>) data["data"];

			// Saved counts are moved aside here. Senders merged below are removed from the copy,
			// leftovers are looked up by id, and the copy is then refilled from newGiftSenders and
			// stored back.
			var giftsGottenTemp = SingletonBase<GameManager>.instance.PlayerData.giftsGotten;
			SingletonBase<GameManager>.instance.PlayerData.giftsGotten = new Utils.SerializableDictionary<string,int>();
			var newGiftSenders = new List<GiftTicketSender>();



			List<string> requests = new List<string>();

			if(SingletonBase<GameManager>.instance.PlayerData.newLastTicketGot == null) {
				SingletonBase<GameManager>.instance.PlayerData.newLastTicketGot = new Utils.SerializableDictionary<string, string>();
			}
			foreach(var ob in scorelist) {
				var entry = (Dictionary<string, object>) ob;
				// Every request id, ticket or not, is queued for deletion after the game is saved.
				requests.Add(entry["id"].ToString());
				var fromOb = (Dictionary<string, object>) entry["from"];
				string fromId = fromOb["id"].ToString();

				bool foundSender = false;
				// Further requests from a sender already added raise that sender's amount instead
				// of adding a row.
				foreach(GiftTicketSender sender in newGiftSenders) {
					if(sender.senderId == fromId) {
						sender.amount += 1;
						foundSender = true;
						break;
					}
				}

				if(foundSender) {continue;}




				string fromName = fromOb["name"].ToString();
				DateTime dt = Convert.ToDateTime(entry["created_time"].ToString());
				// Only "ticket" requests count. A sender whose stored time is less than a day
				// before this request is skipped, and a sender seen for the first time has the
				// request time recorded.
				if(entry.ContainsKey("data") && entry["data"].ToString() == "ticket") {
					if(SingletonBase<GameManager>.instance.PlayerData.newLastTicketGot.ContainsKey(fromId)) {
						if((dt - Convert.ToDateTime(SingletonBase<GameManager>.instance.PlayerData.newLastTicketGot[fromId])).TotalDays < 1) {
							continue;
						}
					}
					else {
						SingletonBase<GameManager>.instance.PlayerData.newLastTicketGot[fromId] = dt.ToString();
					}
					FB.API(fromId  + "/picture?type=square&height=201&width=201", HttpMethod.GET , FbGetSenderPicture);

					// Waits up to two seconds of frame time for FbGetSenderPicture, falling back
					// to a default portrait. The field is reset to null after use so the next wait
					// starts empty.
					float time = 2;
					while(profilePictureForSender == null) {
						time -= Time.deltaTime;
						if(time <= 0) { break;}
						yield return null;
					}
					if(profilePictureForSender == null) {
						profilePictureForSender = SingletonBase<AssetManager>.instance.GetSprite("Character Portraits/character_portrait_5_blue");
					}

					GiftTicketSender giftSender = new GiftTicketSender(fromName, fromId, 1, profilePictureForSender);

					string oldSender = string.Empty;
					foreach(string id in giftsGottenTemp.Keys) {
						if(id == fromId) {
							giftSender.amount += giftsGottenTemp[id];
							oldSender = id;
							break;
						}
					}
					if(oldSender.Length > 0) {
						giftsGottenTemp.Remove(oldSender);
					}
					newGiftSenders.Add(giftSender);
					profilePictureForSender = null;
				}
			}

			// Saved senders with no new ticket keep their saved count. Their name is looked up
			// first, and a failed lookup drops them.
			if(giftsGottenTemp.Count > 0) {
				foreach(string id in giftsGottenTemp.Keys) {
					_friendName = string.Empty;
					FB.API(id + "/", HttpMethod.GET, FbGetFriendName);
					float time = 2;
					while(_friendName == string.Empty) {
						time -= Time.deltaTime;
						if(time <= 0) { break;}
						yield return null;
					}
					if(_friendName == "0") {
						continue;
					}


					FB.API(id  + "/picture?type=square&height=201&width=201", HttpMethod.GET, FbGetSenderPicture);

					time = 2;
					while(profilePictureForSender == null) {
						time -= Time.deltaTime;
						if(time <= 0) { break;}
						yield return null;
					}
					if(profilePictureForSender == null) {
						profilePictureForSender = SingletonBase<AssetManager>.instance.GetSprite("Character Portraits/character_portrait_5_blue");
					}

					GiftTicketSender giftSender = new GiftTicketSender(_friendName, id, giftsGottenTemp[id], profilePictureForSender);

					newGiftSenders.Add(giftSender);
					profilePictureForSender = null;
				}
			}

			// giftsGotten is rebuilt with one entry per sender and saved before the delete
			// requests are sent.
			giftsGottenTemp.Clear();
			foreach(GiftTicketSender sender in newGiftSenders) {
				giftsGottenTemp.Add(sender.senderId, sender.amount);
			}
			SingletonBase<GameManager>.instance.PlayerData.giftsGotten = giftsGottenTemp;

			giftsenders = newGiftSenders;


			SingletonBase<GameManager>.instance.SaveGame();

			foreach(string s in requests) {
				FB.API(s, HttpMethod.DELETE, DeleteResult);
			}
		}
		// Reset also when the query failed, so later gift updates are parsed.
		isParsingGifts = false;
	}

	public void UpdateFriendList() {
		// Refetches app requests only while logged in. StartParsingGifts ignores the reply if a
		// parse is still running.
		if(isLoggedIn) {
			FB.API("/me/apprequests", HttpMethod.GET, StartParsingGifts);
		}
	}

	public delegate void FacebookRequestDelegate(bool result);
	FacebookRequestDelegate frd = null;
	public void SendTicket(string id, FacebookRequestDelegate frd) {
		// frd is stored for CallBack. A recipient who is still blocked gets false at once, and an
		// empty id sends nothing.
		this.frd = frd;
		if(id != string.Empty) {
			if(!CanSendTicket(id)) {
				if(frd != null) { frd.Invoke(false); }
				this.frd = null;
				return;
			}
			List<string> fsL = new List<string>();
			fsL.Add(id);
			FB.AppRequest(SingletonBase<LocalizationManager>.instance.GetString("here_take_this_gift"), fsL , null,null, null, "ticket", SingletonBase<LocalizationManager>.instance.GetString("send_gift_to"), CallBack);
		}
	}
	private void DeleteResult(IGraphResult result) {
		if(result != null) {
			Debug.Log(result.ToString());
		}
	}

	public bool CanSendTicket(string id) {
		if(SingletonBase<GameManager>.instance.PlayerData.newTicketsSent.ContainsKey(id)) {
			DateTime sentTime = Convert.ToDateTime(SingletonBase<GameManager>.instance.PlayerData.newTicketsSent[id]);
			// Uses server time. An entry at least a day old is removed, so the send is allowed and
			// CallBack stamps it again.
			if((SingletonBase<GameManager>.instance.GetServerTime() - sentTime).TotalDays >= 1) {
				SingletonBase<GameManager>.instance.PlayerData.newTicketsSent.Remove(id);
			}
			else {
				return false;
			}
		}
		return true;
	}

	private void CallBack(IAppRequestResult result) {
		// A cancelled or failed request is reported as failure and not counted; only the last
		// recipient id gets the send time stamp.
		bool sent = result != null && result.Error == null && !result.Cancelled;
		if(frd != null) { frd(sent); }
		frd = null;
		if(!sent) { return; }

		string toID = string.Empty;
		if(result != null && result.To != null) {
			foreach(string s in result.To) {
				toID = s;
			}
		}
		if(SingletonBase<GameManager>.instance.PlayerData.newTicketsSent.ContainsKey(toID)) {
			SingletonBase<GameManager>.instance.PlayerData.newTicketsSent[toID] = SingletonBase<GameManager>.instance.GetServerTime().ToString();
		}
		else {
			SingletonBase<GameManager>.instance.PlayerData.newTicketsSent.Add(toID, SingletonBase<GameManager>.instance.GetServerTime().ToString());
		}
		// Counts one per successful request, whatever the number of recipients.
		SingletonBase<GameManager>.instance.PlayerData.TicketsSent++;


	}

	public void SendTicketAll() {
		// Passes no recipient list and reuses CallBack, which reports to any frd still stored.
		FB.AppRequest("Come play this great game!", null, null,null, null, null, null, CallBack);
	}
}
