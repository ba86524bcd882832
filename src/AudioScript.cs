/*
 * Plays a random sound from effectsToPlay in a coroutine loop, waiting either ExactTime or a
 * random delay before each play, until the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioScript : MonoBehaviour
{
    public float ExactTime;
    public bool UseRandomTiming = true;
    public float RandomTimeMinInSeconds = 5.0f;
    public float RandomTimeMaxInSeconds = 10.0f;

    public string[] effectsToPlay;

    private float currentTime;

    private bool doSounds = true;

    void Start()
    {
        // No loop starts when effectsToPlay is null or empty.
        if(effectsToPlay!=null && effectsToPlay.Length > 0)
            StartCoroutine(PlaySFX());
    }

    private void OnDestroy()
    {
        doSounds = false;
    }

    IEnumerator PlaySFX()
    {
        if(UseRandomTiming == true)
        {
            // The float Random.Range includes both ends, so min 5 and max 10 give a delay from 5
            // to 11 seconds.
            currentTime = Random.Range(RandomTimeMinInSeconds, RandomTimeMaxInSeconds + 1.0f);
        }else
        {
            currentTime = ExactTime;
        }

        while(doSounds == true)
        {
            yield return new WaitForSeconds(currentTime);

            SingletonBase<AudioManager>.Instance.PlayRandomFXOneShot(effectsToPlay, 1f, 1f, 0f);

            if (UseRandomTiming == true)
            {
                currentTime = Random.Range(RandomTimeMinInSeconds, RandomTimeMaxInSeconds + 1.0f);
            }
            else
            {
                currentTime = ExactTime;
            }
        }
    }
}
