/*
 * Runs the daily mission screen. WillEnterMenu picks title art by language and replaces the
 * mission card, and Update shows the time left until the next midnight while driving a card flip.
 * Setting rotatingRight starts the flip: at 90 degrees the card takes today's mission and turns
 * back, and OpenTodaysMission ends the flip by squaring the card, enabling play and saving.
 * PlayMission then starts the card's mission in the Game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class SuperstarStadiumMenu : MenuScreenBase
{

	public Text coinText;
	public Button playMissionButton;
	public GameObject scrollViewItemPrefab;
	public Text timeLabel;
	public GameObject animatedParent;
	public MissionVideoQuery videoQuery;
	public GameObject titleImage;
	public Text titleText;
	public Text underTitleText;
	public GameObject replayBase;
	
	private MissionItem _missionCard;
	/// <summary>
	/// The two flip phases; OpenTodaysMission clears both.
	/// </summary>
	private bool rotatingRight = false;
	private bool rotatingLeft = false;
	/// <summary>
	/// Y angle before this frame's step, used to detect the wrap past zero.
	/// </summary>
	private float lastAngle;
	private float rotationSpeed = 5f;

	public override void WillEnterMenu()
	{
		base.WillEnterMenu();
		// switch enabled version depending on language
		if(LocalizationManager.Instance.GetCurrentLanguage() == LocalizationManager.Languages.English)
		{
			titleText.gameObject.SetActive(false);
			underTitleText.gameObject.SetActive(false);
			titleImage.SetActive(true);
		}
		else
		{
			titleText.gameObject.SetActive(true);
			underTitleText.gameObject.SetActive(true);
			titleImage.SetActive(false);
		}

		if(_missionCard != null)
		{
			Destroy(_missionCard.gameObject);
		}
		
		_missionCard = CreateMissionItem();
		SingletonBase<GameManager>.Instance.PlayerData.seenGuideItems.Add("DailyMissionGuide");
	}

	/// <summary>
	/// Leaving mid-flip squares the card and enables play as if the flip had finished.
	/// </summary>
	public override void TransitionToPreviousScreen ()
	{
		base.TransitionToPreviousScreen ();
		
		var missionObj = _missionCard.gameObject;
		OpenTodaysMission(missionObj);
	}

	IEnumerator ShowNewMissionAfterSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		rotatingRight = true;
	}

	public override void DidEnterMenu()
	{
		base.DidEnterMenu();


	}

	protected override void Start()
	{
		base.Start();
	}
	
	protected override void Update()
	{
		base.Update();
		
		var dateTime = GameManager.Instance.GetServerOrDeviceTime();
		var nextDate = dateTime.Date.AddDays(1);
		var timeLeft = (nextDate - dateTime);
		// Builds a DateTime from the remaining ticks so it prints as a clock. At 21:15:30, for
		// example, it shows 02:44:30.
		String time = new DateTime(timeLeft.Ticks).ToString("HH:mm:ss");
		timeLabel.text = time;
		
		var missionObj = _missionCard.gameObject;
		if(rotatingRight)
		{
			// Turns 5 degrees per frame, so each half of the flip takes 18 frames regardless of
			// frame rate.
			missionObj.transform.localEulerAngles = new Vector3(missionObj.transform.localEulerAngles.x, missionObj.transform.localEulerAngles.y + rotationSpeed, missionObj.transform.localEulerAngles.z);
			if(missionObj.transform.localEulerAngles.y >= 90f)
			{
				missionObj.transform.localEulerAngles = new Vector3(missionObj.transform.localEulerAngles.x, 90.0f, missionObj.transform.localEulerAngles.z);
				rotatingRight = false;
				rotatingLeft = true;
				_missionCard.mission = SingletonBase<GameManager>.Instance.GetDailyMission(SingletonBase<GameManager>.Instance.GetServerOrDeviceTime());
				_missionCard.ResetCardInfo();
			}
		}
		
		if(rotatingLeft)
		{
			lastAngle = missionObj.transform.localEulerAngles.y;
			missionObj.transform.localEulerAngles = new Vector3(missionObj.transform.localEulerAngles.x, missionObj.transform.localEulerAngles.y - rotationSpeed, missionObj.transform.localEulerAngles.z);
			// localEulerAngles reads back within 0 to 360, so a step below 0 wraps: from 0 it
			// becomes 355, which exceeds lastAngle and ends the flip.
			if(lastAngle < missionObj.transform.localEulerAngles.y)
			{
				OpenTodaysMission(missionObj);
			}
		}

	}
	
	public void OpenTodaysMission(GameObject objectToRotate)
	{
		objectToRotate.transform.localEulerAngles = new Vector3(objectToRotate.transform.localEulerAngles.x, 0.0f, objectToRotate.transform.localEulerAngles.z);
		rotatingLeft = false;
		rotatingRight = false;
		playMissionButton.interactable = true;
		replayBase.SetActive(true);
		GameManager.Instance.SaveGame();
	}
	
	public override void Show ()
	{
		base.Show ();
		coinText.text = GameManager.Instance.PlayerData.coins.ToString();
	}

	public void PlayMission()
	{
		if(_missionCard != null)
		{

			GameManager.Instance.currentMission = _missionCard.mission.instantiatedMission();
			Serializer.Mission mission = GameManager.Instance.currentMission;
			mission.active = true;
			// Player one is human and player two is AI.
			_gman.matchSettings.p1AIOn = false;
			_gman.matchSettings.p2AIOn = true;
			_gman.matchSettings.demoMode = false;

			UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
			GameManager.Instance.activeScene = Utils.Scenes.Main;
		}
	}

	private MissionItem CreateMissionItem()
	{
		var obj = Instantiate(scrollViewItemPrefab) as GameObject;
		// Scale and position are set after parenting, so they are relative to animatedParent.
		obj.transform.parent = animatedParent.transform;
		obj.transform.localScale = new Vector3(1f,1f,1f);
		obj.transform.localPosition = new Vector3(0f,-15f,0f);
		
		MissionItem missionItem = obj.GetComponent<MissionItem>();
		
		missionItem.fullSize = 1.0f;
		missionItem.normalSize = 1.0f;
		
		// Only debug builds in test mode replace the mission with the one for the test date.
		if(GameManager.Instance.dailyMissionTestModeOn && Debug.isDebugBuild)
			missionItem.mission = GameManager.Instance.GetDailyMission(GameManager.Instance.dailyMissionTestDate);
		
		missionItem.locked = false;
		missionItem.ResetCardInfo();
		
		missionItem.playMissionButton = playMissionButton;
		
		return missionItem;
	}
}
