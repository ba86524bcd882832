/*
 * Slides a UI element by moveVector over moveTime when it is enabled, shaping the motion with an
 * animation curve. With moveOnlyOnce set, later enables snap straight to the end position instead
 * of animating again.
 */
using UnityEngine;
using System.Collections;

public class MoveOnEnable : MonoBehaviour {
    public Vector2 moveVector;
    public float moveTime;
    public AnimationCurve curve;
    public bool moveOnlyOnce = true;

    private Vector2 startPosition;
    private bool _movedAlready;

    private void OnEnable() {
        if (!moveOnlyOnce || !_movedAlready) {
            StartCoroutine(Tick());
        }
        else {
            // startPosition is captured only when Tick runs, so this snap uses the position
            // recorded by the first animated enable.
            GetComponent<RectTransform>().localPosition = startPosition + moveVector;
        }

        _movedAlready = true;
    }

    private IEnumerator Tick() {
        var rt = GetComponent<RectTransform>();
        var timer = 0.0f;

        startPosition = rt.localPosition;
        while (timer < moveTime) {
            timer += Time.deltaTime;
            if (timer > moveTime) {
                timer = moveTime;
            }

            // Example: with moveTime 0.5 and timer 0.25 the curve is evaluated at 0.5. A moveTime
            // of 0 skips the loop, so nothing moves.
            var pos = curve.Evaluate(timer / moveTime);
            rt.localPosition = new Vector2(startPosition.x + moveVector.x * pos, startPosition.y + moveVector.y * pos);

            yield return null;
        }
        yield break;
    }
}
