/*
 * Builds the player statistics screen. GetStatisticValues turns saved statistics and unlock counts
 * into localized title/value pairs. Awake lays them out once as one scroll tile per entry, and
 * UpdateStatisticsValues later rewrites only the value labels. ScreenShotRoutine places the same
 * pairs two per row on a separate canvas with a header and footer, renders that canvas through its
 * own camera into a texture, encodes it as PNG and can write it to disk. entriesCount, set while
 * gathering values, sizes the screenshot, so values must have been gathered before the routine
 * measures the layout.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Utils;
using UnityEngine.UI;

[RequireComponent (typeof (RectTransform))]
public class StatisticsMenu : MenuScreenBase
{
	/// <summary>
	/// Localization keys; each is passed to LocalizationManager.GetString to get the title that is
	/// shown.
	/// </summary>
	private const string CARS_UNLOCKED = "cars_unlocked";
	private const string MISSIONS_COMPLETED = "missions_completed";
	private const string ARENAS_UNLOCKED = "arenas_unlocked";
	private const string KILLED_BY_METEOR = "killed_by_meteor";
	private const string HELMETS_UNLOCKED = "helmets_unlocked";
	private const string KILLED_BY_WATER = "killed_by_water";
	private const string PLAYED_SINGLE_PLAYER_MATCHES = "singleplayer_matches_played";
	private const string FLAWLESS_VICTORIES = "flawless_victories";
	private const string HEADSHOTS = "headshots";
	private const string MULTIPLAYER_MATCHES_PLAYED = "multiplayer_matches_played";
	private const string UNICORNS_KILLED = "unicorns_killed";
	private const string SINGLEPLAYER_MATCHES_WON = "singleplayer_matches_won";
	private const string TOTAL_PLAYTIME = "total_playtime";
	private const string KOTH_PLAYED = "koth_played";
	private const string FAVORITE_CAR = "favorite_car";
	private const string KOTH_AVERAGE_SCORE = "koth_average_score";
	private const string DEADLIEST_NEMESIS = "deadliest_nemesis";
	private const string HELMETS_SMASHED = "helmets_smashed";

	public bool saveScreenShot;
	public RectTransform contentGameObject;
	public GameObject scrollTilePrefab;
	public GameObject screenshotCamPrefab;
	public GameObject screenshotCanvasPrefab;
	public GameObject headerTilePrefab;
	public GameObject leftTilePrefab;
	public GameObject rightTilePrefab;
	public GameObject footerTilePrefab;
	public GameObject shareButton;

	/// <summary>
	/// Entry count from the last non-null statistics read, including padding. ScreenShotRoutine
	/// halves it to get the number of rows.
	/// </summary>
	private int entriesCount;

	/// <summary>
	/// Holds one tile per entry in entry order; UpdateStatisticsValues matches tiles to entries by
	/// this index.
	/// </summary>
	private GameObject[] _scrollTileReferences;
	
	/// <summary>
	/// A title that is already localized and a value that is already formatted. An entry with both
	/// empty is padding.
	/// </summary>
	private struct StatisticsMenuEntry
	{
		public string FieldTitle;

		public string FieldValue;

		public StatisticsMenuEntry(string fieldTitle, string fieldValue)
		{
			FieldTitle = fieldTitle;
			FieldValue = fieldValue;
		}
	}

	/// <summary>
	/// Tiles are built only here, so titles and layout reflect the data at load; later only values
	/// change, through UpdateStatisticsValues.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		InstantiateScrollTiles();
	}

	protected override void Start ()
	{
		base.Start();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void DidEnterMenu()
	{
		base.DidEnterMenu();
		AnalyticsController.Event("Enter Statistics", new string[]{"Menu"}, null);
	}

	public void ShareButtonOnClick()
	{
	}

	private StatisticsMenuEntry[] GetStatisticValues()
	{
		LocalizationManager lm = LocalizationManager.Instance;

		Serializer.Statistics statistics = _gman.PlayerData.statistics;
		
		List<StatisticsMenuEntry> statValues = new List<StatisticsMenuEntry>();
		
		if(statistics != null)
		{
			var unlockedCars = _gman.PlayerData.openCarIds.Count;
			// The denominator adds unlockables from the Achievement, SlotMachine and IAP sources.
			// If it is zero, the float division gives NaN or infinity, and that text is what is
			// shown.
			var availableCars = _gman.GetAllUnlockableItems(Utils.ItemType.Car, UnlockedBy.Achievement).Count + 
				                _gman.GetAllUnlockableItems(Utils.ItemType.Car, UnlockedBy.SlotMachine).Count +
				                _gman.GetAllUnlockableItems(Utils.ItemType.Car, UnlockedBy.IAP).Count;
			var carUnlockPercentage = (float)unlockedCars/(float)availableCars * 100;
			Debug.Log("unlocked cars: " + unlockedCars + " available cars: " + availableCars + " percentage " + carUnlockPercentage);
				
			var unlockedHelmets = 0;
			var availableHelmets = _gman.GetAllUnlockableItems(Utils.ItemType.Helmet, UnlockedBy.Achievement).Count + 
				                   _gman.GetAllUnlockableItems(Utils.ItemType.Helmet, UnlockedBy.SlotMachine).Count +
				                   _gman.GetAllUnlockableItems(Utils.ItemType.Helmet, UnlockedBy.IAP).Count;
			var helmetsUnlockPercentage = (float)unlockedHelmets/(float)availableHelmets * 100;
			Debug.Log("unlocked helmets: " + unlockedHelmets + " available helmets: " + availableHelmets + " percentage " + helmetsUnlockPercentage);


			var unlockedLevels = _gman.PlayerData.openLevelIds.Count;
			var availableLevels = _gman.GetAllUnlockableItems(Utils.ItemType.Level, UnlockedBy.Achievement).Count + 
				                  _gman.GetAllUnlockableItems(Utils.ItemType.Level, UnlockedBy.SlotMachine).Count +
				                  _gman.GetAllUnlockableItems(Utils.ItemType.Level, UnlockedBy.IAP).Count;
			var levelsUnlockPercentage = (float)unlockedLevels/(float)availableLevels * 100;
			Debug.Log("unlocked levels: " + unlockedLevels + " available levels: " + availableLevels + " percentage " + levelsUnlockPercentage);

			// The value reads count/total, four spaces, then a one-decimal percentage. For
			// example, 3 of 12 cars gives "3/12    25.0%".
			var sb = new StringBuilder();
			sb.Append(unlockedCars);
			sb.Append("/");
			sb.Append(availableCars);
			sb.Append("    ");
			sb.Append(carUnlockPercentage.ToString("0.0"));
			sb.Append("%");
			statValues.Add(new StatisticsMenuEntry(lm.GetString(CARS_UNLOCKED), sb.ToString()));

			sb = new StringBuilder();
			sb.Append(unlockedHelmets);
			sb.Append("/");
			sb.Append(availableHelmets);
			sb.Append("    ");
			sb.Append(helmetsUnlockPercentage.ToString("0.0"));
			sb.Append("%");
			statValues.Add(new StatisticsMenuEntry(lm.GetString(HELMETS_UNLOCKED), sb.ToString()));

			sb = new StringBuilder();
			sb.Append(unlockedLevels);
			sb.Append("/");
			sb.Append(availableLevels);
			sb.Append("    ");
			sb.Append(levelsUnlockPercentage.ToString("0.0"));
			sb.Append("%");
			statValues.Add(new StatisticsMenuEntry(lm.GetString(ARENAS_UNLOCKED), sb.ToString()));
			
			statValues.Add(new StatisticsMenuEntry(lm.GetString(PLAYED_SINGLE_PLAYER_MATCHES), statistics.GamesPlayed1PScore.ToString()));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(MULTIPLAYER_MATCHES_PLAYED), statistics.GamesPlayed2PScore.ToString()));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(SINGLEPLAYER_MATCHES_WON), statistics.GamesWon1PScore.ToString()));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(KOTH_PLAYED), statistics.GamesPlayed1PKot.ToString()));
			// Average score and playtime are shown to two decimals; the other counters use their
			// default ToString.
			statValues.Add(new StatisticsMenuEntry(lm.GetString(KOTH_AVERAGE_SCORE), statistics.KotAverageScore.ToString("0.00")));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(HELMETS_SMASHED), statistics.HelmetSmashed.ToString()));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(MISSIONS_COMPLETED), statistics.MissionCompleted.ToString()));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(KILLED_BY_METEOR), statistics.KilledByMeteor.ToString()));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(KILLED_BY_WATER), statistics.KilledByWater.ToString()));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(FLAWLESS_VICTORIES), statistics.FlawlessVictories.ToString()));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(HEADSHOTS), statistics.Headshots.ToString()));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(UNICORNS_KILLED), statistics.UnicornsKilled.ToString()));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(TOTAL_PLAYTIME), statistics.TotalPlayTimeHours.ToString("0.00")));
			// The results of FavoriteCar and NemesisCar are looked up as localization keys.
			statValues.Add(new StatisticsMenuEntry(lm.GetString(FAVORITE_CAR), lm.GetString(statistics.FavoriteCar())));
			statValues.Add(new StatisticsMenuEntry(lm.GetString(DEADLIEST_NEMESIS), lm.GetString(statistics.NemesisCar())));
			// Pads to an even count so that every screenshot row has both a left and a right
			// entry.
			if(statValues.Count % 2 != 0)
			{
				statValues.Add(new StatisticsMenuEntry(string.Empty, string.Empty));
			}
			entriesCount = statValues.Count;
		}
		else
		{
			// With no statistics the returned array is empty and entriesCount keeps its earlier
			// value.
			Debug.Log("stats null");
		}
		return statValues.ToArray();

	}

	private void InstantiateScrollTiles()
	{
		Debug.Log("instantiating scroll tiles");

		var statValues = GetStatisticValues();

		_scrollTileReferences = new GameObject[statValues.Length];

		// Tiles are spaced 32 units apart and the content is sized to fit them. The first tile
		// sits half the height above the content's y, and each later tile sits 32 lower. For
		// example, 18 entries give a height of 576 and offsets from +288 down to -256.
		var contentHeight = statValues.Length * 32f;
		contentGameObject.sizeDelta = new Vector2(contentGameObject.sizeDelta.x, contentHeight);
		var contentPosition = contentGameObject.anchoredPosition;
		for(int i = 0; i < statValues.Length; i++)
		{
			var scrollTile = GameObject.Instantiate(scrollTilePrefab, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
			// SetParent here keeps world position, so the anchored position and unit scale are set
			// afterwards to place the tile relative to the content.
			scrollTile.GetComponent<RectTransform>().SetParent(contentGameObject);
			scrollTile.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f,  contentPosition.y + contentHeight/2 - i* 32);
			scrollTile.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			_scrollTileReferences[i] = scrollTile;
			// Expects the prefab's first Text in hierarchy order to be the value label and the
			// second to be the title.
			Text[] labels = scrollTile.GetComponentsInChildren<Text>();
			labels[0].text = statValues[i].FieldValue;
			labels[1].text = statValues[i].FieldTitle;
			labels[0].font = LocalizationManager.Instance.GetCurrentFontFamily();
			labels[1].font = LocalizationManager.Instance.GetCurrentFontFamily();
		}
	}

	/// <summary>
	/// Works by index, so GetStatisticValues must return at least as many entries as there are
	/// tiles, in the same order.
	/// </summary>
	private void UpdateStatisticsValues()
	{
		var statValues = GetStatisticValues();
		for(int i = 0; i < _scrollTileReferences.Length; i++)
		{
			Text[] labels = _scrollTileReferences[i].GetComponentsInChildren<Text>();
			labels[0].text = statValues[i].FieldValue;
		}
	}

	private void ShowScreenshotCapturedPopup()
	{
		var popup = MenuHandlerScript.GetPopup(Utils.Popups.NotifyPopup);
		popup.Init("Snap!","Screenshot Saved to Gallery!","","","", null,new Vector2(0,0), null, null, 1.5f);
		MenuHandlerScript.ShowPopup(popup);
	}

	private IEnumerator ScreenShotRoutine()
	{

		Debug.Log("screenshot routine");
		
		// Row, footer and header heights. With 18 entries, integer halving gives 9 rows: 324 units
		// of content and a total image height of 478.
		float labelTileHeight = 36f;
		float footerTileHeight = 45f;
		float headerHeight = 109f;
		// Uses entriesCount from the most recent earlier read, such as the one in Awake, because
		// it is computed before this routine gathers values.
		float contentHeight = Mathf.Floor((entriesCount/2) *labelTileHeight);
		float imageHeight = contentHeight + headerHeight + footerTileHeight;

		var statValues = GetStatisticValues();
		Debug.Log("static values count: " + statValues.Length);

		var screenShotCamObj = GameObject.Instantiate(screenshotCamPrefab,new Vector3(1000.0f,0.0f,0.0f), Quaternion.identity) as GameObject;
		var screenShotCam = screenShotCamObj.GetComponent<Camera>();
		var canvasObj = GameObject.Instantiate(screenshotCanvasPrefab,new Vector3(1000.0f,0.0f,0.0f), Quaternion.identity) as GameObject;
		var canvasComponent = canvasObj.GetComponent<Canvas>();
		var canvasRTransform = canvasObj.GetComponent<RectTransform>();
		canvasRTransform.pivot = new Vector2(0.5f,1f);

		var header = GameObject.Instantiate(headerTilePrefab, new Vector3(1000.0f,0.0f,0.0f), Quaternion.identity) as GameObject;
		header.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
		header.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight/2);


		List<GameObject> tilePrefabReferences = new List<GameObject>();

		StatisticsMenuEntry[] statiscticsValues = GetStatisticValues();

		// Row i puts entry 2i in the left tile and entry 2i+1 in the right tile at the same y.
		// Rows start headerHeight below the header and step down by labelTileHeight each.
		for(int i = 0; i < entriesCount/2; i++)
		{
			var leftTile = GameObject.Instantiate(leftTilePrefab, new Vector3(1000.0f,0.0f,0.0f), Quaternion.identity) as GameObject;
			leftTile.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
			leftTile.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight/2 - headerHeight - i*labelTileHeight);
			var labels = leftTile.GetComponentsInChildren<Text>();
			labels[0].text = statiscticsValues[2*i].FieldValue;
			labels[1].text = statValues[2*i].FieldTitle;
			tilePrefabReferences.Add(leftTile);
			Debug.Log("left tile value: " + labels[0].text);
			Debug.Log("left tile title: " + labels[1].text);

			labels[0].font = LocalizationManager.Instance.GetCurrentFontFamily();
			labels[1].font = LocalizationManager.Instance.GetCurrentFontFamily();

			var rightTile = GameObject.Instantiate(rightTilePrefab, new Vector3(1000.0f,0.0f,0.0f), Quaternion.identity) as GameObject;
			rightTile.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
			rightTile.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight/2 - headerHeight - i*labelTileHeight);
			var labels2 = rightTile.GetComponentsInChildren<Text>();
			labels2[0].text = statiscticsValues[2*i + 1].FieldValue;
			labels2[1].text = LocalizationManager.Instance.GetString(statValues[2*i + 1].FieldTitle);
			tilePrefabReferences.Add(rightTile);
			Debug.Log("right tile value: " + labels[0].text);
			Debug.Log("right tile title: " + labels[1].text);
			
			labels2[0].font = LocalizationManager.Instance.GetCurrentFontFamily();
			labels2[1].font = LocalizationManager.Instance.GetCurrentFontFamily();
		}

		var footer = GameObject.Instantiate(footerTilePrefab,new Vector3(1000.0f,0.0f,0.0f), Quaternion.identity) as GameObject;
		footer.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
		// The footer sits just below the last row: header height plus all rows below the top.
		footer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight/2 - headerHeight - contentHeight);
		

		// Rendering the canvas in ScreenSpaceCamera mode with the screenshot camera makes that
		// camera draw it into the 612-wide render target.
		canvasComponent.renderMode = RenderMode.ScreenSpaceCamera;
		canvasComponent.worldCamera = screenShotCam;
		// The texture matches the render target's size and ARGB32 format, so ReadPixels can copy
		// the whole camera rect to (0,0).
		var screenShot = new Texture2D(612, (int)imageHeight, TextureFormat.ARGB32, false);

		RenderTexture rTex = new RenderTexture(612, (int)imageHeight, 0, RenderTextureFormat.ARGB32);
		screenShotCam.targetTexture = rTex;
		rTex.Create();
		screenShotCam.Render();
		//Shows screenshot captured popup when generating screenshot.
		ShowScreenshotCapturedPopup();

		// The pause follows scaled time, so it lasts longer under a reduced Time.timeScale.
		yield return new WaitForSeconds(.5f);

		// ReadPixels reads from the active render texture, which is why rTex is made active first
		// and unset afterwards.
		RenderTexture.active = rTex;

		screenShot.ReadPixels(screenShotCam.pixelRect, 0,0);
		
		screenShot.Apply();
		RenderTexture.active = null;
		// Only the PNG bytes outlive this step; the texture is destroyed once encoded.
		var bytes = screenShot.EncodeToPNG();
		Destroy(screenShot);

		if(saveScreenShot)
		{
		 	// Written to the parent of persistentDataPath, named with the local time in
		 	// day-month-year-hour-minute-second order.
		 	File.WriteAllBytes(Application.persistentDataPath + "/../ScreenShot-" + DateTime.Now.ToString("dd-MM-yyyy-hh-mm-ss") + ".png", bytes);
		}
		
		// Tears down the camera, canvas and every tile spawned for this capture.
		GameObject.Destroy(screenShotCamObj);
		GameObject.Destroy(canvasObj);
		GameObject.Destroy(header);
		for(int i = 0; i < tilePrefabReferences.Count; i++)
		{
			GameObject.Destroy(tilePrefabReferences[i]);
		}
		GameObject.Destroy(footer);
	}	
}
