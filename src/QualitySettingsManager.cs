/*
 * Measures the frame rate over testTime seconds to classify the device as low-powered when the
 * average is under 30, and exposes that as quality level 0 or 1. DetermineDevicePower starts the
 * test together with a second coroutine that waits for it to finish. On low-powered devices, while
 * the player's game phase is 1 or less, that coroutine sets the EveryplayEnabled preference to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QualitySettingsManager : SingletonBase<QualitySettingsManager> {

    public float testTime = 5f;
    public int fpsThreshold = 60;
    public int thresholdDelta = 5;
    public float measureInterval;

    public bool called = false;

    private bool _testIsRunning;
    private float _testTime;
    private int downGradingZero = 0;
    private bool isLowPowered;

    protected override void OnAwake()
    {
        if(measureInterval <= 0)
        {
            // A non-positive interval falls back to half a second.
            measureInterval = 0.5f;
        }
    }

    public void DetermineDevicePower () {
        RunFrameRateTest();
        // StartCoroutine runs TestFrameRate up to its first yield, so _testIsRunning is already
        // true when the waiting coroutine first checks it.
        StartCoroutine(DisableRecordingIfLowPowered());
	}

    // The test is a coroutine, so isLowPowered is read once it has finished.
    IEnumerator DisableRecordingIfLowPowered () {
        while (_testIsRunning) yield return null;
        if(isLowPowered && GameManager.instance.PlayerData.gamePhase <= 1)
        {
            PlayerPrefs.SetInt("EveryplayEnabled",0);
        }
    }

    public void RunFrameRateTest()
    {
        if (!_testIsRunning)
            StartCoroutine(TestFrameRate());
        else
            Debug.LogError("ERROR! Framerate test already running!");
    }

    IEnumerator TestFrameRate()
    {
        _testIsRunning = true;
        UnityEngine.Debug.Log("Testing Frames...");
        int frames = 0;
        float accumulatedTime = 0;
        float previousMeasureTime = Time.realtimeSinceStartup;
        List<int> fpsRecords = new List<int>();

        _testTime = testTime;
        while(_testTime > 0)
        {
            ++frames;
            // Frame timing uses realtimeSinceStartup, which ignores timeScale, while the test
            // length counts down with deltaTime.
            accumulatedTime += (Time.realtimeSinceStartup - previousMeasureTime);
            previousMeasureTime = Time.realtimeSinceStartup;
            if (accumulatedTime >= measureInterval)
            {
                // 31 frames in 0.52 seconds gives (int)59.6, recorded as 59.
                int fps = (int)((float)frames / accumulatedTime);
                fpsRecords.Add(fps);
                accumulatedTime = 0;
                frames = 0;
            }
            _testTime -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        _testIsRunning = false;

        float fpsAVG = 0f;
        foreach (int fps in fpsRecords)
        {
            fpsAVG += fps;
        }
        // This averages the per-interval samples, not all frames individually.
        fpsAVG /= (float)fpsRecords.Count;

        if (fpsAVG < 30)
        {
            isLowPowered = true;
        }
        else
        {
            isLowPowered = false;
        }

        UnityEngine.Debug.Log("IsLowPowerDevice: " + isLowPowered);
    }

    void DowngradeQuality()
    {
        UnityEngine.Debug.Log("Downgrading Quality...");
        QualitySettings.DecreaseLevel();
        UnityEngine.Debug.Log(QualitySettings.GetQualityLevel().ToString());
    }

    void UpgradeQuality()
    {
        UnityEngine.Debug.Log("Upgrading Quality...");
        QualitySettings.IncreaseLevel();
        UnityEngine.Debug.Log(QualitySettings.GetQualityLevel().ToString());
    }

    /// <summary>
    /// Returns 1 before any test has finished as well, since isLowPowered starts false.
    /// </summary>
    public int GetQualityLevel()
    {
        if(isLowPowered)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }
}
