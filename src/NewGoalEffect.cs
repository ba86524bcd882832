/*
 * Shows the child particle effect "GoalExplosion" for three seconds per ShowFireworks call and
 * ignores calls while it is showing.
 */
using UnityEngine;

public class NewGoalEffect : MonoBehaviour 
{

    private ParticleSystem goalEffect;
    private Vector3 origPos;

    private bool disableInvoked;
    private int minX = -15;
    private int maxX = 15;
    private int minY = -20;
    private int maxY = 20;
    
    public void ShowFireworks()
    {
        if (goalEffect == null)
        {
            // Looked up on the first call and cached for later ones.
            goalEffect = transform.Find("GoalExplosion").GetComponent<ParticleSystem>();
            origPos = goalEffect.gameObject.transform.localPosition;
        }

        if (goalEffect != null && !disableInvoked)
        {
            goalEffect.gameObject.SetActive(true);
            // Invoke finds Disable by its name string, so renaming the method stops the effect
            // from switching off.
            Invoke("Disable", 3);
            disableInvoked = true;
        }

    }

    void Disable()
    {
        disableInvoked = false;
        goalEffect.gameObject.SetActive(false);
    }

}
