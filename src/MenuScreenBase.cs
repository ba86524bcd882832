/*
 * Base behaviour for menu screens that MenuHandler navigates between. Show and Hide fire Animator
 * triggers. InTransitionFinished and OutTransitionFinished report the end of an animation back to
 * MenuHandler, and the out path also deactivates the screen. WillEnterMenu and WillExitMenu move
 * children between the "from top" and "from bottom" containers according to EnterDir and ExitDir,
 * then restore the positions recorded on first entry. On the first Update after each enable, the
 * UI focus moves to firstSelectedButton.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof(Animator) )]
[RequireComponent( typeof(CanvasGroup) )]
public class MenuScreenBase : MonoBehaviour, IMenuScreen {
	public GameObject firstSelectedButton;

	protected RectTransform _rectTransform;
	protected Animator _animator;
	protected CanvasGroup _canvasGroup;
	protected GameManager _gman;

	/// <summary>
	/// Both start at -1. WillEnterMenu and WillExitMenu act only on 0 and 2, and any other value
	/// leaves the children in place.
	/// </summary>
	private int _ExitDir = -1;
	private int _EnterDir = -1;

	private MenuHandler _menuHandlerScript;
	/// <summary>
	/// Found lazily among the parents, so calls made before Start still reach the handler.
	/// </summary>
	protected MenuHandler MenuHandlerScript{
		get{
			if (_menuHandlerScript == null){
				_menuHandlerScript = GetComponentInParent<MenuHandler>();
			}
			return _menuHandlerScript;
		}

		private set{
			_menuHandlerScript = value;
		}
	}

	/// <summary>
	/// Set on every enable, so OnFirstFrame runs in the first Update after each activation.
	/// </summary>
	private bool _firstFrame;

	public int ExitDir
	{
		get{
			return _ExitDir;
		}

		set{
			_ExitDir = value;
		}
	}

	public int EnterDir
	{
		get{
			return _EnterDir;
		}

		set{
			_EnterDir = value;
		}
	}

	protected virtual void Awake()
	{
		_animator = GetComponent<Animator>();
		_rectTransform = GetComponent<RectTransform>();
		_canvasGroup = GetComponent<CanvasGroup>();

		_gman = GameManager.Instance;

		// Every screen's Awake sets demoMode in the match settings.
		_gman.matchSettings.demoMode = true;
	}

	protected virtual void Start()
	{
		MenuHandlerScript = GetComponentInParent<MenuHandler>();
		if(MenuHandlerScript == null)
		{
			Debug.LogError("MenuHandler was not found. There has to be a MenuHandler component in the Canvas");
		}
	}

	protected virtual void OnEnable()
	{
		_firstFrame = true;
		AnalyticsController.IapBought += ShowIapBoughtPopup;
	}

	protected virtual void OnDisable()
	{
		AnalyticsController.IapBought -= ShowIapBoughtPopup;
	}

	protected virtual void Update()
	{
		if(_firstFrame)
		{
			OnFirstFrame();
			_firstFrame = false;
		}
	}

	/// <summary>
	/// Goes back one screen through the handler.
	/// </summary>
	protected virtual void OnAppleTVBackButtonClick()
	{
		TransitionToPreviousScreen();
	}

	protected virtual void OnFirstFrame()
	{
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(firstSelectedButton);
	}

	public virtual void Show()
	{
		// The object is activated first so that its Animator can play the trigger.
		gameObject.SetActive( true );
		_animator.SetTrigger("Show");
	}
	public virtual void Hide()
	{
		_animator.SetTrigger("Hide");
	}

	public virtual void TransitionToNextScreen(Utils.Menus toMenu)
	{
		MenuHandlerScript.TransitionToNextScreen( toMenu );
	}

	public virtual void TransitionToPreviousScreen()
	{
		MenuHandlerScript.TransitionToPreviousScreen();
	}

	/// <summary>
	/// Commits the new current menu in the handler before DidEnterMenu checks for season rewards.
	/// </summary>
	protected virtual void InTransitionFinished()
	{
		MenuHandlerScript.ToTransitionFinished();

		DidEnterMenu();
	}
	public virtual void OutTransitionFinished()
	{
		MenuHandlerScript.FromTransitionFinished();

		DidExitMenu();

		gameObject.SetActive( false );
		DidExitMenu();
	}

	/// <summary>
	/// Filled once, on the first WillEnterMenu, from the children of the top container. Index i in
	/// both lists refers to the same child. WillExitMenu and DidExitMenu read these lists, so
	/// WillEnterMenu must run first.
	/// </summary>
	List<GameObject> objects;
	List<Vector3> origPositions;

	/// <summary>
	/// Both spellings of each container name are accepted. Only children found under the top
	/// container on the first call are recorded.
	/// </summary>
	public virtual void WillEnterMenu()
	{
		if(objects == null)
		{
			objects = new List<GameObject>();
			origPositions = new List<Vector3>();

			Transform pos = transform.Find("AnimatedFromTop");

			if(pos == null)
			{
				pos = transform.Find("AnimateFromTop");
			}

			if(pos != null)
			{
				for(int i = 0; i < pos.childCount; i++)
				{
					objects.Add(pos.GetChild(i).gameObject);
					origPositions.Add(pos.GetChild(i).GetComponent<RectTransform>().anchoredPosition3D);
				}
			}
		}

		if(objects.Count > 0)
		{
			Transform pos = transform.Find("AnimatedFromTop");
			Transform neg = transform.Find("AnimatedFromBottom");


			if(pos == null)
			{
				pos = transform.Find("AnimateFromTop");
			}

			if(neg == null)
			{
				neg = transform.Find("AnimateFromBottom");
			}

			// EnterDir 0 moves every top child under the bottom container, and 2 moves every
			// bottom child under the top one. Setting Transform.parent keeps world positions, so
			// the recorded anchored positions are written back afterwards.
			if(EnterDir == 0)
			{
				while(pos.childCount > 0)
				{
					pos.GetChild(0).parent = neg;
				}
			}
			else if(EnterDir == 2)
			{
				while(neg.childCount > 0)
				{
					neg.GetChild(0).parent = pos;
				}
			}

			for(int i = 0; i < objects.Count; i++)
			{
				objects[i].GetComponent<RectTransform>().anchoredPosition3D = origPositions[i];
			}
		}
	}

	/// <summary>
	/// Performs the same reparenting as WillEnterMenu, keyed on ExitDir, but restores no positions.
	/// </summary>
	public virtual void WillExitMenu()
	{
		if(objects.Count > 0)
		{
			Transform pos = transform.Find("AnimatedFromTop");
			Transform neg = transform.Find("AnimatedFromBottom");

			if(pos == null)
			{
				pos = transform.Find("AnimateFromTop");
			}

			if(neg == null)
			{
				neg = transform.Find("AnimateFromBottom");
			}

			if(ExitDir == 0)
			{
				while(pos.childCount > 0)
				{
					pos.GetChild(0).parent = neg;
				}
			}
			else if(ExitDir == 2)
			{
				while(neg.childCount > 0)
				{
					neg.GetChild(0).parent = pos;
				}
			}
		}
	}
	
	/// <summary>
	/// GiveReward is evaluated first, so it runs on every entry. The season-end popup appears only
	/// when it returns true and no league onboarding is pending.
	/// </summary>
	public virtual void DidEnterMenu()
	{
		LeagueManager leagueMan = LeagueManager.Instance;

		if(leagueMan.GiveReward() && !GameManager.Instance.PlayerData.showLeagueOnBoarding)
		{
			MenuHandlerScript.ShowSeasonEndPopup();
		}
	}

	/// <summary>
	/// Puts each recorded child back at its original anchored position.
	/// </summary>
	public virtual void DidExitMenu()
	{
		for(int i = 0; i < objects.Count; i++)
		{
			objects[i].GetComponent<RectTransform>().anchoredPosition3D = origPositions[i];
		}
	}

	void ShowIapBoughtPopup(string name, int coinAmount)
	{

	}

	/// <summary>
	/// Car rewards use the sprite named by the car's nameKey plus "_blue_built". Level rewards use
	/// "level" plus the arena id, so arena id 3 gives "level3". For other types the sprite and item
	/// name stay null.
	/// </summary>
	void ShowGiftPopup(Serializer.GiftItem item)
	{

		Popup popup = MenuHandlerScript.GetPopup(Utils.Popups.Gift);

		//Load Sprites and Descriptions
		Sprite rewardSprite = null;
		string itemName = null;

		if(item.type == Serializer.Mission.RewardType.Car)
		{
			CarBehavior car = GameManager.Instance.GetCar( item.value );
			string carNameKey = car.nameKey;

			rewardSprite = AssetManager.Instance.GetSprite( carNameKey + "_blue_built" );
			itemName = LocalizationManager.Instance.GetString(car.localizationKey);
		}
		else if(item.type == Serializer.Mission.RewardType.Level)
		{
			Arena areana = GameManager.Instance.GetLevel( item.value );
			rewardSprite = AssetManager.Instance.GetSprite("level" + areana.id);
			itemName = LocalizationManager.Instance.GetString(areana.nameKey);
		}
		else if(item.type == Serializer.Mission.RewardType.Helmet)
		{
			Debug.LogError("Helmet gift not implemented in MenuScreenBase.cs");
		}

		Popup.BtnDelegate okDel = delegate() 
								   {
								   	 popup.Hide();
								   };

		popup.Init(LocalizationManager.Instance.GetString(item.topic),
					LocalizationManager.Instance.GetString(item.description),
					itemName,
					string.Empty,
					string.Empty,
					rewardSprite,
					new Vector2(),
					okDel);

		MenuHandlerScript.ShowPopup(popup);
	}
}
