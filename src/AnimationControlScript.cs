/*
 * Forwards a parameterless call to the assigned FlashWhite component's Flash.
 */
using UnityEngine;

public class AnimationControlScript : MonoBehaviour
{
    public FlashWhite WhiteFlashScript;

    public void FlashWhiteRedirect()
    {
        WhiteFlashScript.Flash();
    }
}
