/*
 * Invokes the attached Button's onClick when a press that began on this object is released; it
 * does nothing without a Button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnClickUp : MonoBehaviour, IPointerUpHandler
{

    Button btn;
    public ScrollRect sr;

    public void OnPointerUp(PointerEventData eventData)
    {
        btn = GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.Invoke();
        }
    }
}
