/*
 * A single shared dimming layer driven by other code. AddToHighlight queues objects, and each
 * frame UpdateSorting raises any queued object that has become active above the layer with its own
 * Canvas and raycaster, moving it to the highlighted list. The dimming image is enabled only while
 * at least one object is highlighted. ResetHighlight undoes the raise for all, one or a given set
 * of objects, and Hide clears both lists before deactivating the layer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OnboardingBlackLayerV2 : SingletonBase<OnboardingBlackLayerV2> {
    private Image _blackLayer;
    private Canvas _myCanvas;
    private List<GameObject> _objectsToHighlight = new List<GameObject>();
    private List<GameObject> _highlightedObjects = new List<GameObject>();

    protected override void OnAwake() {
        base.OnAwake();
        _blackLayer = GetComponent<Image>();
        _myCanvas = GetComponent<Canvas>();

        transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// HardReset runs first so that no raised object keeps its Canvas while the layer is hidden.
    /// </summary>
    public void Hide() {
        HardReset();
        gameObject.SetActive(false);
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    private void Update() {
        UpdateSorting();
    }

    public void HardReset() {
        ResetHighlight();
        ResetWaitingForHightlight();
    }

    public void ResetWaitingForHightlight() {
        _objectsToHighlight.Clear();
    }

    public void AddToHighlight(GameObject ob) {
        _objectsToHighlight.Add(ob);
    }

    /// <summary>
    /// The raycaster is removed before the Canvas because it requires one. The highlighted list is
    /// emptied afterwards, and objects still waiting in the queue are unaffected.
    /// </summary>
    public void ResetHighlight() {
        foreach (GameObject obj in _highlightedObjects) {
            GraphicRaycaster gr = obj.GetComponent<GraphicRaycaster>();
            if (gr != null) {
                DestroyImmediate(gr);
            }
            Canvas canvas = obj.GetComponent<Canvas>();
            if (canvas != null) {
                DestroyImmediate(canvas);
            }
        }
        _highlightedObjects.Clear();
    }

    /// <summary>
    /// Removes the raise from one highlighted object. An object not in the list is ignored, and
    /// only the first match is removed.
    /// </summary>
    public void ResetHighlight(GameObject ob) {
        int objIndex = -1;
        for (int i = 0; i < _highlightedObjects.Count; i++) {
            if (ob == _highlightedObjects[i]) {
                GraphicRaycaster gr = _highlightedObjects[i].GetComponent<GraphicRaycaster>();
                if (gr != null) {
                    DestroyImmediate(gr);
                }
                Canvas canvas = _highlightedObjects[i].GetComponent<Canvas>();
                if (canvas != null) {
                    DestroyImmediate(canvas);
                }
                objIndex = i;
                break;
            }
        }

        if (objIndex >= 0) {
            _highlightedObjects.RemoveAt(objIndex);
        }
    }

    /// <summary>
    /// Strips components from the given objects without touching either list, so an object still in
    /// the highlighted list stays counted for the dimming check.
    /// </summary>
    public void ResetHighlight(GameObject[] objects) {
        foreach (GameObject obj in objects) {
            GraphicRaycaster gr = obj.GetComponent<GraphicRaycaster>();
            if (gr != null) {
                DestroyImmediate(gr);
            }
            Canvas canvas = obj.GetComponent<Canvas>();
            if (canvas != null) {
                DestroyImmediate(canvas);
            }
        }
    }

    public void UpdateSorting() {
        for (int i = _objectsToHighlight.Count - 1; i >= 0; i--) {
            GameObject obj = _objectsToHighlight[i];
            if (obj.activeInHierarchy) {
                Canvas canvas = obj.GetComponent<Canvas>();
                if (canvas == null) {
                    canvas = obj.AddComponent<Canvas>();
                }
                canvas.overrideSorting = true;
                canvas.sortingLayerName = _myCanvas.sortingLayerName;
                canvas.sortingOrder = _myCanvas.sortingOrder + 1;

                GraphicRaycaster gr = obj.GetComponent<GraphicRaycaster>();
                if (gr == null) {
                    gr = obj.AddComponent<GraphicRaycaster>();
                }
                _objectsToHighlight.Remove(obj);
                _highlightedObjects.Add(obj);
            }
        }

        // Example: one highlighted object enables the image. After ResetHighlight empties the
        // list, the next frame disables it.
        if (_highlightedObjects.Count <= 0) {
            _blackLayer.enabled = false;
        } else {
            _blackLayer.enabled = true;
        }
    }
}
