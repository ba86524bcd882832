/*
 * Saves the Animator speed on Awake and restores it on enable; PauseAnimation sets the speed to
 * zero for an unscaled duration, then restores it, and InactivateObject deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class AnimationUtilities : MonoBehaviour
{
    private Animator _animator;
    float _speed;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        _speed = _animator.speed;
    }

    void OnEnable()
    {
        _animator.speed = _speed;
    }

	IEnumerator PauseAnimation(float pauseDuration)
    {
        _animator.speed = 0f;
        yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(pauseDuration));
        _animator.speed = _speed;
    }

    void InactivateObject()
    {
        gameObject.SetActive(false);
    }
}
