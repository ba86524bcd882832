/*
 * Shows a configurable popup whose texts, image, two button callbacks and optional display time
 * are stored by Init and applied when the object is enabled. OnEnable and OnDisable do nothing
 * until Init has run. OnDisable clears the content, callbacks and button listeners and resets the
 * initialized flag, so each showing needs a new Init before activation. A positive display time
 * deactivates the popup after that many seconds, and Hide ignores requests meanwhile; an optional
 * scale curve animates the content while it is enabled.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Utils;

[RequireComponent(typeof(Animator))]
public class Popup : PopupBase {
    /// <summary>
    /// Parameterless callback run when one of the two buttons is clicked.
    /// </summary>
    public delegate void BtnDelegate();

    public bool useScaleAnimation;
    public GameObject titleObj;
    public GameObject descriptionObj;
    public GameObject extraText1;
    public GameObject extraText2;
    public GameObject extraText3;
    public GameObject imageObj;
    public GameObject image2Obj;
    public GameObject button1Obj;
    public GameObject button2Obj;
    public GameObject content;
    public GameObject uiParticleEffect;
    public AnimationCurve scaleCurve;
    public float scaleSpeed;

    private float _timer;

    private string _title;
    private string _description;
    private string _extraText1;
    private string _extraText2;
    private string _extraText3;
    private Sprite _sprite;
    private Vector2 _imageScale;
    private float _timeToShow;
    private bool _timedPopup;

    private BtnDelegate _btn1Delegate;
    private BtnDelegate _btn2Delegate;

    private Animator _myAnimator;
    private bool _initialized = false;

    protected override void Awake() {
        base.Awake();
        _myAnimator = GetComponent<Animator>();
    }

    protected override void Update() {
        if (useScaleAnimation) {
            // _timer is curve time, advanced at scaleSpeed per second and reset to 0 on every
            // enable. For example, scaleSpeed 2 reaches curve time 1 after half a second.
            _timer += Time.deltaTime * scaleSpeed;
            var scale = scaleCurve.Evaluate(_timer);
            content.transform.localScale = new Vector3(scale, scale, 1);
        }
    }

    protected override void OnEnable() {
        if (!_initialized) return;

        base.OnEnable();

        // Set title
        if (titleObj != null) {
            titleObj.GetComponent<Text>().text = _title;
        }

        // Set description
        if (descriptionObj != null) {
            descriptionObj.GetComponent<Text>().text = _description;
        }

        if (extraText1 != null) {
            extraText1.GetComponent<Text>().text = _extraText1;
        }

        if (extraText2 != null) {
            extraText2.GetComponent<Text>().text = _extraText2;
        }

        if (extraText3 != null) {
            extraText3.GetComponent<Text>().text = _extraText3;
        }

        if (titleObj != null) {
            titleObj.GetComponent<Text>().text = _title;
        }

        // Set image + size
        if (imageObj != null) {
            var img = imageObj.GetComponent<Image>();
            if (_sprite != null) {
                img.sprite = _sprite;
            }
            // SetNativeSize sizes the image to its sprite, and that size is then multiplied by the
            // scale. For example, a 200×100 sprite with scale (0.5, 0.5) ends at 100×50. With no
            // sprite given, the image keeps the one it already has.
            img.SetNativeSize();
            Debug.Log("image native size set " + img.GetComponent<RectTransform>().rect.size);
            var newSize = img.GetComponent<RectTransform>().rect.size;
            imageObj.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize.x * _imageScale.x, newSize.y * _imageScale.y);
        }

         // Button logic
         if (button1Obj != null) {
            var btn1 = button1Obj.GetComponent<Button>();
            // The listener reads the delegate field at click time, so once OnDisable has cleared
            // it a click does nothing.
            btn1.onClick.AddListener(() => { if (_btn1Delegate != null) _btn1Delegate(); }); // Calls the delegate                
        }

        if (button2Obj != null) {
            var btn2 = button2Obj.GetComponent<Button>();
            btn2.onClick.AddListener(() => { if (_btn2Delegate != null) _btn2Delegate(); }); // Calls the delegate
        }

        // A zero or negative time, including the default -1, leaves the popup open until it is
        // hidden.
        if (_timeToShow > 0) {
            _timedPopup = true;
            StartCoroutine(ShowForLimitedTimeRoutine());
        }
        _timer = 0.0f;
    }


    protected override void OnDisable() {
        if (!_initialized) return;

        base.OnDisable();
        
        _btn1Delegate = null;
        _btn2Delegate = null;

        if (button1Obj != null) {
            // RemoveAllListeners drops only listeners added in code, so the ones added in OnEnable
            // go while inspector-set ones remain.
            button1Obj.GetComponent<Button>().onClick.RemoveAllListeners();
        }

        if (button2Obj != null) {
            button2Obj.GetComponent<Button>().onClick.RemoveAllListeners();
        }

        _title = null;
        _description = null;
        _extraText1 = null;
        _extraText2 = null;
        _extraText3 = null;
        _sprite = null;

        _initialized = false;
        _timedPopup = false;
    }

    /// <summary>
    /// All parameters are optional. The stored values wait for the next OnEnable, so Init must come
    /// before activating the popup.
    /// </summary>
    public void Init(string title = "", string description = "", string extraText1="", string extraText2="", string extraText3="",
            Sprite image = null, Vector2 imageScale = new Vector2(), BtnDelegate btn1Del = null, BtnDelegate btn2Del = null,
            float timeToShow = -1.0f) {
        _title = title;
        _description = description;
        _extraText1 = extraText1;
        _extraText2 = extraText2;
        _extraText3 = extraText3;
        _btn1Delegate = btn1Del;
        _btn2Delegate = btn2Del;
        _sprite = image;
        _timeToShow = timeToShow;
        _imageScale = imageScale;
        // The default (0, 0) scale would shrink the image to nothing, so it is read as (1, 1).
        if (_imageScale.Equals(default(Vector2))) {
            _imageScale = Vector2.one;
        }
        _initialized = true;
    }

    public override void Hide() {
        // Timed popups ignore Hide and close only through their coroutine.
        if (_timedPopup) return;
        base.Hide();
    }

    public void SetButtonImage(GameObject buttonObj, Sprite up, Sprite down) {
        var button = buttonObj.GetComponent<Button>();
        var spriteState = button.spriteState;
        spriteState.pressedSprite = down;
        button.spriteState = spriteState;
        buttonObj.GetComponent<Image>().sprite = up;
    }

    public void OnButton1Click() {
        if (_btn1Delegate != null) {
            _btn1Delegate();
        }
    }

    public void OnButton2Click() {
        if (_btn2Delegate != null) {
            _btn2Delegate();
        }
    }

    private IEnumerator ShowForLimitedTimeRoutine() {
        // WaitForSeconds counts scaled time, so the countdown pauses while Time.timeScale is 0.
        yield return new WaitForSeconds(_timeToShow);
        gameObject.SetActive(false);
    }
}
