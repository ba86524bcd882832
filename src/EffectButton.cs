/*
 * Drives an Animator spin from pointer events: pressing slows the spin, leaving the button speeds
 * it up again, and re-entering while still pressed slows it again. speedUp records the current
 * direction, so each trigger fires only on a change.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EffectButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    bool heldDown = false;
    bool speedUp = true;
    public GameObject spinningCore;

    public void StartSpin()
    {
        // Begin fires only while the spin is in its sped-up state.
        if (speedUp)
        {
            GetComponent<Animator>().SetTrigger("Begin");
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (spinningCore != null)
        {
            SlowDown();
        }
        heldDown = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (spinningCore != null)
        {
            SpeedUp();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (spinningCore != null)
        {
            if (heldDown)
            {
                SlowDown();
            }
        }
    }

    /// <summary>
    /// Release only clears heldDown; the spin stays slow until the pointer leaves.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        heldDown = false;
    }

    void SlowDown()
    {
        if (speedUp)
        {
            GetComponent<Animator>().SetTrigger("SlowDown");
            speedUp = false;
        }
    }

    void SpeedUp()
    {
        if (!speedUp)
        {
            GetComponent<Animator>().SetTrigger("SpeedUp");
            speedUp = true;
        }
    }
}
