/*
 * Shows one promotion item in a speech bubble. Refresh fills the text from localization keys, then
 * either lays out the buttons and video replay thumbnail at once or, when useScaleAnimation is
 * set, leaves that to Update. Update grows the bubble along scaleCurve and calls SetupItems once
 * the curve time reaches 1. Hide starts a shrink at double speed that deactivates the object when
 * it ends. _setupDone, _hiding and _timer are the state these paths share, and the button handlers
 * call the current item's delegates with _parentMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using Serializer;

public class BobbleheadBubble : MonoBehaviour
{
    public Text textElement;
    public GameObject button1;
    public Text button1Text;
    public GameObject button2;
    public Text button2Text;
    public GameObject replayImage;
    public Text replayText;
    public Button dismissButton;
    /// <summary>
    /// The item last passed to Refresh; if none is set when Start runs, the bubble deactivates
    /// itself.
    /// </summary>
    public Utils.PromotionItem item;

    public bool useScaleAnimation;
    public AnimationCurve scaleCurve;
    public float scaleSpeed = 1f;

    private bool _setupDone;
    private bool _hiding;

    private IMenuScreen _parentMenu;

    void Start()
    {
        if (item == null)
        {
            gameObject.SetActive(false);
        }
    }

    private float _timer;

    public void Hide()
    {
        _timer = 0;
        _hiding = true;
        // Setting _setupDone keeps Update out of the grow branch, so only the shrink branch runs.
        _setupDone = true;
    }

    public void Refresh(Utils.PromotionItem item)
    {
        gameObject.SetActive(true);
        item.OnShow();
        _timer = 0;
        _setupDone = false;
        _hiding = false;
        this.item = item;

        dismissButton.enabled = item.dismissable;

        // Localization is fetched from its singleton, so it must exist before any bubble is
        // refreshed.
        LocalizationManager lman = SingletonBase<LocalizationManager>.Instance;

        if (item.textKeys != null && item.textKeys.Length > 0)
        {
            textElement.text = lman.GetString(item.textKeys[0]);
            textElement.gameObject.SetActive(true);
        }
        else
        {
            textElement.gameObject.SetActive(false);
        }


        // When replace strings exist, the formatted string from the same first key overwrites the
        // plain text set above.
        if (item.promotionItemDescriptionReplaceStrings != null && item.promotionItemDescriptionReplaceStrings.Length > 0)
        {
            textElement.text = lman.GetFormattedString(item.textKeys[0], item.promotionItemDescriptionReplaceStrings);
        }

        // With the scale animation, buttons and replay stay hidden until Update finishes the grow
        // and calls SetupItems.
        if (useScaleAnimation)
        {
            replayImage.SetActive(false);
            button1.SetActive(false);
            button2.SetActive(false);
        }
        else
        {
            SetupItems();
        }
    }

    void SetupItems()
    {
        LocalizationManager lman = SingletonBase<LocalizationManager>.Instance;

        if (item.btn1Delegate != null && item.btn1TextKey != null)
        {
            button1Text.text = lman.GetString(item.btn1TextKey);

            // With only one button, it is centred horizontally by zeroing x while keeping its y.
            if (item.btn2Delegate == null)
            {
                button1.transform.localPosition = new Vector2(0f, button1.transform.localPosition.y);
            }

            button1.SetActive(true);
        }
        else
        {
            button1.SetActive(false);
        }


        if (item.btn2Delegate != null && item.btn2TextKey != null)
        {
            button2Text.text = lman.GetString(item.btn2TextKey);
            button2.SetActive(true);
        }
        else
        {
            button2.SetActive(false);
        }

        if (item.loadedVideo != null)
        {
            replayImage.GetComponent<RawImage>().texture = item.loadedVideo.thumbImage;
            replayText.text = item.loadedVideo.title;

            // Resetting the wiggle restarts its motion each time a new video thumbnail is shown.
            replayImage.GetComponent<ConstantWiggleMovement>().Reset();

            replayImage.SetActive(true);
        }
        else
        {
            replayImage.SetActive(false);
        }

        // Marks layout as done so Update stops scaling the bubble.
        _setupDone = true;
    }

    void Update()
    {
        if (!_setupDone && !_hiding && useScaleAnimation)
        {
            // With scaleSpeed 1 the grow takes one second; with scaleSpeed 2 _timer reaches 1
            // after half a second.
            _timer += Time.deltaTime * scaleSpeed;

            float scale = scaleCurve.Evaluate(_timer);

            transform.localScale = new Vector3(scale, scale, 1);

            if (_timer >= 1)
            {
                SetupItems();
            }
        }
        else if (_hiding)
        {
            // Shrinking advances twice as fast as growing and reads the curve backwards through 1
            // - _timer, so a curve ending at 1 starts the shrink at full size.
            _timer += Time.deltaTime * scaleSpeed * 2f;

            if (_timer >= 1)
            {
                _hiding = false;
                // Clamping to 1 makes the last scale applied use the curve value at 0 before the
                // object goes inactive.
                _timer = 1;

                gameObject.SetActive(false);
            }

            float scale = scaleCurve.Evaluate(1f - _timer);

            transform.localScale = new Vector3(scale, scale, 1);
        }
    }

    public void Btn1Selected()
    {
        item.btn1Delegate(_parentMenu);
    }

    public void Btn2Selected()
    {
        item.btn2Delegate(_parentMenu);
    }

    public void ReplayButtonSelected()
    {
        if (item == null || item.loadedVideo == null)
        {
            return;
        }

        // Plays the loaded video's URL through the Everyplay player.
        Everyplay.PlayVideoWithURL(item.loadedVideo.videoURL);
    }
}
