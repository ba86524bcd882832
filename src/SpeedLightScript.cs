/*
 * Light sprite that fades in when a tyre enters its trigger and fades out after the tyre leaves,
 * and adds each entry to the tyre's boostSteps. One UpdateColor coroutine drives the fade through
 * state, which the trigger callbacks change while it runs.
 */
using UnityEngine;
using System.Collections;

public class SpeedLightScript : MonoBehaviour {

    SpriteRenderer rend;
    Color def;
    /// <summary>
    /// 0 means idle, 1 fading in, 2 fully lit and -1 fading out.
    /// </summary>
    int state = 0;
    bool routineRunning = false;
    float soundTimer = 0f;

    // Use this for initialization
    void Start () {
        rend = GetComponent<SpriteRenderer>();

        rend.enabled = false;
        def = rend.color;
        def.a = 0;
        rend.color = def;
        state = 0;
    }

    IEnumerator Timer()
    {
        while (soundTimer > 0f)
        {
            soundTimer -= Time.deltaTime;
            yield return null;
        }

        soundTimer = 0;
    }

    void OnTriggerEnter2D (Collider2D other) {
        if (other.CompareTag("Tyre")) {
            other.gameObject.GetComponent<TyreBehaviour>().boostSteps++;
            // A new countdown starts only once the previous one has finished, so at most one Timer
            // runs at a time.
            if (soundTimer <= 0f)
            {
                soundTimer = 0.5f;
                StartCoroutine(Timer());
            }
            state = 1;
            // routineRunning keeps the fade to a single coroutine. Re-entering during a fade-out
            // sets state back to 1, and the loop already running fades the light back in.
            if (!routineRunning) {
                StartCoroutine(UpdateColor());
            }
        }
	}
    void OnTriggerExit2D(Collider2D other) {
        if (other.CompareTag("Tyre")) {
            state = -1;
        }
    }

    IEnumerator UpdateColor() {
        routineRunning = true;
        rend.enabled = true;
        while(state != 0) {
            if(state == 1) {
                // Starting from 0, alpha goes 0.3, 0.6, 0.9, 1.2, so the light is full after four
                // frames and the fade-out starts from 1.2.
                def.a += 0.3f;
                rend.color = def;
                if(def.a >= 1) {
                    state = 2;
                }
            } else if(state == -1) {
                def.a -= 0.1f;
                rend.color = def;
                if(def.a <= 0) {
                    break;
                }
            }
            yield return null;
        }
        routineRunning = false;
        rend.enabled = false;
    }
}
