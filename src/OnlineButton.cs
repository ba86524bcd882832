/*
 * Moves the top edge of a mask rectangle with the button state, using the SpriteSwapped hook of
 * the multi-image base.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineButton : MultiImageButton {
    public RectTransform mask;
    public float highlightOffsetY;
    public float defaultOffsetY;

    protected override void Awake() {
        base.Awake();
        // The serialized defaultOffsetY is overwritten here with the mask's top offset, and the
        // Normal state later restores that value.
        this.defaultOffsetY = mask.offsetMax.y;
    }

    protected override void SpriteSwapped(Selectable.SelectionState state) {
        base.SpriteSwapped(state);
        
        // Pressed and Highlighted share highlightOffsetY, and Disabled leaves the mask where it
        // is.
        switch (state) {
            case Selectable.SelectionState.Pressed:
                mask.offsetMax = new Vector2(mask.offsetMax.x, this.highlightOffsetY);
                break;
            case Selectable.SelectionState.Highlighted:
                mask.offsetMax = new Vector2(mask.offsetMax.x, this.highlightOffsetY);
                break;
            case Selectable.SelectionState.Normal:
                mask.offsetMax = new Vector2(mask.offsetMax.x, this.defaultOffsetY);
                break;
            case Selectable.SelectionState.Disabled:
                {

                    break;
                }
            default:
                break;
        }
    }
}
