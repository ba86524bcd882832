/*
 * Extends a sound button so that one selection-state change also swaps sprites on extra images and
 * moves extra objects to per-state anchored positions, before the base transition runs. Each image
 * swap calls the SpriteSwapped hook, which subclasses override to react to the state actually
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiImageButton : SoundButton {
    public SwappableImage[] otherImagesToSwap;
    public OffsettableObject[] objectsToOffset;

    /// <summary>
    /// Sprite set for one extra image. A null sprite for a state leaves the image unchanged in that
    /// state.
    /// </summary>
    [System.Serializable]
    public class SwappableImage {
        public Image image;
        public Sprite normalSprite;
        public Sprite disabledSprite;
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
    }

    /// <summary>
    /// Anchored positions for one extra RectTransform object in the pressed, highlighted and normal
    /// states.
    /// </summary>
    [System.Serializable]
    public class OffsettableObject {
        public GameObject obj;
        public Vector2 normalPos;
        public Vector2 pressedPos;
        public Vector2 highlightedPos;
    }

    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// Disabled and any other state leave both sprites and positions unchanged. Entries with a null
    /// image or object are skipped.
    /// </summary>
    protected override void DoStateTransition(Selectable.SelectionState state, bool instant) {
        foreach (var swappable in this.otherImagesToSwap) {
            if (swappable.image == null) continue;

            switch (state) {
                case Selectable.SelectionState.Pressed:
                    if (swappable.pressedSprite != null) {
                        swappable.image.sprite = swappable.pressedSprite;
                        // The hook fires once per image swapped, so with three images a single
                        // press calls it three times.
                        this.SpriteSwapped(Selectable.SelectionState.Pressed);
                    }
                    break;
                // Highlighted falls back to the normal sprite when none is set and then reports
                // Normal to the hook. Subclasses therefore see the state whose sprite is on
                // screen.
                case Selectable.SelectionState.Highlighted:
                    if (swappable.highlightedSprite != null) {
                        swappable.image.sprite = swappable.highlightedSprite;
                        this.SpriteSwapped(Selectable.SelectionState.Highlighted);
                    } else if (swappable.normalSprite != null) {
                        swappable.image.sprite = swappable.normalSprite;
                        this.SpriteSwapped(Selectable.SelectionState.Normal);                        
                    }
                    break;
                case Selectable.SelectionState.Normal:
                    if (swappable.normalSprite != null) {
                        swappable.image.sprite = swappable.normalSprite;
                        this.SpriteSwapped(Selectable.SelectionState.Normal);
                    }
                    break;
                case Selectable.SelectionState.Disabled:
                    {

                        break;
                    }
                default:
                    break;
            }
        }

        foreach (var offsettable in this.objectsToOffset) {
            if (offsettable.obj == null) continue;

            switch (state) {
                case Selectable.SelectionState.Pressed:
                    offsettable.obj.GetComponent<RectTransform>().anchoredPosition = offsettable.pressedPos;
                    break;
                case Selectable.SelectionState.Highlighted:
                    offsettable.obj.GetComponent<RectTransform>().anchoredPosition = offsettable.highlightedPos;
                    break;
                case Selectable.SelectionState.Normal:
                    offsettable.obj.GetComponent<RectTransform>().anchoredPosition = offsettable.normalPos;
                    break;
                case Selectable.SelectionState.Disabled:
                    {

                        break;
                    }
                default:
                    break;
            }
        }

        base.DoStateTransition(state, instant);
    }

    /// <summary>
    /// Empty by default. It is called after each sprite swap with the state that was applied.
    /// </summary>
    protected virtual void SpriteSwapped(Selectable.SelectionState state) {

    }
}
