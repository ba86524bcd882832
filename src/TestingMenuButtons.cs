/*
 * Debug menu that binds buttons to cheat actions and keeps their labels in step with game state.
 * Start looks up the scene's MainMenu and wires most buttons to its methods, while the others use
 * lambdas that change GameManager player data, the ad network order, the Facebook SDK or a KotH
 * daily update. Update runs every frame and rewrites button captions from current values, so a
 * change made by any button shows on the next frame. Start dereferences the current mission, the
 * MainMenu and every button field, so all of them must exist.
 */
using UnityEngine.UI;
using UnityEngine;


/// <summary>
/// InGame Debug Menu (MainMenu) Button scripts
/// </summary>


public class TestingMenuButtons : MonoBehaviour
{
	public Text currentMissionName;
    /// <summary>
    /// Shows the fail-safe state after its button is clicked; Update also writes the
    /// cross-promotion title here every frame.
    /// </summary>
    public Text everyplayFailSafeState;
	
	//"Standard" cheat menu
	public Button OpenAll;
	public Button OpenBasic;
	public Button AddCoins;
	public Button DecreaseCoins;
	public Button HideDebug;
	public Button ChangeLanguage;	
	public Button NextMission;
	public Button IncreaseOnBoarding;
	public Button ResetOnBoarding;
	public Button ReloadScene;
	public Button IncreaseOverride;
	public Button ResetOverride;
	public Button RemoveUpgradePoints;
	public Button CreateBobbleHead;
	public Button IncreaseAI;
	public Button ResetAI;
	public Button GetNextMission;
	public Button ResetMissions;
	public Button ResetAdSkip;
	public Button MaxUpgradeToAllCharacters;

	//"Extended" cheats (under scrollview
	public Button AddTickets;
	public Button ResetTickets;
    public Button InGameFPSCounter;
    public Button AdNetwork;
    public Button FacebookInit;
    public Button FacebookLogin;
    public Button Language;
	public Button ToggleDebugMenu;
	public Button AddUpgradePoints;
    public Button ResetAllUpgradesToMin;
	public Button AddTenUpgradePointsToAll;
	public Button DecreaseTenUpgradePointsToAll;
    public GameObject AllContainer;
    public Button ResetEveryplayFailSafeState;

    /// <summary>
    /// MainMenu found once in Start; it owns most of the cheat actions bound below.
    /// </summary>
    MainMenu target;
    
    /// <summary>
    /// Typed challenge id; the text "-1" asks for the next mission without an id.
    /// </summary>
    public InputField ChallengeID;


    /// <summary>
    /// Last mission id shown, so the name label is rewritten only when the mission changes.
    /// </summary>
    int currentMissionId;

    #region External Cheats

    public Button AlternativeControls;
    public Button StartTestLevel;

    #endregion

	/// <summary>
	/// May be left unassigned; Update checks it for null before writing receipts.
	/// </summary>
	public Text IAPErrorReceipts;

	
	public void Start()
	{
		// Caches the id so Update can detect a mission change by comparison.
		currentMissionId = SingletonBase<GameManager>.Instance.CurrentSportsMission.id;
		currentMissionName.text = "Current mission: " + SingletonBase<GameManager>.Instance.CurrentSportsMission.titleKey;
		
		target = FindObjectOfType<MainMenu>();
		
        
		OpenAll.onClick.AddListener(target.OpenAllCarsLevelsHelmets);
		OpenBasic.onClick.AddListener(target.OpenBasicCarsLevelsHelmets);
		AddCoins.onClick.AddListener(target.AddCoins);
		DecreaseCoins.onClick.AddListener(target.DecreaseCoins);
		HideDebug.onClick.AddListener(target.HideDebugMenu);
		ChangeLanguage.onClick.AddListener(target.ChangeLanguage);
		IncreaseOnBoarding.onClick.AddListener(target.IncreaseOnBoarding);
		ResetOnBoarding.onClick.AddListener(target.ResetOnBoarding);
		ReloadScene.onClick.AddListener(target.ReloadScene);
		IncreaseOverride.onClick.AddListener(target.IncreaseOverride);
		ResetOverride.onClick.AddListener(target.ResetOverride);
		RemoveUpgradePoints.onClick.AddListener(target.RemoveAllNonUsedUpgradePoints);
		IncreaseAI.onClick.AddListener(target.IncreaseAI);
		ResetAI.onClick.AddListener(target.ResetAI);
		GetNextMission.onClick.AddListener(() => 
        {
            // Any other text goes through int.Parse, which throws on non-numeric input such as an
            // empty field.
            if (ChallengeID.text == "-1")
            {
                target.GetNextMission();
            }
            else
            {
                target.GetNextMission(int.Parse(ChallengeID.text));
            }
        });
		ResetMissions.onClick.AddListener(target.ResetMissions);
		ResetAdSkip.onClick.AddListener(target.ResetAdSkip);
		MaxUpgradeToAllCharacters.onClick.AddListener(target.UpgradeAllCharactersToMax);
		AddTickets.onClick.AddListener(OnClickAddTickets);
		ResetTickets.onClick.AddListener(OnClickResetTickets);
		AddUpgradePoints.onClick.AddListener(target.AddMaxUpgradePoints);
		AddTenUpgradePointsToAll.onClick.AddListener(target.AddTenUpgradePointsToAll);
		DecreaseTenUpgradePointsToAll.onClick.AddListener(target.DecreaseTenUpgradePointsToAll);
		ResetAllUpgradesToMin.onClick.AddListener(target.ResetAllCharactersToMin);
		ToggleDebugMenu.onClick.AddListener(target.ToggleDebugMenu);

        ResetEveryplayFailSafeState.onClick.AddListener(() =>
            {
                // The label shows the state read before the reset call below, not after it.
                if(!Everyplay.GetFailsafeState())
                {
                    everyplayFailSafeState.text = "everyplay fail safe: false";
                }
                else
                {
                    everyplayFailSafeState.text = "everyplay fail safe: true";
                }
                target.ResetEveryplayFailSafeState();
            });

        InGameFPSCounter.onClick.AddListener(() => {
                SingletonBase<GameManager>.Instance.FPSCounterOn = !SingletonBase<GameManager>.Instance.FPSCounterOn;
            });

        // Cycles adNetworkId through 1 to 4: from 4 the increment gives 5, which wraps to 1.
        // UpdateNetworkOrder then applies the new choice.
        AdNetwork.onClick.AddListener(() => {
                SingletonBase<GameManager>.Instance.PlayerData.adNetworkId++;
                if (SingletonBase<GameManager>.Instance.PlayerData.adNetworkId > 4)
                {
                    SingletonBase<GameManager>.Instance.PlayerData.adNetworkId = 1;
                }
                SingletonBase<AdsHelper>.Instance.UpdateNetworkOrder();
            });
        FacebookInit.onClick.AddListener(() => {
                // Later clicks do nothing once the SDK reports that it is initialized.
                if (!Facebook.Unity.FB.IsInitialized)
                {
                    Facebook.Unity.FB.Init();
                }
            });

        FacebookLogin.onClick.AddListener(() => {
                SingletonBase<FacebookManager>.Instance.Login();
            });


        AlternativeControls.onClick.AddListener(() => {
                SingletonBase<GameManager>.Instance.PlayerData.useAlternativeControlsFor1P = !SingletonBase<GameManager>.Instance.PlayerData.useAlternativeControlsFor1P;
            });

        StartTestLevel.onClick.AddListener(() => {
                // Passes true to UpdateDaily; Update shows the resulting currentKoth on this
                // button's caption.
                SingletonBase<GameManager>.Instance.kothChallengeManager.UpdateDaily(true);
            });
    }

	public void OnClickAddTickets(){
		// Adds one ticket per click with no upper limit.
		SingletonBase<GameManager>.Instance.PlayerData.tickets += 1;
	}
	
	public void OnClickResetTickets(){
		// Resets to a fixed 5 tickets rather than to zero.
		SingletonBase<GameManager>.Instance.PlayerData.tickets = 5;
	}
	
	public void Update()
	{
		// Captions are rebuilt every frame from live values, so they stay correct no matter which
		// button or other code changed them.
		Language.GetComponentInChildren<Text>().text = "Language: " + SingletonBase<LocalizationManager>.Instance.GetCurrentLanguage();

		
		// Challenger
        if (currentMissionId != SingletonBase<GameManager>.Instance.CurrentSportsMission.id)
        {
            // The name label is refreshed only when the mission id differs from the cached one.
            currentMissionName.text = "Current mission: " + SingletonBase<GameManager>.Instance.CurrentSportsMission.titleKey;
            currentMissionId = SingletonBase<GameManager>.Instance.CurrentSportsMission.id;
        }
        
		AddTickets.GetComponentInChildren<Text>().text = "Add Ticket : " + SingletonBase<GameManager>.Instance.PlayerData.tickets;
        InGameFPSCounter.GetComponentInChildren<Text>().text = "InGame FPS Counter: " + SingletonBase<GameManager>.Instance.FPSCounterOn.ToString();
        // The stored id is cast to AdsHelper.AdNetworkIds so the caption shows the enum name
        // instead of a number.
        AdNetwork.GetComponentInChildren<Text>().text = "AdNetwork: " + ((AdsHelper.AdNetworkIds)SingletonBase<GameManager>.Instance.PlayerData.adNetworkId).ToString();
        
        FacebookInit.GetComponentInChildren<Text>().text = "Facebook Init:" + "\n" + "Status: " + Facebook.Unity.FB.IsInitialized;
        FacebookLogin.GetComponentInChildren<Text>().text = "Facebook Login:" + "\n" + "Status: " + Facebook.Unity.FB.IsLoggedIn;


        everyplayFailSafeState.text = SingletonBase<GameManager>.Instance.CrosspromoTitle;

        AlternativeControls.GetComponentInChildren<Text>().text = "Use Alternative Controls: " + SingletonBase<GameManager>.Instance.PlayerData.useAlternativeControlsFor1P;

        // Receipts are joined one per line; the label changes only when both the receipt list and
        // the label exist, otherwise it keeps its last text.
        string receipt = "Error Receipts:\n";
		if (SingletonBase<GameManager>.Instance.PlayerData.purchaseReceipts != null && IAPErrorReceipts != null) {
			foreach (string s in SingletonBase<GameManager>.Instance.PlayerData.purchaseReceipts)
			{
				receipt += s + "\n";
			}
			this.IAPErrorReceipts.text = receipt;
		}


        StartTestLevel.GetComponentInChildren<Text>().text = "KotH-ID: " + SingletonBase<GameManager>.Instance.PlayerData.currentKoth;
        // The onboarding caption shows the current gamePhase, which decides which challenge id
        // GetNewMission prefers.
        IncreaseOnBoarding.GetComponentInChildren<Text>().text = "Increase Onboarding by 1: " + SingletonBase<GameManager>.Instance.PlayerData.gamePhase;
    }



	void OnClickTestButton1()
	{
	}


	void OnClickTestButton2()
	{
	}
}
