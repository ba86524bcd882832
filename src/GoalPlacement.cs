/*
 * Draws a 63 by 100 gizmo texture in the editor, re-centring the rectangle on the object's
 * position before each draw.
 */
using UnityEngine;


public class GoalPlacement : MonoBehaviour {

    [Header("Goal Gizmo")]
    [Header("Plane Settings")]
    public Texture2D img;

    [Header("Goal Base Settings")]
    public bool IsRedGoal = true;

    Rect rect = new Rect(0, 0, 63, 100);

    public void OnDrawGizmos(){
        UpdateSize();
        Gizmos.DrawGUITexture(rect, img);
    }

    void UpdateSize()
    {
        rect.x = transform.position.x - 63f/2;
        rect.y = transform.position.y - 50;
    }

	
}
