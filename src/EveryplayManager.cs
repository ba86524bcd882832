/*
 * Wraps the Everyplay recording API: `Initialize` tunes frame rate for the device, subscribes to
 * recording events once, and derives an enabled state from device capability and a stored
 * preference. Recording start, stop, pause and replay calls are guarded by `IsEnabled`, which also
 * requires the SDK's ready-and-supported signal. Before replaying the last clip, match details
 * gathered from `GameManager`, localization, league and player data are pushed as metadata.
 */
using UnityEngine;
using System.Collections.Generic;

public class EveryplayManager
{
	private GameManager _gman;
	
	public bool GotVideo
	{
		get { return _gotVideo; }
		set { _gotVideo = value; }
	}
	/// <summary>
	/// Reads true only when enabled and ready for recording; the setter changes just the enabled
	/// flag, so assigning true can still read back false.
	/// </summary>
	public bool IsEnabled
	{
		get { return _isEnabled && _isReadyForRecording; }
		set { _isEnabled = value; }
	}
	public bool TutorialOn { get; set; }
	public EveryplayMetadata metadata = new EveryplayMetadata();
	
	private bool _isReadyForRecording = false;
	private bool _isCurrentlyRecording = false;
	private bool _delegatesActive = false;
	private int _videoIdForUploadedVideo;
	private bool _isEnabled = false;
	private bool _gotVideo = false;

	public void Initialize()
	{
		_gman = GameManager.Instance;

		// Devices classed before 2014 are flagged as low memory and capped at 30 fps; newer ones
		// target 60.
		int year = AndroidYearClass.GetAndroidYearClass();
		if (year < 2014)
		{
			Everyplay.SetLowMemoryDevice(true);
			Everyplay.SetTargetFPS(30);
		}
		else
		{
			Everyplay.SetTargetFPS(60);
		}
		// Subscribing before the readiness query lets later readiness events keep
		// `_isReadyForRecording` current.
		SetupDelegates(true);
		ReadyForRecording(Everyplay.IsReadyForRecording());
		IsEnabled = true;
		Debug.Log("Everyplay IsEnabled = true");

		Everyplay.SetMaxRecordingMinutesLength(5);

		// Single-core devices store -1 in the preference, so later sessions also see recording as
		// turned off.
		if (Everyplay.IsSingleCoreDevice())
		{
			Everyplay.SetDisableSingleCoreDevices(true);
			PlayerPrefs.SetInt("EveryplayEnabled", -1);
			IsEnabled = false;
			Debug.Log("Everyplay IsEnabled = false as singleCoreDevice");
		}
		else if (PlayerPrefs.GetInt("EveryplayEnabled") == -1)
		{
			// -1 is the stored "off" value; a missing key reads as 0 and leaves recording enabled.
			IsEnabled = false;
			Debug.Log("Everyplay IsEnabled = false as prefs off");
		}
	}

	private void SetupDelegates(bool activate)
	{
		// Calls that match the current state do nothing, so handlers are never added or removed
		// twice.
		if (activate == _delegatesActive)
		{
			return;
		}

		if (activate)
		{
			Everyplay.ReadyForRecording += ReadyForRecording;
			Everyplay.RecordingStarted += RecordingStarted;
			Everyplay.RecordingStopped += RecordingStopped;
			Everyplay.UploadDidComplete += UploadDidComplete;

			_delegatesActive = true;
		}
		else
		{
			Everyplay.ReadyForRecording -= ReadyForRecording;
			Everyplay.RecordingStarted -= RecordingStarted;
			Everyplay.RecordingStopped -= RecordingStopped;
			Everyplay.UploadDidComplete -= UploadDidComplete;

			_delegatesActive = false;
		}
	}

	private void ReadyForRecording(bool ready)
	{
		_isReadyForRecording = ready;
		
		if (ready)
		{
			// Readiness also requires recording support; ready with no support still reads as not
			// ready.
			_isReadyForRecording = _isReadyForRecording && Everyplay.IsRecordingSupported();
		}

		Debug.Log("Everyplay: ReadyForRecording " + ready + ", " + _isReadyForRecording);
	}

	private void RecordingStarted()
	{
		_isCurrentlyRecording = true;
		Debug.Log("Everyplay: RecordingStarted");
		// Any started recording marks a video as available for `PlayLastRecording`.
		GotVideo = true;
	}

	private void RecordingStopped()
	{
		Debug.Log("Everyplay: RecordingStopped");
		if (_isCurrentlyRecording == true)
		{
			_isCurrentlyRecording = false;
		}
	}

	private void UploadDidComplete(int id)
	{
		_videoIdForUploadedVideo = id;
		// A completed upload sets the clip-sharing achievement value to 1.
		GameManager.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.ShareClips, 1);
	}

	public void ResetMetaData()
	{
		metadata = new EveryplayMetadata();
		SetMetaData();
	}

	/// <summary>
	/// Builds the full key/value set for the last recording; `Dictionary.Add` throws on a repeated
	/// key, so each key must be added only once per call.
	/// </summary>
	private void SetMetaData()
	{
		// update the metadata to reflect current settings

		Dictionary<string, object> data = new Dictionary<string, object>();
	
		GameManager gm = GameManager.Instance;
	
		Serializer.DailySportsChallenge dailySportsChallege = gm.CurrentSportsMission;
		// Mission fields are filled only in FootballMission mode with an active challenge;
		// otherwise the id becomes 0 and "missionCompleted" is left out.
		if (dailySportsChallege != null && gm.matchSettings.gameMode == Utils.GameMode.FootballMission)
		{
			metadata.dailySportsChallengeId = dailySportsChallege.id;
			metadata.dailySportsChallengeCompleted = dailySportsChallege.status > 0;			
			data.Add("mission", GameManager.Instance.PlayerData.dailySportsChallenge.titleKey);
		}
		else
		{
			metadata.dailySportsChallengeId = 0;
		}
	
		// Ids of 0 or below are treated as unset and their name entries are skipped; stars are
		// skipped only when negative.
		if (metadata.car1Id > 0)
		{
 			string carname = LocalizationManager.Instance.GetString(_gman.GetCar(metadata.car1Id).localizationKey);
			data.Add("car", carname);
			data.Add("car1Id", metadata.car1Id.ToString());
		}
		if (metadata.car2Id > 0)
		{
			string carname = LocalizationManager.Instance.GetString(_gman.GetCar(metadata.car2Id).localizationKey);
			data.Add("opponent", carname);
			data.Add("car2Id", metadata.car2Id.ToString());
		}
		if(metadata.levelId > 0)
		{
			string levelname = LocalizationManager.Instance.GetString(_gman.GetLevel(metadata.levelId).nameKey);
			data.Add("arena", levelname);
			data.Add("levelId", metadata.levelId.ToString());
		}
		
		data.Add("missionId", metadata.dailySportsChallengeId.ToString());
		if (metadata.dailySportsChallengeId > 0)
		{
			if (metadata.dailySportsChallengeCompleted)
			{
				data.Add("missionCompleted", "true");			
			}
			else 
			{
				data.Add("missionCompleted", "false");				
			}
		}	
		if (metadata.blueStars >= 0)
		{
			data.Add("blueStars", metadata.blueStars.ToString());
		}
		if (metadata.redStars >= 0)
		{
			data.Add("redStars", metadata.redStars.ToString());
		}
		data.Add("winner", metadata.winner.ToString());
		data.Add("contentType", "normal");

		// check starleague
		string starLeague = LeagueManager.Instance.GetRankNameKey(-1, false);
		// Both league flags come from one rank key: "star" sets only starLeague, "superstar" only
		// superStarLeague.
		if (starLeague.Equals("star")) {
			data.Add("starLeague", "true");
		} else {
			data.Add("starLeague", "false");
		}
			// check superstarleague
		if (starLeague.Equals("superstar")) {
			data.Add("superStarLeague", "true");
		} else {
			data.Add("superStarLeague", "false");
		}

		// check continousmatches
		if (PlayerPrefs.GetInt("ContinousMatchesEnabled") == -1) {
			// Only a stored -1 reports continuous matches off; a missing key counts as on.
			data.Add("continousMatch", "false");
		} else {
			data.Add("continousMatch", "true");
		}
		
		// check sport type
		int levelNumber = GameManager.Instance.ActiveLevel;
		// The sport name comes from the active level's type, not from `metadata.levelId`.
		string sport = GameManager.Instance.GetLevel(levelNumber).GetLevelType().ToString();
		data.Add("sportName", sport);

		// check computer vs human
		data.Add("isHumanVsAI", GameManager.Instance.matchSettings.p2AIOn.ToString());

        // check if 1vs1
		if (GameManager.Instance.matchLength == 5 && gm.matchSettings.gameMode != Utils.GameMode.FootballMission) {
			// Reported as not one-versus-one only when the match length is 5 outside
			// FootballMission mode.
			data.Add("isOneVsOne", "false");
		} else {
			data.Add("isOneVsOne", "true");
		}

		// values are logged on a scale of 0%-100%
		int speedLevel = 0;
		// A car with no stored level keeps the 0 from `TryGetValue`, giving 0%.
		GameManager.Instance.PlayerData.accelerationLevels.TryGetValue(GameManager.Instance.ActiveP1Car, out speedLevel);
		// Car ids are 1-based, hence the -1 index; upgrade level 3 of a maximum 6 logs 50.
		metadata.speedLevelPercentage = ((float)speedLevel / (float)StaticDataObjects.Cars[GameManager.Instance.ActiveP1Car - 1].maxVelocityLevel) * 100.0f;
		data.Add("speedLevelPercentage", metadata.speedLevelPercentage);
	
		int massLevel = 0;
		GameManager.Instance.PlayerData.massLevels.TryGetValue(GameManager.Instance.ActiveP1Car, out massLevel);
		metadata.massLevelPercentage = ((float)massLevel / (float)StaticDataObjects.Cars[GameManager.Instance.ActiveP1Car - 1].maxDensityLevel) * 100.0f;
		data.Add("massLevelPercentage", metadata.massLevelPercentage);
	
		int handlingLevel = 0;
		GameManager.Instance.PlayerData.handlingLevels.TryGetValue(GameManager.Instance.ActiveP1Car, out handlingLevel);
		metadata.handlingLevelPercentage = ((float)handlingLevel / (float)StaticDataObjects.Cars[GameManager.Instance.ActiveP1Car - 1].maxHandlingLevel) * 100.0f;
		data.Add("handlingLevelPercentage", metadata.handlingLevelPercentage);

		// log KOTH data
		if (gm.matchSettings.gameMode == Utils.GameMode.FootballKoth)
		{
			// The KOTH score is always sent as 0 here.
			data.Add("kothDayId", SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().id);
			data.Add("kothScore", 0);
		}

		Everyplay.SetMetadata(data);
	}

	/// <summary>
	/// Lighter overload that sends only car and arena names, adding the opponent just in
	/// FootballCareer mode; it does nothing while disabled.
	/// </summary>
	public void SetMetaData(int p1Car, int p2Car, int level)
	{
		if (IsEnabled)
		{
			string car1name = LocalizationManager.Instance.GetString(_gman.GetCar(p1Car).localizationKey);

			string levelname = LocalizationManager.Instance.GetString(_gman.GetLevel(level).nameKey);
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("car", car1name);
			data.Add("arena", levelname);
			if (_gman.matchSettings.gameMode == Utils.GameMode.FootballCareer)
			{
				string car2name = LocalizationManager.Instance.GetString(_gman.GetCar(p2Car).localizationKey);
				data.Add("opponent", car2name);
			}
			Everyplay.SetMetadata(data);
		}
	}

	public void PlayLastRecording()
	{
		UnityEngine.Debug.Log("Everyplay play last recording, _gotVideo = " + _gotVideo + " _isEnabled = " + _isEnabled + " _isReadyForRecording = " + _isReadyForRecording);
		// Metadata is refreshed first, and any running recording is stopped so the replay covers a
		// finished clip.
		if (_gotVideo && IsEnabled)
		{
			SetMetaData();
			if (Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
			Everyplay.PlayLastRecording();		
		}
	}

	public void StartRecording()
	{
		if (TutorialOn)
		{
			return;
		}
		
		UnityEngine.Debug.Log("Everyplay Start Recording :: _isEnabled = " + _isEnabled + " _isReadyForRecording = " + _isReadyForRecording);
		
		if (IsEnabled)
		{
			if (Everyplay.IsRecording() == false)
			{
				// Set before starting, so a video is considered available even before the
				// `RecordingStarted` event arrives.
				GotVideo = true;
				Debug.Log("Everyplay started recording");
				Everyplay.StartRecording();
			}
			else
			{
				Debug.Log("Everyplay already recording");
			}
		}
		else
		{
			GotVideo = false;
		}
	}

	public void StopRecording()
	{
		if (IsEnabled)
		{
			if (Everyplay.IsRecording() == true) 
			{
				UnityEngine.Debug.Log("Everyplay stopped Recording");
				Everyplay.StopRecording();
			}
			else
			{
				UnityEngine.Debug.Log("Everyplay already stopped"); 
			}
		}
	}

	public void StopRecording(float delay)
	{
		if (IsEnabled)
		{
			// The timing is handled by `GameManager`, which owns the coroutine host this plain
			// class lacks.
			GameManager.Instance.StopEveryplayRecordingAfterDelay(delay);
			UnityEngine.Debug.Log("Everyplay Stopping recording in"+delay);
		}
	}
	
	public void PauseRecording(bool pause)
	{
		if (IsEnabled)
		{
			if (pause)
			{
				// Pause applies only while recording and resume only while paused, so mismatched
				// calls are ignored.
				if (Everyplay.IsRecording())
				{
					Everyplay.PauseRecording();
				}
			}
			else
			{
				if (Everyplay.IsPaused())
				{
					Everyplay.ResumeRecording();
				}
			}
		}
	}
}
