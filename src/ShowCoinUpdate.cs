/*
 * Shows a coin change as a floating "+N" or "-N" label that grows from scale 1 to maxSize, with
 * the text and the CircleOutline fading together once the scale passes startFadingAtSize. Show
 * restarts the ShowCounter coroutine by name, so a new amount cuts off any animation in progress.
 * Reset stops it and leaves the label invisible at scale 1. Awake caches the components and
 * colours that both of them rely on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ShowCoinUpdate : MonoBehaviour
{
    public float maxSize = 2;
    public float secondsToScaleSize = 2;
    public float secondsToFade = 1;
    public float startFadingAtSize = 1.5f;

    private Text _text;
    private CircleOutline _circleOutline;
    private Color _color;
    private Color _outlineColor;

    private void Awake()
    {
        _text = GetComponent<Text>();
        _circleOutline = GetComponent<CircleOutline>();
        _color = _text.color;
        _outlineColor = _circleOutline.effectColor;
    }

    public void Show(int amount = 0)
    {
        // An amount of zero is ignored, and any running animation is left untouched.
        if(amount == 0)
        {
            return;
        }

        if(amount > 0)
        {
            _text.text = "+" + amount;
        } 
        else
        {
            // Negative amounts already carry their minus sign when converted to text.
            _text.text = "" + amount;
        }

        // Stopping by string only affects coroutines that were started by the same name, which is
        // why the start also uses the name.
        StopCoroutine("ShowCounter");
        StartCoroutine("ShowCounter");
    }

    public void Reset()
    {
        StopCoroutine("ShowCounter");

        Vector3 scale = Vector3.one;
        _text.rectTransform.localScale = scale;
        _color.a = 0;
        _outlineColor.a = 0;
        _text.color = _color;
        _circleOutline.effectColor = _outlineColor;
    }

    private IEnumerator ShowCounter()
    {
        _color = _text.color;
        _outlineColor = _circleOutline.effectColor;
        _color.a = 1;
        _outlineColor.a = 1;
        _text.color = _color;
        _circleOutline.effectColor = _outlineColor;
        float size = _text.transform.localScale.x;
        Vector3 scale = Vector3.one;
        _text.rectTransform.localScale = scale;
        size = 1;

        while(size < maxSize)
        {
            // With secondsToScaleSize 2 and maxSize 2, growing from 1 takes about 2 seconds and
            // fading begins at 1.5, after about 1 second. With secondsToFade 1, alpha reaches
            // roughly zero as growth ends, and the lines after the loop set the exact end values.
            size += Time.deltaTime * (1 / secondsToScaleSize);
            scale.x = scale.y = scale.z = size;
            _text.rectTransform.localScale = scale;
            if(size > startFadingAtSize)
            {
                _color = _text.color;
                _outlineColor = _circleOutline.effectColor;
                _color.a -= Time.deltaTime * (1 / secondsToFade);
                _outlineColor.a -= Time.deltaTime * (1 / secondsToFade);
                _text.color = _color;
                _circleOutline.effectColor = _outlineColor;
            }
            yield return null;
        }

        scale.x = scale.y = scale.z = maxSize;
        _text.rectTransform.localScale = scale;

        _color.a = 0;
        _outlineColor.a = 0;
        _text.color = _color;
        _circleOutline.effectColor = _outlineColor;
    }
}
