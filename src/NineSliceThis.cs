/*
 * Sizes four corner RectTransforms so together they frame SliceToThis, and recomputes only when
 * its sizeDelta changes. Each corner takes half the width and half the height plus its side
 * paddings. lockUp or lockDown flattens that edge's corners to their padding, and the opposite
 * corners get the full height.
 */
using UnityEngine;
using UnityEngine.UI;


public class NineSliceThis : MonoBehaviour {

    public RectTransform UpperLeft;
    public RectTransform UpperRight;
    public RectTransform LowerRight;
    public RectTransform LowerLeft;

    public RectTransform SliceToThis;

    public float paddingUp;
    public float paddingRight;
    public float paddingDown;
    public float paddingLeft;

    public bool lockDown;
    public bool lockUp;

    private float width;
    private float height;

    private void Update()
    {
        if (width != SliceToThis.sizeDelta.x || height != SliceToThis.sizeDelta.y)
        {
            width = SliceToThis.sizeDelta.x;
            height = SliceToThis.sizeDelta.y;

            // Example: SliceToThis 200x100 with lockUp, paddingLeft 10, paddingUp 5 and
            // paddingDown 5 gives height 200, UpperLeft 110x5 and LowerLeft 110x105.
            if (lockDown || lockUp)
            {
                height *= 2;
            }

            if (lockUp)
            {
                UpperLeft.sizeDelta = new Vector2(width / 2 + paddingLeft, paddingUp);
                UpperRight.sizeDelta = new Vector2(width / 2 + paddingRight, paddingUp);
            }
            else
            {
                UpperLeft.sizeDelta = new Vector2(width / 2 + paddingLeft, height / 2 + paddingUp);
                UpperRight.sizeDelta = new Vector2(width / 2 + paddingRight, height / 2 + paddingUp);
            }

            if (lockDown)
            {
                LowerRight.sizeDelta = new Vector2(width / 2 + paddingRight, paddingDown);
                LowerLeft.sizeDelta = new Vector2(width / 2 + paddingLeft, paddingDown);
            }
            else
            {
                LowerRight.sizeDelta = new Vector2(width / 2 + paddingRight, height / 2 + paddingDown);
                LowerLeft.sizeDelta = new Vector2(width / 2 + paddingLeft, height / 2 + paddingDown);
            }
        }
    }

}
