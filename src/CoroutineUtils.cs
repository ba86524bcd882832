using System.Collections;
using UnityEngine;

public static class CoroutineUtils
{
    /// <summary>
    /// Waits the given seconds of real time, so the wait goes on while Time.timeScale is 0.
    /// </summary>
    public static IEnumerator WaitForUnscaledSeconds(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }
}
