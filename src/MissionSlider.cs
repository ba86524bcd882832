/*
 * Each Toggle call flips between the MakeBig and MakeSmall animator triggers and plays a cog
 * sound. Disabling the object resets the flag, so the next Toggle sends MakeBig.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MissionSlider : MonoBehaviour
{
    private bool heighten = false;
    private Animator animator;

    private void OnEnable(){
        if(animator == null){
            animator = GetComponent<Animator>();
        }
    }
    private void OnDisable(){
        heighten = false;
    }

    public void Toggle()
    {
        heighten = !heighten;
        if(heighten){
            animator.SetTrigger("MakeBig");
        }else{
            animator.SetTrigger("MakeSmall");
        }
        SingletonBase<AudioManager>.Instance.FXPlayOneShot("CogWheel", true);
    }
}
