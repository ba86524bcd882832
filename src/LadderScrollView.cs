using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Scroll view for the league ladder: instantiates the player's car, red rival cars and friend cars
/// under each league's second child, ordered by star count. PopulateView builds it and Clear
/// destroys what was built.
/// </summary>
public class LadderScrollView : ScrollRect
{
	public GameObject CarTemplate;
	public GameObject[] Leagues;
	public GameObject[] Flags;
	public GameObject SelfTemplate;
	public GameObject RedRivalTemplate;
	public GameObject FriendTemplate;
	public GameObject[] Titles;
	public GameObject OnBoardingBubble1;
	public GameObject OnBoardingBubble2;
	public GameObject OnBoardingBubble3;
	public Button OnBoardingOKButton;
	public GameObject Contents;
	public GameObject FacebookLoadingIcon;
	

	// holders for the instantiated objejcts so we know what we need to clean on restart
	private IList<GameObject> RedRivals;
	private IList<GameObject> Friends;
	private GameObject Self;
	private bool gotImageFromFacebook = false;
	private Sprite imageFromFacebook;

	private string facebookBubbleKey = "connect_to_facebook_to_challenge";

	public delegate void DidMoveToward();

	// using array of bool as maybe we could do 3 different on board flags
	// store all three because they need to stay interactive and not be deleted
	private bool[] flagBools = new bool[3];
	/// <summary>
	/// Every LadderBox created here is listed so SetupButtons can reparent it and Clear can destroy
	/// it. Friend boxes are also removed from this list on logout.
	/// </summary>
	private IList<LadderBox> infoboxes = new List<LadderBox>(); // info boxes need to disappear after clicked

	// list of cars that are built
	List<int> builtCars = new List<int>() {1, 2, 3, 4, 6, 7, 8, 9, 10, 11};
	
	// list of cars that have short form cars
	List<int> tallCars = new List<int>() {3, 6, 8, 9};

	// cars must do some work on create if they are built to move the position. 
	// because list is short - put all in one call at the end
	List<Image> carThumbnails = new List<Image>();

	private LadderBox selfLadderBox;

	// Use this for initialization
	void Start()
	{
		// Starts scrolled to the bottom-left, which is the lowest league.
		normalizedPosition = new Vector2(0, 0);
	}

	private FacebookLoginButtonV2 fbbuttonlogin;


	/// <summary>
	/// The bubble text key is picked again each time the view is enabled, with even odds between
	/// the two keys.
	/// </summary>
	void OnEnable()
	{
		// roll a random number if it's the first time for variety of messaging
		if(UnityEngine.Random.Range(0,2) == 0)
		{
			facebookBubbleKey = "connect_to_facebook_to_challenge";
		} else {
			facebookBubbleKey = "log_in_to_facebook_to_share";
		}
	}

	public void MoveTowardsSelf(DidMoveToward del = null)
	{
		MoveTowards(Self, del);
	}
	
	/// <summary>
	/// Turns off manual scrolling on both axes while the coroutine scrolls. MoveTowardsTarget turns
	/// horizontal back on at the end unless onboarding is still running.
	/// </summary>
	public void MoveTowards(GameObject ob, DidMoveToward del = null)
	{
		horizontal = false;
		vertical = false;
		StartCoroutine(MoveTowardsTarget(ob, del));
	}

	private bool CustomSetupButtons = false;

	/// <summary>
	/// Puts every info box directly under Contents so it draws above the cars rather than inside
	/// each car's layout. Bubble 3 is then moved to the end so it stays on top.
	/// </summary>
	public void SetupButtons()
	{
		foreach(LadderBox ob in infoboxes)
		{
			ob.transform.SetParent(Contents.transform);
		}

		if(OnBoardingBubble3.activeInHierarchy)
		{
			OnBoardingBubble3.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Moves 0.09 of normalized position per frame toward the side where the target lies, and stops
	/// once the target crosses screen x = 0. The wasPos/wasNeg flags end the loop on overshoot, so
	/// it never swings back and forth. Reaching 0 or 1 also ends it.
	/// </summary>
	IEnumerator MoveTowardsTarget(GameObject ob, DidMoveToward del = null)
	{
		bool done = false;
		bool wasPos = false;
		bool wasNeg = false;

		float move = 0;
		Vector2 norm = normalizedPosition;

		while(!done)
		{
			norm = normalizedPosition;

			if(ob.transform.position.x < 0)
			{
				wasNeg = true;
				if(wasPos)
				{
					break;
				}

				move = -0.09f;

				norm.x += move;

				// The last step is dropped rather than applied, so the position never goes below
				// 0.
				if(norm.x <= 0)
				{
					break;
				}
				else
				{
					normalizedPosition = norm;
				}
			}
			else if(ob.transform.position.x > 0)
			{
				wasPos = true;
				if(wasNeg)
				{
					break;
				}

				move = 0.09f;

				norm.x += move;
				if(norm.x >= 1.0f)
				{
					break;
				}
				else
				{
					normalizedPosition = norm;
				}
			}
			else
			{
				break;
			}

			yield return null;
		}
		// Clamps to [0,1] in case the position was already outside that range before the loop.
		norm = normalizedPosition;
		if( normalizedPosition.x < 0)
		{
			norm.x = 0;
		}

		if(normalizedPosition.x > 1)
		{
			norm.x = 1;
		}
		normalizedPosition = norm;

		// While onboarding is on and not yet shown, scrolling stays locked; the tutorial button
		// handlers turn it back on.
		if(!isOnboardingOn() || SingletonBase<GameManager>.Instance.PlayerData.LadderOnboardingShown) // do not allow scrolling when onboarding
		{
			horizontal = true;
		}
	
		if (!SingletonBase<FacebookManager>.Instance.isLoggedIn) {
				// The delay lets the layout settle before the boxes are reparented.
				Invoke("SetupButtons", 0.2f);
		}
	
		if(del != null)
		{
			del();
		}

		if( OnBoardingBubble3 != null)
		{
			OnBoardingBubble3.transform.SetParent(Contents.transform);
			OnBoardingBubble3.transform.SetAsLastSibling();
		}



	}

	/// <summary>
	/// SetNativeSize is applied a frame after creation, since car images only get their final
	/// sprites once Initialize has run.
	/// </summary>
	void Update()
	{
		if(carThumbnails.Count > 0) // some cars were built so need the size adjusted
		{
			foreach(Image ob in carThumbnails)
			{
				if(ob != null)
				{
					ob.SetNativeSize();
				}
			}
			carThumbnails.Clear();
		}

		Vector2 norm = normalizedPosition;
		// Caps vertical scroll according to which top leagues hold cars. The cap is 1 if the top
		// league has any car, 0.7 if only the top one is empty, 0.6 if the top two are empty, and
		// 0.4 if the top three are empty. This keeps empty upper leagues out of view.
		float value = Leagues[Leagues.Length - 1].transform.GetChild(1).childCount;

		if(value == 0)
		{
			value = 0.7f;
			if(Leagues[Leagues.Length - 2].transform.GetChild(1).childCount == 0)
			{
				value = 0.6f;
				if(Leagues[Leagues.Length - 3].transform.GetChild(1).childCount == 0)
				{
					value = 0.4f;
				}
			}

		}
		else
		{
			value = 1;
		}

		// Vertical follows horizontal within [0, value], so the diagonal ladder scrolls as one
		// motion.
		if(norm.x < 0)
		{
			norm.y = 0;
		}
		else if(norm.x > 1)
		{
			norm.y = value;
		}
		else
		{
			norm.y = norm.x;
			if(norm.y > value)
			{
				norm.y = value;
			}

		}

		normalizedPosition = norm;
	}

	// for easy checking
	bool isOnboardingOn()
	{
		return SingletonBase<GameManager>.Instance.PlayerData.gamePhase == 1;
	}
	
	/// <summary>
	/// Flags must be reset before placing, because PlaceRedRivals and PlaceSelf only ever set them
	/// true. Red rivals are placed first so PlaceSelf can sort the player in among them. Friends
	/// load asynchronously after that.
	/// </summary>
	public void PopulateView()
	{
		flagBools = new bool[3];

		PlaceRedRivals();
		PlaceSelf();
		if(SingletonBase<FacebookManager>.Instance.isLoggedIn)
		{
			PlaceFriends();
		}

		Flags[0].SetActive( flagBools[0] );
		Flags[1].SetActive( flagBools[1] );
		Flags[2].SetActive( flagBools[2] );

		// A league title shows only when that league holds at least one car. This assumes Leagues
		// has at least as many entries as Titles.
		for(int i = 0; i < Titles.Length; i++)
		{
			if(Leagues[i].transform.GetChild(1).childCount > 0)
			{
				Titles[i].SetActive(true);
			}
			else
			{
				Titles[i].SetActive(false);
			}
		}
	}

	// this just clears the things I have explicitly placed into a list than can be cleaned
	public void Clear()
	{
		foreach(GameObject ob in RedRivals)
		{
			Destroy(ob);
		}
		RedRivals.Clear();
		
		if(Friends != null)
		{
			foreach(GameObject ob in Friends)
			{
				Destroy(ob);
			}
			Friends.Clear();
		}
		
		foreach(LadderBox ob in infoboxes)
		{
			Destroy(ob.gameObject);
		}
		infoboxes.Clear();
		
		Destroy(Self);
	}
	
	// place the ladder scroll view for the local user
	void PlaceSelf()
	{
		// determine league to show which box is highlighted
		int rank = SingletonBase<LeagueManager>.Instance.GetRank(-1);
		
		if(rank == 4)
		{
			flagBools[0] = true;
		}
		
		
		if(rank == 5)
		{
			flagBools[1] = true;
		}
		
		
		if(rank == 6)
		{
			flagBools[2] = true;
		}

		int displayedStars = SingletonBase<GameManager>.Instance.PlayerData.currentLeagueStars;
		
		GameObject CarSelf = (GameObject)Instantiate(CarTemplate);
		Self = CarSelf;
		GameObject parent = Leagues[rank];
		CarSelf.transform.SetParent(parent.transform.GetChild(1));

		LadderCar currCar = CarSelf.GetComponent<LadderCar>();
		
		// Initialize it - placed car is built so needs the builtCar flag passed as true
		// set car passes in the current car id based on current local player
		GameObject cartemp = currCar.Initialize( SingletonBase<AssetManager>.Instance.GetSprite("formula_blue_built") , displayedStars, (int) Serializer.eGender.ME, (int) Serializer.eCarId.CAR_ID_RD85R ,true);
		
		Image[] images = cartemp.GetComponentsInChildren<Image>();
		for(int i = 0; i < images.Length; i++)
		{
			carThumbnails.Add(images[i]);
		}
		
		GameObject selfBox = (GameObject)Instantiate(SelfTemplate);
		fbbuttonlogin = selfBox.GetComponentInChildren<FacebookLoginButtonV2> ();
		// place the car in the right place in the ladder

		Transform trans = parent.transform.GetChild(1).GetChild(0);
		int index = 0;
		
		int iterations = 0;
		while(trans != currCar.transform)
		{
			iterations++;
			if(trans.GetComponent<LadderCar>().StarAmount >= displayedStars)
			{
				trans.SetAsLastSibling();
				trans = parent.transform.GetChild(1).GetChild(index);
			}
			else
			{
				index++;
				trans = parent.transform.GetChild(1).GetChild(index);
			}
			
			if(iterations > 500) // error trap - should never happen
			{
				break;
			}
		}
		
		
		selfBox.transform.SetParent(CarSelf.transform);
		Vector3 pos = selfBox.transform.localPosition;
		pos.x = 0;
		if(tallCars.Contains((int)Serializer.eCarId.CAR_ID_RD85R))
		{
			// Tall cars need the info box set higher; 90 against 70 in local units.
			pos.y = 90;
		} else {
			pos.y = 70;
		}
		selfBox.transform.localPosition = pos;
		selfLadderBox = selfBox.GetComponent<LadderBox>();

		selfLadderBox.SetActualParent(CarSelf.transform);
		
		infoboxes.Add(selfLadderBox);
		
		selfLadderBox.Initialize( displayedStars, rank, (int) Serializer.eCarId.CAR_ID_RD85R, string.Empty , true, 0, SingletonBase<FacebookManager>.Instance.ProfilePicture );

		
		selfBox.SetActive(true);
		CarSelf.SetActive(true);

		OnboardingBlackLayerV2 blv2 = SingletonBase<OnboardingBlackLayerV2>.Instance;

		if(isOnboardingOn())
		{
			OnBoardingOKButton.gameObject.SetActive(true);
			fbbuttonlogin.gameObject.SetActive(false);
			OnBoardingBubble1.transform.SetParent(CarSelf.transform);
			OnBoardingBubble1.transform.SetAsFirstSibling();
			OnBoardingBubble1.transform.localPosition = new Vector3(120, 80, 0);
			OnBoardingBubble1.SetActive(true);	

			
			OnBoardingBubble3.transform.SetParent(CarSelf.transform);
			OnBoardingBubble3.transform.SetAsFirstSibling();
			OnBoardingBubble3.transform.localPosition = new Vector3(120, 80, 0);
			OnBoardingBubble3.SetActive(false);

			if( isOnboardingOn() )
			{
				blv2.AddToHighlight(OnBoardingBubble1);
				blv2.AddToHighlight(OnBoardingBubble3);
				blv2.AddToHighlight(CarSelf);
				blv2.AddToHighlight(selfBox);
				blv2.AddToHighlight(OnBoardingOKButton.gameObject);
			}

			// The tutorial runs as a chain of OK handlers. Each step removes the previous listener
			// before adding the next. Step 1 is the player's car, step 2 the first red rival, step
			// 3 the login prompt.
			OnBoardingOKButton.onClick.AddListener(() =>
			                               {
				OnBoardingBubble1.SetActive(false);
				OnBoardingBubble2.SetActive(true);
				
				MoveTowards(OnBoardingBubble2);

				blv2.ResetHighlight(OnBoardingBubble1);
				blv2.ResetHighlight(CarSelf);
				blv2.ResetHighlight(selfBox);
				blv2.AddToHighlight(OnBoardingBubble2);
				blv2.AddToHighlight(OnBoardingBubble2);
				// add highlights for box
				foreach(LadderBox ob in infoboxes)
				{
					if(ob.BoxType == LadderBox.LadderBoxType.RedRival)
					{
						blv2.AddToHighlight( ob.gameObject );
						break;
					}
				}

				// Assumes at least one red rival exists during onboarding.
				blv2.AddToHighlight(RedRivals[0]);

				OnBoardingOKButton.onClick.RemoveAllListeners();
				OnBoardingOKButton.onClick.AddListener(() =>
				                               {
					OnBoardingBubble2.SetActive(false);
					
					// add facebook thing
					if(!SingletonBase<FacebookManager>.Instance.isLoggedIn)
					{
						fbbuttonlogin.gameObject.SetActive(true);
						OnBoardingBubble3.GetComponentInChildren<Text>(true).text = SingletonBase<LocalizationManager>.Instance.GetString(facebookBubbleKey);
						OnBoardingBubble3.SetActive(true);
						fbbuttonlogin.GetComponent<Animator>().enabled = true;
						MoveTowards(OnBoardingBubble3);
						OnBoardingBubble3.transform.SetParent(Contents.transform);
						// Dismissing bubble 3 ends onboarding. It advances the game phase and
						// saves, so the tutorial does not come back.
						OnBoardingBubble3.GetComponent<Button>().onClick.AddListener(()=>
						                                                      {
							OnBoardingOKButton.gameObject.SetActive(false);
							OnBoardingBubble3.SetActive(false);
							horizontal = true;
							blv2.ResetHighlight();
							fbbuttonlogin.GetComponent<Animator>().enabled = false;
						        SingletonBase<GameManager>.Instance.PlayerData.gamePhase = (int) Serializer.eGamePhase.PHASE_PICKER ;
							SingletonBase<GameManager>.Instance.PlayerData.LadderOnboardingShown = true;
							// commit to disk
							SingletonBase<GameManager>.Instance.SaveGame();
							
						}
						                                         );

						fbbuttonlogin.GetComponent<Button>().onClick.RemoveAllListeners();
						// Login from the prompt marks onboarding as shown without changing the
						// phase. UpdateFriends starts watching for the login result before
						// OnClickLogin is called.
						fbbuttonlogin.GetComponent<Button>().onClick.AddListener(() => 
						                                 {
							SingletonBase<GameManager>.Instance.PlayerData.LadderOnboardingShown = true;
							OnBoardingOKButton.gameObject.SetActive(false);
							OnBoardingBubble3.SetActive(false);
							horizontal = true;
							blv2.ResetHighlight();
							fbbuttonlogin.GetComponent<Animator>().enabled = false;
							UpdateFriends();
							fbbuttonlogin.OnClickLogin();
							
						}
						                                        );

						OnBoardingOKButton.gameObject.SetActive(true);
						OnBoardingOKButton.onClick.RemoveAllListeners();
						OnBoardingOKButton.onClick.AddListener(() => 
						                                                  {
							OnBoardingBubble3.SetActive(false);
							horizontal = true;
							OnBoardingOKButton.gameObject.SetActive(false);
							blv2.ResetHighlight();
							//if handle this maually, need to up the phase
							 SingletonBase<GameManager>.Instance.PlayerData.gamePhase = (int) Serializer.eGamePhase.PHASE_PICKER ;
							SingletonBase<GameManager>.Instance.PlayerData.LadderOnboardingShown = true;
							// write the data to disk
							SingletonBase<GameManager>.Instance.SaveGame();

						}
						                                                           );

						blv2.ResetHighlight();
						blv2.AddToHighlight(OnBoardingBubble3);
						blv2.AddToHighlight(CarSelf);
						blv2.AddToHighlight(selfBox);
						blv2.AddToHighlight(OnBoardingOKButton.gameObject);
					}
					else
					{
						// Already logged in, so step 3 is skipped. The flag is set, but the phase
						// is not changed and nothing is saved here.
						OnBoardingOKButton.gameObject.SetActive(false);
						OnBoardingBubble3.SetActive(false);
						horizontal = true;
						blv2.ResetHighlight();
						SingletonBase<GameManager>.Instance.PlayerData.LadderOnboardingShown = true;
					}
					
					
				}
				);
			}
			);
		}
		else if(SingletonBase<FacebookManager>.Instance.isLoggedIn)
		{
			fbbuttonlogin.gameObject.SetActive(false);
			OnBoardingBubble3.SetActive(false);
		}
		else // show floating facebook
		{
			fbbuttonlogin.gameObject.SetActive(true);
			fbbuttonlogin.GetComponent<Animator>().enabled = false;
			OnBoardingBubble3.SetActive(false);

			// Outside onboarding, the animated login bubble shows on about 1 in 10 visits.
			if(UnityEngine.Random.Range(0,10) == 0)
			{

				fbbuttonlogin.GetComponent<Animator>().enabled = true;
				OnBoardingBubble3.SetActive(true);
				OnBoardingBubble3.GetComponentInChildren<Text>().text = SingletonBase<LocalizationManager>.Instance.GetString(facebookBubbleKey);
				OnBoardingBubble3.transform.SetParent(CarSelf.transform);
				OnBoardingBubble3.transform.SetAsFirstSibling();
				OnBoardingBubble3.transform.localPosition = new Vector3(125,120,0);
			}
		}
		
	}
	
	// facebook friends call back to start placing them
	void PlaceFriends()
	{
		SingletonBase<FacebookManager>.Instance.GetScores(StartPlacingFriendsNow);
	}

	void StartPlacingFriendsNow()
	{
		StartCoroutine(PlaceFriendsNow());
	}

	// coroutine that places them
	IEnumerator PlaceFriendsNow()
	{
		Friends = new List<GameObject>();
		
		foreach(LadderBox ob in infoboxes)
		{
			ob.Lock();
		}
		
		yield return null; // wait for the boxes to lock
		
		FacebookManager fbm = SingletonBase<FacebookManager>.Instance;
		foreach (FacebookManager.Friend ob in SingletonBase<FacebookManager>.Instance.Friends)
		{
			GameObject temp = (GameObject)Instantiate(FriendTemplate);

			// rank is for league
			int rank = SingletonBase<LeagueManager>.Instance.GetRank( ob.CurrentStars );

			// A friend's stars are the season total, as the player's own are, so they already
			// hold the league's minimum.
			int displayedStars = ob.CurrentStars;

			GameObject CarFriend = (GameObject)Instantiate(CarTemplate);
			CarFriend.transform.SetParent(Leagues[rank].transform.GetChild(1));

			LadderCar currCar = CarFriend.GetComponent<LadderCar>();
			
			// Initialize it - placed car is built so needs the builtCar flag passed as true
			// pick a random built car for the friend
			int carId = builtCars[UnityEngine.Random.Range(0, builtCars.Count)];
			
			GameObject cartemp = currCar.Initialize( SingletonBase<AssetManager>.Instance.GetSprite("formula_blue_built") , displayedStars, (int) Serializer.eGender.YOU, carId, true);

			
			Image[] images = cartemp.GetComponentsInChildren<Image>();
			for(int i = 0; i < images.Length; i++)
			{
				carThumbnails.Add(images[i]);
			}

			if(carId == (int) Serializer.eCarId.CAR_ID_P16)
			{
				CarFriend.GetComponent<VerticalLayoutGroup>().padding.bottom = 0;
			}

			GameObject friendBox = temp;
			if(ob.profilePicture != null)
			{
				temp.GetComponent<LadderBox>().
					Initialize(displayedStars, rank,  (int)Serializer.eCarId.CAR_ID_RD85R, ob.Name, true, 0, /* picture */ob.profilePicture, /* id */ ob.id);
			}
			else
			{
				temp.GetComponent<LadderBox>().
					Initialize(displayedStars, rank, (int)Serializer.eCarId.CAR_ID_RD85R, /* name */ ob.Name,true, 0, /* default picture */null, /* id*/  ob.id );

			}
			// need to turn on or off button if friend id can accept tickets
			temp.GetComponent<LadderBox>().btn.gameObject.SetActive(fbm.CanSendTicket(ob.id));

			friendBox.transform.SetParent(currCar.transform);
			Vector3 pos = friendBox.transform.localPosition;
			pos.x = 0;
			if(tallCars.Contains(carId))
			{
				pos.y = 90;
			} else {
				pos.y = 70;
			}
			friendBox.transform.localPosition = pos;

			LadderBox lb = temp.GetComponent<LadderBox>();
			lb.SetActualParent(CarFriend.transform);
			infoboxes.Add(lb);

			friendBox.SetActive(true);
			CarFriend.SetActive(true);
			Friends.Add(CarFriend);
		}	
		
		foreach(GameObject ob in Leagues)
		{
			// Only leagues with at least two cars get sorted.
			if(ob.transform.childCount < 3 || ob.transform.GetChild(1).childCount < 2) // 2 times for title and line and also the profile pic for current selected
				continue;
			
			// so a single pass is incorrect because of precedence in display current user, then reds, then friends
			// do a sort
			// swap last item with already sorted - if swap keep resetting otherwise continue

			Transform start =   ob.transform.GetChild(1).GetChild(0);
			int index = 0;
			int pastFixes = 0;

			// Restarting bubble sort: a car with more stars than the next one is sent to the end
			// and the scan starts again from index 0. On a tie, a CPU car placed before the player
			// is also moved back. The 500 cap bounds the restarts.
			while(start != null && start != ob.transform.GetChild(1).GetChild(ob.transform.GetChild(1).childCount - 1))
			{
				LadderCar carProspective = start.GetComponent<LadderCar>();
			
				LadderCar carCurrent = ob.transform.GetChild(1).GetChild(index + 1).GetComponent<LadderCar>();
				
				pastFixes++;
				if(carProspective.StarAmount > carCurrent.StarAmount)
				{
					start.SetAsLastSibling();
					// start eval at beginning point
					index = 0;
					start = ob.transform.GetChild(1).GetChild(index);
				}
				else if( carProspective.StarAmount == carCurrent.StarAmount && carProspective.carType == (int)Serializer.eGender.CPU && carCurrent.carType == (int)Serializer.eGender.ME)
				{
					// on a tie between a red rival and the local player, move the red rival back
					start.SetAsLastSibling();
					// start eval at beginning point
					index = 0;
					start = ob.transform.GetChild(1).GetChild(index);
				}
				else
				{
					index++;
					start = ob.transform.GetChild(1).GetChild(index);
				}

				if(pastFixes > 500) // estimate of error trap makes sure it isn't looping to death
				{
					break;
				}
			}
		}

		yield return null;
		
		SetupButtons();
		MoveTowardsSelf();

		yield return null;

		// check if someone need showing ow about it
		if(!SingletonBase<GameManager>.Instance.shownGiftTicketPopup && SingletonBase<GameManager>.Instance.PlayerData.TicketsSent <= 0 )
		{
			LadderBox closestFriend = null;
			foreach(LadderBox ob in infoboxes)
			{
				if(ob.BoxType == LadderBox.LadderBoxType.Friend)
				{
					if(closestFriend == null)
					{
						closestFriend = ob;
					}
					
					if(Mathf.Abs( selfLadderBox.StarAmount - closestFriend.StarAmount ) > Mathf.Abs( selfLadderBox.StarAmount - ob.StarAmount ))
					{
						closestFriend = ob;
					}
				}
			}
			// show closest friend popup
			if(closestFriend != null)
			{
				closestFriend.ShowHelpPopUp(Contents.transform);
				SingletonBase<GameManager>.Instance.shownGiftTicketPopup = true;
			}
		}

		FacebookLoadingIcon.SetActive(false);
	}

	// place red rivals for all coloated cars
	void PlaceRedRivals()
	{
		Serializer.RedRival[] reds = SingletonBase<GameManager>.Instance.PlayerData.redRivals;

		GameObject[] temp = new GameObject[reds.Length];
		
		for (int i = 0; i < reds.Length; i++) {
			temp[i] = (GameObject)Instantiate(CarTemplate);
			LeagueManager.Ranks league = (LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank(reds[i].starAmount);

			temp [i].transform.SetParent (Leagues [(int)league].transform.GetChild (1));
				
			// set the flag bools
				
			if (league == LeagueManager.Ranks.Diamond) {
				flagBools [0] = true;
			}
				
			if (league == LeagueManager.Ranks.Star) {
				flagBools [1] = true;
			}
				
			if (league == LeagueManager.Ranks.Superstar) {
				flagBools [2] = true;
			}
		}
		
		
		for(int i = 0; i < temp.Length; i++)
		{
			int localstars = reds[i].starAmount;

			LadderCar currCar = temp[i].GetComponent<LadderCar>();
			// Initialize it - red rival cars pass the builtCar flag as false
			GameObject cartemp;

			cartemp = currCar.Initialize( SingletonBase<AssetManager>.Instance.GetSprite( SingletonBase<GameManager>.Instance.GetCar(reds[i].carId).nameKey + "_red_built") , localstars, (int) Serializer.eGender.CPU, reds[i].carId, false,
			                             SingletonBase<LeagueManager>.Instance.GetChallengeDifficulty(reds[i].starAmount));

			if(reds[i].carId == (int)Serializer.eCarId.CAR_ID_P16)
			{
				temp[i].GetComponent<VerticalLayoutGroup>().padding.bottom = 0;
			}

			Image[] images = cartemp.GetComponentsInChildren<Image>();
			for(int j = 0; j < images.Length; j++)
			{
				carThumbnails.Add(images[j]);
			}
			
			GameObject box = (GameObject)Instantiate(RedRivalTemplate);
			box.transform.SetParent(temp[i].transform);
			box.SetActive(true);
			
			// no do this because the car layout resizes around the size of the car it self
			// pretty hackish
			Vector3 pos = box.transform.localPosition;
			pos.x = 10;
			if(tallCars.Contains(reds[i].carId))
			{
				pos.y = 90;
			} else {
				pos.y = 70;
			}
			box.transform.localPosition = pos;

			LadderBox lb = box.GetComponent<LadderBox>();
			infoboxes.Add(lb);

			// pass in localization key
			lb.Initialize(localstars, SingletonBase<LeagueManager>.Instance.GetRank(reds[i].starAmount), reds[i].carId, SingletonBase<GameManager>.Instance.GetCar(reds[i].carId).localizationKey, !reds[i].defeated, 0);
			lb.SetActualParent(temp[i].transform);
			temp[i].SetActive(true);

			if( i == 0 && isOnboardingOn() )
			{
				// first one is easiest gets the first car
				OnBoardingBubble2.transform.SetParent(temp[i].transform);
				OnBoardingBubble2.transform.SetAsFirstSibling();
				OnBoardingBubble2.transform.localPosition = new Vector3(120,80,0);
				OnBoardingBubble2.SetActive(false);
			}
		}
		
		RedRivals = new List<GameObject>(temp);
		
	}
	
	public void UpdateFriends()
	{
		OnBoardingBubble3.gameObject.SetActive(false);
		
		StartCoroutine(LateUpdateFriends());
	}
	
	// coroutine to late update, because the facebook sdk calls back on later frame, so must wait for user input
	IEnumerator LateUpdateFriends()
	{
		bool wasLoggedIn = SingletonBase<FacebookManager>.Instance.isLoggedIn;
		// is a continuos timer
		float time = 0;
		if(wasLoggedIn == true)
		{
			yield break;
		}
		
		FacebookLoadingIcon.SetActive(true);
		while(time < 30.0f) // 30 seconds times out
		{	
			
			if(wasLoggedIn == false && SingletonBase<FacebookManager>.Instance.isLoggedIn == true)
			{
				if(OnBoardingBubble3.activeSelf == true)
				{
					// The analytics event records which bubble text led to the login, or "None" if
					// no bubble was showing.
					SingletonBase<AnalyticsManager>.Instance.LogEventFacebook(AnalyticsManager.SportsFacebookEvents.Login,
					                                                          new Dictionary<string, string>{{"Popup", facebookBubbleKey}});
				} else {
					SingletonBase<AnalyticsManager>.Instance.LogEventFacebook(AnalyticsManager.SportsFacebookEvents.Login,
					                                                          new Dictionary<string, string>{{"Popup", "None"}});
				} 

				CustomSetupButtons = true; // so I don't replace all the black boards
				PlaceFriends();
				break;
			}
				
			if( wasLoggedIn == true && SingletonBase<FacebookManager>.Instance.isLoggedIn == false)
			{
				// remove any friends
				if(Friends != null)
				{
					foreach(LadderBox ob in infoboxes)
					{
						ob.Lock();
					}
					
					int counter = 0;
					// Removes only Friend boxes; the counter moves on only when nothing was
					// removed at that position.
					while(true)
					{
						if(counter == infoboxes.Count)
						{
							break;
						}
						
						if(infoboxes[counter].BoxType == LadderBox.LadderBoxType.Friend)
						{
							infoboxes.RemoveAt(counter);
						}
						else
						{
							counter++;
						}
					}

					// clean gameobjects
					foreach(GameObject ob in Friends)
					{
						Destroy(ob);
					}
					Friends.Clear();

					yield return null;
					SetupButtons();
				}
					
				break;
				
			}
			// handle login cancelling as a special case - will still show visually before the user press okay
			if(SingletonBase<FacebookManager>.Instance.loginCancelled)
			{
				// Cancelling ends the wait early and hides the loading icon.
				time = 30;
				FacebookLoadingIcon.SetActive(false);
				break;
			}
			
			time += Time.deltaTime;
			yield return null;
		}
		
	}
	
}
