/*
 * Tracks whether a coin UI element is in its shaking state and puts it back at its starting local
 * position whenever shaking ends. StartShaking turns the flag on and schedules StopShaking by name
 * after shakeTime seconds, while SetShaking sets the flag directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinAnimation : MonoBehaviour
{
    public AnimationCurve scaleEasing;
    public float shakeSpeed = 10;
    public float jumpSize = 50;
    public float shakeTime = 2.5f;
    public bool isAnimating = true;

    private RectTransform _transform;
    private Image _image;
    private Vector2 _origSize;
    private Vector3 _defaultPosition;
    private Vector3 _animationPosition;

    #region Mono methods

    private void Awake()
    {
        _transform = GetComponent<RectTransform>();
        // This position is captured once and restored on every stop, so Awake must have run before
        // SetShaking or StopShaking is called.
        _defaultPosition = _transform.localPosition;
        _image = GetComponent<Image>();
        _origSize = _transform.rect.size;
    }

    public void SetShaking(bool toggle)
    {
        isAnimating = toggle;
        if(!isAnimating)
        {
            _transform.localPosition = _defaultPosition;
        }
    }

    #endregion

    public void StartShaking()
    {
        isAnimating = true;
        // The string must match the method name exactly, because Invoke looks the method up by
        // name.
        Invoke("StopShaking",shakeTime);
    }

    public void StopShaking()
    {
        isAnimating = false;
        _transform.localPosition = _defaultPosition;
    }
}
