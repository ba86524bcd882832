/*
 * Shows one selectable item, such as a car, in a scroll view: its image, a name label, and
 * optional info-button and question-mark parts. CreateScrollViewItem sets the item up once from
 * its sprites and lock state. When more than one sprite is given, Update cycles through them on a
 * real-time timer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarSelectionScrollViewItem : ScrollViewItem
{
    [HideInInspector]
    public string name;
    public GameObject nameObj;
    public GameObject infobuttonObj;
    public GameObject imageObj;
    public GameObject questionMark;
    public GameObject trophyImage;
    public GameObject trophyLabel;

    [HideInInspector]
    public Sprite[] sprites;

    public int objectId;
    public bool isLocked;

    //Rotating Stuff

    private Image _image;
    private float _rotateInterval = 0.5f;
    private bool rotate = false;

    private float _timer;
    private int _frame;

	private Sprite[] rotatingSprites;

	private MenuHandler _menuHandlerScript;

    /// <summary>
    /// Shows the next sprite every 0.5 s, resizing the image to that sprite's rect, and wraps to 0
    /// at the end. Dividing by timeScale keeps real-time pacing for a nonzero scale: at timeScale
    /// 0.5 a 0.008 s delta counts as 0.016 s. Frame 0 is already shown at setup, so three sprites
    /// appear as 0, 0, 1, 2, 0 at 0, 0.5, 1.0, 1.5 and 2.0 s.
    /// </summary>
    private void Update()
    {
        if (rotate)
        {
            _timer += Time.deltaTime / Time.timeScale;
            if (_timer >= _rotateInterval)
            {
                _timer = 0;
                _image.rectTransform.sizeDelta = new Vector2(rotatingSprites[_frame].rect.width, rotatingSprites[_frame].rect.height);
                _image.sprite = rotatingSprites[_frame];
                ++_frame;
                if (_frame >= rotatingSprites.Length)
                {
                    _frame = 0;
                }
            }
        }
    }

    /// <summary>
    /// With no sprites it logs an error and returns after storing only the name and lock state.
    /// Red-side items are mirrored by negating the x scale. Locked items are tinted black. Without
    /// an info button, the label shows the localized "locked" text or the name; with one, the name
    /// is stored but the label is hidden.
    /// </summary>
    public void CreateScrollViewItem(string name, Sprite[] sprite, bool hasButton, bool hasQuestionMark, bool locked,
        Utils.ItemType itemType, bool isBlue, int id = -1)
    {
        this.name = name;
        isLocked = locked;
        if (sprite == null || sprite.Length == 0)
        {
            Debug.LogError("No sprite for: " + name);
            return;
        }

        _image = imageObj.GetComponent<Image>();
        _image.rectTransform.sizeDelta = new Vector2(sprite[0].rect.width, sprite[0].rect.height);

        if (!isBlue)
        {
            _image.rectTransform.localScale = new Vector2(-_image.rectTransform.localScale.x, _image.rectTransform.localScale.y);
        }

        if (locked)
        {
            _image.color = Color.black;
        }

        if (!hasButton)
        {
            infobuttonObj.SetActive(false);
            if (locked)
            {
                nameObj.GetComponent<Text>().text = SingletonBase<LocalizationManager>.Instance.GetString("locked");
            }
            else
            {
                nameObj.GetComponent<Text>().text = name;
            }
        }
        else
        {
            nameObj.GetComponent<Text>().text = name;
            nameObj.SetActive(false);
        }

        if (!hasQuestionMark)
        {
            questionMark.SetActive(false);
        }
        SetImageContent(sprite[0]);
        if (sprite.Length > 1)
        {
            rotatingSprites = sprite;
            rotate = true;
        }
    }

    /// <summary>
    /// Also sets any LayoutElement's preferred size to the sprite's pixel rect, so a layout group
    /// spaces items by their own sprite sizes.
    /// </summary>
    private void SetImageContent(Sprite sprite)
    {
        _image.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        _image.sprite = sprite;
        LayoutElement le = GetComponent<LayoutElement>();
        if (le != null)
        {
            le.preferredWidth = sprite.rect.width;
            le.preferredHeight = sprite.rect.height;
        }
    }
}
