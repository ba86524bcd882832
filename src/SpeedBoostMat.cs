/*
 * Trigger zone that marks tyres touching it as boosted. While a Tyre-tagged collider stays inside,
 * its TyreBehaviour gets the boost flag and a velocity factor of 2. On exit the flag is cleared
 * and boostSteps is reset to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedBoostMat : MonoBehaviour {

    float boostAmount = 1000000f;
    float torqueAmount = 10000f;
    bool debugColorsEnabled = false;
    void OnTriggerStay2D(Collider2D coll) {
        if(coll.tag.Equals("Tyre")) {
            coll.gameObject.GetComponent<TyreBehaviour>().collidingWithBoostMat = true;
            coll.gameObject.GetComponent<TyreBehaviour>().bonusVelocityFactor = 2f;
            if (debugColorsEnabled) {
                coll.GetComponent<SpriteRenderer>().color = new Color(255/255f, 0, 255/255f);
            }
        }
    }

    void OnTriggerExit2D(Collider2D coll) {
        if(coll.tag.Equals("Tyre")) {
            coll.gameObject.GetComponent<TyreBehaviour>().collidingWithBoostMat = false;
            // Resets the count that SpeedLightScript triggers increment.
            coll.gameObject.GetComponent<TyreBehaviour>().boostSteps = 0;
            if (debugColorsEnabled) {
                coll.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
            }
        }
    }
}
