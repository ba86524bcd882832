/*
 * Shows a mascot character in the menus with a speech bubble and a button. Setup asks the
 * promotion manager for the next promotion item; when one is available, it stores the item, builds
 * the bubble for it, and marks it consumed. SetupSpeechBubble chooses the bubble style, the button
 * with its click handler, and the text from the item's id. The handlers open menus, videos or a
 * store page, add tickets, or record which videos were shown and save the game. Other methods set
 * mission texts, toggle the bubble through the Animator "State" parameter, adjust the layout on
 * tablet resolution, and swap the character's sprites per level theme.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SportsBobbleHeadManager : MonoBehaviour {
	/// <summary>
	/// Root of the character's sprites; it is rescaled on tablets, highlighted during onboarding,
	/// and searched by SetClothes through the same child path.
	/// </summary>
	public GameObject Graphics;
	/// <summary>
	/// Every bubble style, button and text change is routed through this component.
	/// </summary>
	public SportsBobbleHeadBubble Bubble;
	public GameObject playMissionButton;
	public GameObject Bubbles;
	public GameObject Buttons;
	/// <summary>
	/// Promotion item taken by Setup and read by SetupSpeechBubble and the click handlers; it keeps
	/// the last item shown, because a failed Setup does not clear it.
	/// </summary>
	private Utils.PromotionItem pitem;
	/// <summary>
	/// Only acts on tablet resolution; on other screens the positions stay as set in the scene.
	/// </summary>
	public void SetupLayout(){
		if(SingletonBase<GameManager>.Instance.IsTabletResolution())
		{
			Bubbles.transform.localPosition = new Vector3(11,19,0);
			Buttons.transform.localPosition = new Vector3(78,-36,0);
			Graphics.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
			Graphics.transform.localPosition = new Vector3(75,-35,0);
		}
	}
	/// <summary>
	/// Same adjustment with other offsets for the bubbles and buttons; the graphics get the same
	/// scale and position as in SetupLayout.
	/// </summary>
	public void SetupLayoutChallengesView()
	{
		if(SingletonBase<GameManager>.Instance.IsTabletResolution())
		{
			Bubbles.transform.localPosition = new Vector3(20,11.5f,0);
			Buttons.transform.localPosition = new Vector3(87,-43.5f,0);
			Graphics.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
			Graphics.transform.localPosition = new Vector3(75,-35,0);
		}
	}
	/// <summary>
	/// Returns true only when an item was available and its bubble was built. The next item is
	/// prepared before the availability check, and it is read and shown before
	/// ConsumeNextPromotionItem is called.
	/// </summary>
	public bool Setup () {
		SingletonBase<GameManager>.Instance.PromotionManager.SetupNextPromotionItem();
		if(SingletonBase<GameManager>.Instance.PromotionManager.IsNextPromotionItemAvailable())
		{
			pitem = SingletonBase<GameManager>.Instance.PromotionManager.GetNextPromotionItem();
			SetupSpeechBubble();
			SingletonBase<GameManager>.Instance.PromotionManager.ConsumeNextPromotionItem();
			return true;
		}
		return false;
	}
	/// <summary>
	/// Child 0 of each reward bubble (the normal and the iPad variant) holds the title and child 1
	/// the description. An empty addToDesc keeps both as localized keys; any other value, null
	/// included, writes the description text directly, e.g. a desc resolving to "Win" with
	/// addToDesc " x3" shows "Win x3".
	/// </summary>
	public void SetMissionTexts(string title, string[] titleReplace, string desc, string[] descReplace, string addToDesc = "")
	{
		if(addToDesc == string.Empty){
			Bubble.GetComponent<SportsBobbleHeadBubble>().RewardBubble.transform.GetChild(0).GetComponent<LocalizedLabel>().SetKey(title, titleReplace);
			// A later call with addToDesc may have removed this label, so it is re-added before
			// its key is set.
			GetOrAddLabel(Bubble.GetComponent<SportsBobbleHeadBubble>().RewardBubble.transform.GetChild(1)).SetKey(desc, descReplace);
			Bubble.GetComponent<SportsBobbleHeadBubble>().RewardBubbleIpad.transform.GetChild(0).GetComponent<LocalizedLabel>().SetKey(title, titleReplace);
			GetOrAddLabel(Bubble.GetComponent<SportsBobbleHeadBubble>().RewardBubbleIpad.transform.GetChild(1)).SetKey(desc, descReplace);
		}
		else{
			Bubble.GetComponent<SportsBobbleHeadBubble>().RewardBubble.transform.GetChild(0).GetComponent<LocalizedLabel>().SetKey(title, titleReplace);
			Bubble.GetComponent<SportsBobbleHeadBubble>().RewardBubbleIpad.transform.GetChild(0).GetComponent<LocalizedLabel>().SetKey(title, titleReplace);
			// Unity destroys components at the end of the frame, so the label is still attached
			// while the text below is written.
			Object.Destroy(Bubble.GetComponent<SportsBobbleHeadBubble>().RewardBubble.transform.GetChild(1).GetComponent<LocalizedLabel>());
			Object.Destroy(Bubble.GetComponent<SportsBobbleHeadBubble>().RewardBubbleIpad.transform.GetChild(1).GetComponent<LocalizedLabel>());
			Bubble.GetComponent<SportsBobbleHeadBubble>().RewardBubble.transform.GetChild(1).GetComponent<Text>().text = SingletonBase<LocalizationManager>.Instance.GetString(desc) + addToDesc;
			Bubble.GetComponent<SportsBobbleHeadBubble>().RewardBubbleIpad.transform.GetChild(1).GetComponent<Text>().text = SingletonBase<LocalizationManager>.Instance.GetString(desc) + addToDesc;
		}
	}
	/// <summary>
	/// Returns the child's LocalizedLabel, adding one if it is absent.
	/// </summary>
	private LocalizedLabel GetOrAddLabel(Transform child)
	{
		LocalizedLabel label = child.GetComponent<LocalizedLabel>();
		if(label == null)
		{
			label = child.gameObject.AddComponent<LocalizedLabel>();
		}
		return label;
	}
	/// <summary>
	/// Returns the button the bubble prepared so callers can attach its click listener.
	/// </summary>
	public Button SetButton(SportsBobbleHeadBubble.BubbleButton type)
	{
		return Bubble.GetComponent<SportsBobbleHeadBubble>().SetupButtons(type);
	}
	public void SetBubble(SportsBobbleHeadBubble.SpeechBubble type){
		Bubble.GetComponent<SportsBobbleHeadBubble>().SetSpeechBubble(type);
	}
	
	public Button ActivateButton(SportsBobbleHeadBubble.BubbleButton type){
		return Bubble.GetComponent<SportsBobbleHeadBubble>().ActivateButton(type);
	}
	
	/// <summary>
	/// A value of 1 shows the bubble and sets the Animator state to 2; any other value hides it and
	/// sets state 0.
	/// </summary>
	public void ShowBubble(int show){
		Bubble.gameObject.SetActive(show==1);	
		if(show == 1){
			Bubble.gameObject.SetActive(true);
			SetState(2);
		}else{
			Bubble.gameObject.SetActive(false);
			SetState(0);
		}
		
		var menuhandler = GameObject.FindObjectOfType<MenuHandler>();
		if(menuhandler != null)
		{
			var mis = menuhandler.GetMenu(Utils.Menus.MissionSelection);
			var missionMenu = mis.GetComponent<MissionMenu>();
		}
	}
	
	/// <summary>
	/// Forwards to the mission selection menu, found through the first MenuHandler in the scene;
	/// this call needs that MenuHandler to exist.
	/// </summary>
	public void OnClickTrophy()
	{
		GameObject.FindObjectOfType<MenuHandler>().GetMenu(Utils.Menus.MissionSelection).GetComponent<MissionMenu>().OnClickTrophy();
	}
	
	/// <summary>
	/// Drives the "State" integer on the Animator attached to this same object.
	/// </summary>
	private void SetState(int state){
		GetComponent<Animator>().SetInteger("State",state);	
	}
	
	/// <summary>
	/// The bubble is left hidden here and appears only after ShowBubble(1). Each branch sets the
	/// style first, then the button (attaching its listener), then the text; any id without its own
	/// branch gets no button and the item's first text key.
	/// </summary>
	private void SetupSpeechBubble()
	{
		Bubble.gameObject.SetActive(false);
		if(pitem!= null)
		{
			// The button grants tickets, and the button, character and bubble are registered with
			// the onboarding overlay's highlight.
			if(pitem.id == 98)//98
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.Onboard);
				Button button = SetButton(SportsBobbleHeadBubble.BubbleButton.DailyChallenge);
				button.onClick.AddListener(OnClickAddTickets);
				SingletonBase<OnboardingBlackLayerV2>.Instance.AddToHighlight(button.gameObject);
				SingletonBase<OnboardingBlackLayerV2>.Instance.AddToHighlight(Graphics);
				SingletonBase<OnboardingBlackLayerV2>.Instance.AddToHighlight(Bubble.gameObject);
			}
			else if(pitem.id == 99)//99
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.CrossPromo);
				SetButton(SportsBobbleHeadBubble.BubbleButton.DailyChallenge).onClick.AddListener(()=>{OnClickMission();});
				Bubble.SetupText(pitem.textKeys[0], false);
			}
			else if(pitem.id == 100)//100
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.Normal);
				SetButton(SportsBobbleHeadBubble.BubbleButton.Out).onClick.AddListener(OnClickWhatsNewVideo);
				Bubble.SetupText(pitem.textKeys[0], false);
			}
			else if(pitem.id == 101)//101
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.Normal);
				SetButton(SportsBobbleHeadBubble.BubbleButton.DailyChallenge).onClick.AddListener(()=>{OnClickMission();});
				Bubble.SetupText(pitem.textKeys[0], false);
			}
			else if(pitem.id == 102)//102
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.Normal);
				SetButton(SportsBobbleHeadBubble.BubbleButton.Facebook).onClick.AddListener(()=>{GameObject.FindObjectOfType<MainMenu>().FacebookLikeClicked();});
				Bubble.SetupText(pitem.textKeys[0], false);
			}
			else if(pitem.id == 103)//103
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.Normal);
				// Sets showPrizeInsteadOfShop before opening sidebar entry 6, so the flag is
				// already in place when that entry handles the click.
				SetButton(SportsBobbleHeadBubble.BubbleButton.Casino).onClick.AddListener(()=>{SingletonBase<GameManager>.Instance.showPrizeInsteadOfShop = true; GameObject.FindObjectOfType<MenuHandler>().Sidebar.GetComponent<SidebarScript>().OnClick(6);});
				Bubble.SetupText(pitem.textKeys[0], false);

			}
			else if(pitem.id == 104)//104
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.Normal);
				SetButton(SportsBobbleHeadBubble.BubbleButton.Upgrade).onClick.AddListener(()=>{GameObject.FindObjectOfType<MenuHandler>().Sidebar.GetComponent<SidebarScript>().OnClick(13);});
				Bubble.SetupText(pitem.textKeys[0], false);
			}
			else if(pitem.id == 105)//105
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.CrossPromo);
				SetButton(SportsBobbleHeadBubble.BubbleButton.CrossPromo).onClick.AddListener(OnClickDriveAheadCrossPromo);
				// The text comes from the GameManager's cross-promotion title instead of the
				// item's text keys, and SetupText gets true here.
				Bubble.SetupText(SingletonBase<GameManager>.Instance.CrosspromoTitle, true);
			}
			else if(pitem.id == 106)//106
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.Normal);
				SetButton(SportsBobbleHeadBubble.BubbleButton.Video).onClick.AddListener(OnClickYoutubeVideo);
				// Names the first video not yet shown whose title differs from the fixed title.
				// This is the same rule OnClickYoutubeVideo uses. If none qualifies, the name of
				// the last video enumerated is used; an empty dictionary leaves the name empty.
				string vname = string.Empty;
				foreach(string vid in SingletonBase<GameManager>.Instance.PlayfabManager.youtubeContent.Keys)
				{
					vname = SingletonBase<GameManager>.Instance.PlayfabManager.youtubeContent[vid];
					
					if(!SingletonBase<GameManager>.Instance.PlayerData.shownYoutubeVideos.Contains(vid) && 
						!SingletonBase<GameManager>.Instance.PlayfabManager.youtubeContent[vid].Equals("Drive Ahead! Sports")){
						break;
					}
				}
				Bubble.SetupText(SingletonBase<LocalizationManager>.Instance.GetFormattedString("check_out_this_awesome", new string[]{vname}),false);
			}
			else if(pitem.id == 107)//107
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.Normal);
				SetButton(SportsBobbleHeadBubble.BubbleButton.Video).onClick.AddListener(OnClickEveryPlayVideo);
				// Same selection for the other video list, without the title exclusion.
				string vname = string.Empty;
				foreach(string vid in SingletonBase<GameManager>.Instance.PlayfabManager.everyplayContent.Keys)
				{
					vname = SingletonBase<GameManager>.Instance.PlayfabManager.everyplayContent[vid];		
					
					if(!SingletonBase<GameManager>.Instance.PlayerData.shownEveryplayVideos.Contains(vid))
					{
						break;
					}
				}
				Bubble.SetupText(SingletonBase<LocalizationManager>.Instance.GetFormattedString("check_out_this_awesome", new string[]{vname}),false);
			}
			else
			{
				SetBubble(SportsBobbleHeadBubble.SpeechBubble.Normal);
				SetButton(SportsBobbleHeadBubble.BubbleButton.None);
				Bubble.SetupText(pitem.textKeys[0], false);			
			}
			// Runs for every item once its bubble is built, whichever branch was taken.
			pitem.OnShow();
		}
	}
	
	private void OnClickButton1()
	{
		pitem.btn3Delegate();
	}
	
	/// <summary>
	/// Opens the mission selection screen through the scene's MenuHandler.
	/// </summary>
	private void OnClickMission()
	{
		GameObject.FindObjectOfType<MenuHandler>().TransitionToNextScreen(Utils.Menus.MissionSelection);
	}
	
	/// <summary>
	/// Logs the analytics event before leaving the app for the store page.
	/// </summary>
	private void OnClickDriveAheadCrossPromo()
	{
		AnalyticsController.Event("Crosspromo", new string[]{"DriveAhead"},new Dictionary<string, string>{{"MainMenuBobbleHead","Selected"}});
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.pribevik.driveahead");
	}
	
	/// <summary>
	/// Opens the video whose title equals the fixed title and marks it shown. If no title matches,
	/// the last key enumerated is opened; an empty dictionary yields an empty id.
	/// </summary>
	private void OnClickWhatsNewVideo()
	{
		string vid = string.Empty;
		foreach(string id in SingletonBase<GameManager>.Instance.PlayfabManager.youtubeContent.Keys)
		{
			vid = id;
			if(SingletonBase<GameManager>.Instance.PlayfabManager.youtubeContent[id].Equals("Drive Ahead! Sports"))
			{
				break;
			}
		}
		
		Application.OpenURL("https://www.youtube.com/watch?v="+vid);
		
		SingletonBase<AnalyticsManager>.Instance.LogEventOutgoing("Youtube:New", vid);
		// The id is recorded and the game saved, so the featured-video branch skips this video
		// afterwards.
		SingletonBase<GameManager>.Instance.PlayerData.shownYoutubeVideos.Add(vid);
		SingletonBase<GameManager>.Instance.SaveGame();
	}
	
	/// <summary>
	/// Picks a video with the same rule as the bubble text for id 106. It opens the video, logs the
	/// outgoing event, records the id as shown, and saves.
	/// </summary>
	private void OnClickYoutubeVideo()
	{
		string vid = string.Empty;
		foreach(string id in SingletonBase<GameManager>.Instance.PlayfabManager.youtubeContent.Keys)
		{
			vid = id;		
			if(!SingletonBase<GameManager>.Instance.PlayerData.shownYoutubeVideos.Contains(vid) && 
				!SingletonBase<GameManager>.Instance.PlayfabManager.youtubeContent[id].Equals("Drive Ahead! Sports")){
				break;
			}	
		}
		
		Application.OpenURL("https://www.youtube.com/watch?v="+vid);
		
		SingletonBase<AnalyticsManager>.Instance.LogEventOutgoing("Youtube:featured", vid);
		SingletonBase<GameManager>.Instance.PlayerData.shownYoutubeVideos.Add(vid);
		SingletonBase<GameManager>.Instance.SaveGame();
	}
	
		/// <summary>
		/// Chooses the first video id not yet shown, or the last one when all were shown. It plays
		/// the video, logs it, records it as shown, and saves.
		/// </summary>
		private void OnClickEveryPlayVideo()
	{
		string vid = string.Empty;
		foreach(string id in SingletonBase<GameManager>.Instance.PlayfabManager.everyplayContent.Keys)
		{
			vid = id;
			
			if(!SingletonBase<GameManager>.Instance.PlayerData.shownEveryplayVideos.Contains(vid))
			{
				break;
			}
		}
		
		Everyplay.PlayVideoWithURL("https://api.everyplay.com/videos/" + vid);
		SingletonBase<AnalyticsManager>.Instance.LogEventOutgoing("Everyplay", vid);
		
		SingletonBase<GameManager>.Instance.PlayerData.shownEveryplayVideos.Add(vid);
		SingletonBase<GameManager>.Instance.SaveGame();
	}
	
	/// <summary>
	/// Hides the bubble without changing the Animator state, unlike ShowBubble(0).
	/// </summary>
	public void HideBubble()
	{
		Bubble.gameObject.SetActive(false);
	}
	
	public void AnimateButtons(bool animate){
		Bubble.animateButtons = animate;
	}
	
	/// <summary>
	/// Resets this object's scale to one every frame, so any other change to it lasts at most a
	/// frame; SetupLayout scales Graphics, a separate transform, and is unaffected.
	/// </summary>
	void Update () {
		if(transform.localScale != Vector3.one)
		{
			transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Swaps sprites found by path under BobbleHeadGraphics; a theme without a branch leaves the
	/// current sprites unchanged. Football hides the helmet, so switching back from another theme
	/// removes it. Hockey, American football and golf load a helmet sprite, size it natively, place
	/// it at a theme-specific offset and enable it. All four themes reuse the same legs sprite.
	/// </summary>
	public void SetClothes(Utils.LevelTheme theme)
	{
		if(theme == Utils.LevelTheme.Football)
		{
			Transform helm = transform.Find("BobbleHeadGraphics/Head/Helmet");
			helm.gameObject.SetActive(false);

			// Hands
			Sprite handsSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_hands");
			Transform hands = transform.Find("BobbleHeadGraphics/Hands");
			hands.GetComponent<Image>().sprite = handsSprite;
			hands.GetComponent<Image>().SetNativeSize();

			// Middle
			Sprite middleSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_middle");
			Transform middle = transform.Find("BobbleHeadGraphics/Middle");
			middle.GetComponent<Image>().sprite = middleSprite;

			// Top Body
			Sprite topBodySprite = Resources.Load<Sprite>("Bobblehead/bobblehead_top");
			Transform topbody = transform.Find("BobbleHeadGraphics/Top");
			topbody.GetComponent<Image>().sprite = topBodySprite;
			
			// Legs
			Sprite legsSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_legs");
			Transform legs = transform.Find("BobbleHeadGraphics/Legs");
			legs.GetComponent<Image>().sprite = legsSprite;
		}
		else if(theme == Utils.LevelTheme.Icehockey)
		{
			// Helmet
			Sprite helmetSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_icehockey_helmet");
			Transform helm = transform.Find("BobbleHeadGraphics/Head/Helmet");
			helm.GetComponent<Image>().sprite = helmetSprite;
			helm.GetComponent<Image>().SetNativeSize();
			helm.GetComponent<RectTransform>().localPosition = new Vector3(0.2f, -2.4f, 0f);
			
			// Enable
			helm.gameObject.SetActive(true);

			// Hands
			Sprite handsSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_hands_hockey");
			Transform hands = transform.Find("BobbleHeadGraphics/Hands");
			hands.GetComponent<Image>().sprite = handsSprite;
			hands.GetComponent<Image>().SetNativeSize();
			
			// Middle
			Sprite middleSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_middle");
			Transform middle = transform.Find("BobbleHeadGraphics/Middle");
			middle.GetComponent<Image>().sprite = middleSprite;
			
			// Top Body
			Sprite topBodySprite = Resources.Load<Sprite>("Bobblehead/bobblehead_top");
			Transform topbody = transform.Find("BobbleHeadGraphics/Top");
			topbody.GetComponent<Image>().sprite = topBodySprite;
			
			// Legs
			Sprite legsSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_legs");
			Transform legs = transform.Find("BobbleHeadGraphics/Legs");
			legs.GetComponent<Image>().sprite = legsSprite;
		}
		else if(theme == Utils.LevelTheme.AmericanFootball)
		{
			// Helmet
			Sprite helmetSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_football_helmet");
			Transform helm = transform.Find("BobbleHeadGraphics/Head/Helmet");
			helm.GetComponent<Image>().sprite = helmetSprite;
			helm.GetComponent<Image>().SetNativeSize();
			helm.GetComponent<RectTransform>().localPosition = new Vector3(3.5f, 11f, 0f);
			
			// Enable
			helm.gameObject.SetActive(true);
			
			// Hands
			Sprite handsSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_football_hands");
			Transform hands = transform.Find("BobbleHeadGraphics/Hands");
			hands.GetComponent<Image>().sprite = handsSprite;
			hands.GetComponent<Image>().SetNativeSize();
			
			// Middle
			Sprite middleSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_football_middle");
			Transform middle = transform.Find("BobbleHeadGraphics/Middle");
			middle.GetComponent<Image>().sprite = middleSprite;
			
			// Top Body
			Sprite topBodySprite = Resources.Load<Sprite>("Bobblehead/bobblehead_football_top");
			Transform topbody = transform.Find("BobbleHeadGraphics/Top");
			topbody.GetComponent<Image>().sprite = topBodySprite;
			
			// Legs
			Sprite legsSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_legs");
			Transform legs = transform.Find("BobbleHeadGraphics/Legs");
			legs.GetComponent<Image>().sprite = legsSprite;
		}
		else if(theme == Utils.LevelTheme.Golf)
		{
			// Helmet
			Sprite helmetSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_golfer_helmets");
			Transform helm = transform.Find("BobbleHeadGraphics/Head/Helmet");
			helm.GetComponent<Image>().sprite = helmetSprite;
			helm.GetComponent<Image>().SetNativeSize();
			helm.GetComponent<RectTransform>().localPosition = new Vector3(-6.5f, 17.4f, 0f);
			
			// Enable
			helm.gameObject.SetActive(true);
			
			// Hands
			Sprite handsSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_golfer_hands");
			Transform hands = transform.Find("BobbleHeadGraphics/Hands");
			hands.GetComponent<Image>().sprite = handsSprite;
			hands.GetComponent<Image>().SetNativeSize();
			
			// Middle
			Sprite middleSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_golfer_middle");
			Transform middle = transform.Find("BobbleHeadGraphics/Middle");
			middle.GetComponent<Image>().sprite = middleSprite;
			
			// Top Body
			Sprite topBodySprite = Resources.Load<Sprite>("Bobblehead/bobblehead_golfer_top");
			Transform topbody = transform.Find("BobbleHeadGraphics/Top");
			topbody.GetComponent<Image>().sprite = topBodySprite;
			
			// Legs
			Sprite legsSprite = Resources.Load<Sprite>("Bobblehead/bobblehead_legs");
			Transform legs = transform.Find("BobbleHeadGraphics/Legs");
			legs.GetComponent<Image>().sprite = legsSprite;
		}
	}
	
	/// <summary>
	/// Adds 5 tickets, clears the onboarding highlight, deactivates this whole object, and sets the
	/// game phase to 10. The game is saved last so the ticket and phase changes are stored
	/// together.
	/// </summary>
	private void OnClickAddTickets()
	{
		SingletonBase<GameManager>.Instance.PlayerData.tickets += 5;
		SingletonBase<OnboardingBlackLayerV2>.Instance.ResetHighlight();
		gameObject.SetActive(false);
		SingletonBase<GameManager>.Instance.PlayerData.gamePhase = 10;
		SingletonBase<GameManager>.Instance.SaveGame();
	}
}
