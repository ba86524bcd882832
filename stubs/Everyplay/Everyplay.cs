// Stand-in of the Everyplay SDK (global class Everyplay, video recording and sharing): not the SDK.
// Recording is not supported on this device: the device is never ready, StartRecording records
// nothing, so IsRecording and IsPaused stay false and the recording events are never raised. The
// settings calls keep their values (metadata is merged as the SDK does); the failsafe state is kept
// and reset. Nothing plays, nothing is uploaded (UploadDidComplete is never raised), nothing goes to
// the network.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    public delegate void ReadyForRecordingDelegate(bool enabled);
    public delegate void RecordingStartedDelegate();
    public delegate void RecordingStoppedDelegate();
    public delegate void UploadDidCompleteDelegate(int videoId);

    public static event ReadyForRecordingDelegate ReadyForRecording;
    public static event RecordingStartedDelegate RecordingStarted;
    public static event RecordingStoppedDelegate RecordingStopped;
    public static event UploadDidCompleteDelegate UploadDidComplete;

    static bool lowMemoryDevice;
    static bool disableSingleCoreDevices;
    static int targetFPS;
    static int maxRecordingMinutesLength;
    static bool failsafeState;
    static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

    public static bool IsRecordingSupported() { return false; }

    public static bool IsReadyForRecording() { return false; }

    public static bool IsRecording() { return false; }

    public static bool IsPaused() { return false; }

    public static bool IsSingleCoreDevice() { return Environment.ProcessorCount == 1; }

    public static void SetLowMemoryDevice(bool state) { lowMemoryDevice = state; }

    public static void SetDisableSingleCoreDevices(bool state) { disableSingleCoreDevices = state; }

    public static void SetTargetFPS(int fps) { targetFPS = fps; }

    public static void SetMaxRecordingMinutesLength(int minutes) { maxRecordingMinutesLength = minutes; }

    public static void SetMetadata(Dictionary<string, object> data)
    {
        if (data == null) return;
        foreach (KeyValuePair<string, object> entry in data) metadata[entry.Key] = entry.Value;
    }

    public static bool GetFailsafeState() { return failsafeState; }

    public static void ResetFailsafeState() { failsafeState = false; }

    // Recording is not supported here: these change nothing.
    public static void StartRecording() { }

    public static void StopRecording() { }

    public static void PauseRecording() { }

    public static void ResumeRecording() { }

    public static void PlayLastRecording() { Debug.Log("Everyplay: no recording to play"); }

    public static void PlayVideoWithURL(string url) { Debug.Log("Everyplay: video playback is not available here: " + url); }

    public static void Show() { Debug.Log("Everyplay: not available here"); }
}
