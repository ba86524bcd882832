/*
 * Runs a purchase-menu screen. Awake finds the AnimateFromTop child and restarts either pack promo
 * whose stored start date still holds a fixed marker value, saving immediately. The first entry
 * takes the casino drone from DroneMenuHandler and places it under AnimateFromTop. Exiting
 * disables the drone buttons, and disabling the screen drops GameManager's active coin meter.
 */
using UnityEngine;
using System;

public class MainIAPMenu : MenuScreenBase
{
	public GameObject returnButton;
  public RectTransform CoinTarget;
  public GameObject CoinMeter;
  GameObject Drone1;
  GameObject Drone2;
  
  GameObject AnimateFromTop;
  bool updatePosition = true;
  
  protected override void Awake()
  {
    base.Awake();
    if(AnimateFromTop == null)
    {
      // Find returns null for a missing child, so without an AnimateFromTop child the .gameObject
      // access throws.
      AnimateFromTop = transform.Find("AnimateFromTop").gameObject;
    }

    // Check if player started before this change. If true then set the start date
    // to today, otherwise promo will expire immediately.
    if(GameManager.Instance.PlayerData.starterPackStartDate.Year == 2017 && GameManager.Instance.PlayerData.starterPackStartDate.Month == 1 && GameManager.Instance.PlayerData.starterPackStartDate.Day == 1)
    {
      GameManager.Instance.PlayerData.starterPackStartDate = DateTime.Now;
      // Marking the promo key as seen and saving right away persists the new start date; each pack
      // is checked separately, so both may save.
      GameManager.Instance.PlayerData.seenGuideItems.Add("starter_pack_promo");
      GameManager.Instance.SaveGame();
    }
    if(GameManager.Instance.PlayerData.basketballPackStartDate.Year == 2017 && GameManager.Instance.PlayerData.basketballPackStartDate.Month == 1 && GameManager.Instance.PlayerData.basketballPackStartDate.Day == 1)
    {
      GameManager.Instance.PlayerData.basketballPackStartDate = DateTime.Now;
      GameManager.Instance.PlayerData.seenGuideItems.Add("basketball_pack_promo");
      GameManager.Instance.SaveGame();
    }
  }

  protected override void OnDisable()
  {
    base.OnDisable();
    // The guard lets this run when no GameManager instance exists.
    if(GameManager.Instance != null)
    {
      GameManager.Instance.activeCoinMeter = null;
    }
  }

  public override void DidEnterMenu()
  {
    base.DidEnterMenu();
    if(!MenuHandlerScript.Sidebar.activeInHierarchy)
    {
      MenuHandlerScript.Sidebar.SetActive(true);
    }
  }

  public override void WillEnterMenu()
  {
    // Drone2 is fetched and parented only once; it keeps its zero local position, so it sits at
    // the new parent's origin.
    if(Drone1 == null && Drone2 == null)
    {
      DroneMenuHandler dmh = GetComponent<DroneMenuHandler>();
      
      Drone2 = dmh.GetDroneObject(DroneMenuHandler.DroneType.Casino);
      Drone2.SetActive(true);
      Drone2.transform.localPosition = new Vector3(0,0,0);
      Drone2.transform.SetParent(AnimateFromTop.transform, false);
    }
    base.WillEnterMenu();
    AnalyticsController.Event("Mode Selection Entered", new string[]{"Menu"});
  }

  public override void WillExitMenu()
  {
    base.WillExitMenu();
    // Drones that have not been fetched yet are skipped by the null checks.
    MakeDronesUninteractable();
  }

  // Coin meter placement
  void SetupCoins()
  {
    // Starts from Drone1's world position and keeps only its z; a drone at (2,1,3) puts the flying
    // coins at (0,5,3). Drone1 must be set before this runs.
    Vector3 pos = Drone1.transform.position;
    pos.x = 0;
    pos.y = 5.0f;

    Transform FlyingCoinsObject = CoinMeter.transform.Find("FlyingCoins");

    FlyingCoinsObject.position = pos;
    Transform CoinMeterObject = CoinMeter.transform.Find("CoinMeter");

    FlyingCoinsObject.GetComponent<ParticleAttraction>().RestoreDefaultPosition();
    // Registers this meter with GameManager and zeroes its coin delay; OnDisable clears the
    // registration.
    GameManager.Instance.activeCoinMeter = CoinMeter;
    GameManager.Instance.delayCoins = 0.0f;
  }

  void MakeDronesUninteractable()
  {
    if(Drone2 != null)
    {
      Drone2.GetComponent<CasinoMenu>().MakeButtonsInteractable(false);
    }
    if(Drone1 != null)
    {
      Drone1.GetComponent<IAPShopMenu>().MakeButtonsInteractable(false);
    }
  }
}
