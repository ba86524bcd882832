/*
 * Drives a character that swings into view with a promotion bubble. AppearAnimation asks
 * PromotionManager to choose an item and, if one is ready, shows the character and fills the
 * bubble. Hide shrinks the bubble and starts a reverse swing that FixedUpdate plays over
 * appearTime before deactivating the object. While _wobbleTimer is non-negative, FixedUpdate also
 * loops a wobble of the body and hand pivots in opposite directions around their end angles. The
 * head is a physics body that HeadTouched knocks with a random impulse.
 */
using UnityEngine;
using Serializer;
using UnityEngine.UI;

public class BobbleheadController : MonoBehaviour
{

    public float rotation;
    public GameObject rotationPoint;
    public GameObject handRotationPoint;
    public GameObject torso;
    public Rigidbody2D head;
    public BobbleheadBubble bubble;

    public AnimationCurve easingCurve;
    public AnimationCurve wobbleCurve;

    float _timer = 0;
    float _startRotation;
    float _endRotation;
    float _handStartRotation;
    float _handEndRotation;

    /// <summary>
    /// -1 means the wobble is off; 0 or more is the time elapsed in the current wobble cycle.
    /// </summary>
    float _wobbleTimer = -1;

    /// <summary>
    /// True plays the swing in, false plays it out.
    /// </summary>
    bool _direction = true;
    bool _hidden = true;

    public float appearTime = .4f;
    public float wobbleTime = 1f;
    public float wobbleAngle = 10f;

    void Start()
    {

    }

    public void AppearAnimation()
    {
        SingletonBase<GameManager>.Instance.PromotionManager.SetupNextPromotionItem();

        if (SingletonBase<GameManager>.Instance.PromotionManager.IsNextPromotionItemAvailable())
        {
            gameObject.SetActive(true);
            bubble.gameObject.SetActive(true);
            _hidden = false;

            ShowBubble();
        }
    }

    public void DisappearAnimation()
    {
        // Restarting _timer at appearTime starts the countdown in FixedUpdate; the wobble is
        // stopped so it can't overwrite the swing angles.
        _timer = appearTime;
        _direction = false;
        _wobbleTimer = -1;
    }

    void FixedUpdate()
    {
        if (_timer > 0)
        {
            _timer -= Time.fixedDeltaTime;
            if (_timer <= 0)
            {
                _timer = 0;
                // The end of a forward swing shows the bubble and starts the wobble; the end of a
                // reverse swing deactivates the object.
                if (_direction)
                {
                    ShowBubble();
                    _wobbleTimer = 0;
                }
                else
                {
                    this.gameObject.SetActive(false);
                }
            }

            // Turns the countdown into 0..1 progress: with appearTime 0.4 and 0.1 left, progress
            // is 0.75 before easing.
            float interpolationTimer = 1 - (_timer / appearTime);
            interpolationTimer = easingCurve.Evaluate(interpolationTimer);

            if (_direction)
            {
                rotationPoint.transform.localEulerAngles = new Vector3(0, 0, _startRotation + interpolationTimer * (_endRotation - _startRotation));
                handRotationPoint.transform.localEulerAngles = new Vector3(0, 0, _handStartRotation + interpolationTimer * (_handEndRotation - _handStartRotation));
            }
            else
            {
                rotationPoint.transform.localEulerAngles = new Vector3(0, 0, _endRotation + interpolationTimer * (_startRotation - _endRotation));
                handRotationPoint.transform.localEulerAngles = new Vector3(0, 0, _handEndRotation + interpolationTimer * (_handStartRotation - _handEndRotation));
            }
        }

        if (_wobbleTimer >= 0)
        {
            _wobbleTimer += Time.fixedDeltaTime;
            if (_wobbleTimer >= wobbleTime)
            {
                // Subtracting instead of zeroing keeps the leftover time, so each cycle lasts
                // exactly wobbleTime.
                _wobbleTimer -= wobbleTime;
            }

            float interpolationTimer = _wobbleTimer / wobbleTime;
            interpolationTimer = wobbleCurve.Evaluate(interpolationTimer);

            // The body moves from half of wobbleAngle below _endRotation to half above as the
            // curve goes 0 to 1, e.g. -5 to +5 degrees for wobbleAngle 10; the hand moves the
            // opposite way.
            rotationPoint.transform.localEulerAngles = new Vector3(0, 0, _endRotation - wobbleAngle * .5f + interpolationTimer * wobbleAngle);

            handRotationPoint.transform.localEulerAngles = new Vector3(0, 0, _handEndRotation + wobbleAngle * .5f - interpolationTimer * wobbleAngle);
        }
    }

    private void ShowBubble()
    {
        if (SingletonBase<GameManager>.Instance.PromotionManager.IsNextPromotionItemAvailable())
        {
            Utils.PromotionItem item = SingletonBase<GameManager>.Instance.PromotionManager.GetNextPromotionItem();
            bubble.Refresh(item);
            // Clearing the slot after handing the item over means another ShowBubble call does
            // nothing until SetupNextPromotionItem picks again.
            SingletonBase<GameManager>.Instance.PromotionManager.ConsumeNextPromotionItem();
        }
    }

    public void Hide()
    {
        // Hides once per appearance; AppearAnimation clears _hidden again.
        if (_hidden)
        {
            return;
        }
        bubble.Hide();
        DisappearAnimation();
        _hidden = true;
    }

    public void HeadTouched()
    {

        float distance = 15f;
        // An angle between -90 and -36 degrees gives a positive x and negative y, so the impulse
        // of length 15 points down and to the right.
        float orientation = Random.Range(-Mathf.PI / 2f, -Mathf.PI / 5f);

        Vector2 newVelocity = new Vector2(distance * Mathf.Cos(orientation), distance * Mathf.Sin(orientation));
        head.AddForce(newVelocity, ForceMode2D.Impulse);
    }

    public void DismissSelected()
    {
        // Items that aren't dismissable ignore the dismiss button.
        if (!bubble.item.dismissable)
        {
            return;
        }

        Hide();
    }
}
