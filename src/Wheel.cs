/*
 * Drives a reel of sprites for a casino-style or upgrade wheel, plus a press effect on its frame.
 * index walks through casinoImages cyclically. Start fills image4 down to image1 with consecutive
 * sprites. UpdateImages moves each sprite one slot toward image4 and loads the next one into
 * image1. UpdateUpgradeImages moves image2's sprite into image1 and loads the next one into
 * image2. The pointer handlers lower image1's grandparent RectTransform by 5 while the press is
 * held over it, and moved records that the offset is applied so it is undone only once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Wheel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{

    public Sprite[] casinoImages;

    public Image image4 = null;
    public Image image3 = null;
    public Image image2 = null;
    public Image image1 = null;

    public bool isUpgradeWheel = false;

    /// <summary>
    /// The next casinoImages position to load; it can equal the array length after a load, and the
    /// update methods wrap it before they use it.
    /// </summary>
    private int index = 0;
    private bool spin = true;
    private bool active = true;
    private bool heldDown = false;
    private bool moved = false;

    public void OnEnable()
    {
        heldDown = false;
        // If the object was disabled while pressed, the 5-unit offset was never undone;
        // re-enabling the object restores it and clears the press.
        if (moved)
        {
            Vector2 v = image1.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition;
            v.y += 5;
            image1.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition = v;
            moved = false;
        }
    }

    public void Start()
    {
        if (isUpgradeWheel)
        {
            // The upgrade wheel only skips sprite 0 here, so its first UpdateUpgradeImages loads
            // casinoImages[1].
            index++;
        }
        else
        {
            // With three sprites, image4 gets sprite 0, image3 sprite 1 and image2 sprite 2, and
            // index wraps to 0. Then image1 gets sprite 0 and index ends at 1. The next
            // UpdateImages makes image4 to image1 show sprites 1, 2, 0, 1.
            if (image4 != null)
            {
                image4.sprite = casinoImages[index];
                image4.SetNativeSize();
                index++;
                if (index >= casinoImages.Length)
                {
                    index = 0;
                }
            }
            if (image3 != null)
            {
                image3.sprite = casinoImages[index];
                image3.SetNativeSize();
                index++;
                if (index >= casinoImages.Length)
                {
                    index = 0;
                }
            }
            if (image2 != null)
            {
                image2.sprite = casinoImages[index];
                image2.SetNativeSize();
                index++;
                if (index >= casinoImages.Length)
                {
                    index = 0;
                }
            }
            {
                // image1 must be assigned, and index is left unwrapped here for the update methods
                // to wrap.
                image1.sprite = casinoImages[index];
                image1.SetNativeSize();
                index++;
            }
        }
    }

    public void UpdateImages()
    {
        // image1's parent, which holds the reel, is returned to its anchor as the sprites shift
        // one slot.
        image1.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);

        image4.sprite = image3.sprite;
        image4.SetNativeSize();
        image3.sprite = image2.sprite;
        image3.SetNativeSize();
        image2.sprite = image1.sprite;
        image2.SetNativeSize();

        // Subtracting the length brings index back into range before it is used.
        if (index >= casinoImages.Length)
        {
            index -= casinoImages.Length;
        }
        image1.sprite = casinoImages[index];
        image1.SetNativeSize();
        index++;
    }

    public void UpdateUpgradeImages()
    {
        image1.sprite = image2.sprite;
        image1.SetNativeSize();
        // The visibility of the first child's Image moves along with the sprite from image2 to
        // image1.
        image1.transform.GetChild(0).GetComponent<Image>().enabled = image2.transform.GetChild(0).GetComponent<Image>().enabled;
        if (index >= casinoImages.Length)
        {
            index -= casinoImages.Length;
        }
        image2.sprite = casinoImages[index];
        image2.SetNativeSize();

        // Upgrade sprite names must be title_upgrade_car_ followed by an integer; otherwise
        // int.Parse throws and index does not advance.
        int carID = int.Parse(casinoImages[index].name.Replace("title_upgrade_car_", string.Empty));
        index++;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 v = image1.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition;
        v.y -= 5;
        image1.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition = v;
        heldDown = true;
        moved = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (moved)
        {
            Vector2 v = image1.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition;
            v.y += 5;
            image1.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition = v;
            moved = false;
        }
        heldDown = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (heldDown)
        {
            Vector2 v = image1.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition;
            v.y -= 5;
            image1.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition = v;
            moved = true;
        }
    }

    /// <summary>
    /// Leaving while held lifts the frame and clears moved, so a release outside leaves no offset;
    /// entering again lowers the frame again.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (heldDown)
        {
            Vector2 v = image1.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition;
            v.y += 5;
            image1.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition = v;
            moved = false;
        }
    }
}
