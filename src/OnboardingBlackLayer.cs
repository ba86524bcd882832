/*
 * Dims the screen during onboarding and lifts each phase's listed objects above the dimming layer.
 * Update watches the player's game phase, and on a change SetPhase queues that phase's objects and
 * strips the previous phase's. UpdateSorting then gives each queued object that is active its own
 * override-sorting Canvas and raycaster, one order above this layer's canvas, and drops it from
 * the queue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OnboardingBlackLayer : MonoBehaviour {
    public GameObject[] onboardingPhase1ActiveObjects;
    public GameObject[] onboardingPhase2ActiveObjects;
    public GameObject[] onboardingPhase3ActiveObjects;
    public GameObject[] onboardingPhase4ActiveObjects;

    private Image _blackLayer;
    private Canvas _myCanvas;
    private int _currentPhase;
    private List<GameObject> _objectsToSort = new List<GameObject>();
    public bool ignorePhase = false;

    private void Awake() {
        _blackLayer = GetComponent<Image>();
        _myCanvas = GetComponent<Canvas>();
    }

    private void Start() {
        transform.localScale = new Vector3(1, 1, 1);
    }

    private void OnEnable() {
        if (!ignorePhase) {
            // Setting -1 makes the next Update call SetPhase for any stored phase other than -1.
            // With ignorePhase set, the current phase is kept across re-enables.
            _currentPhase = -1;
        }
    }

    private void OnDisable() {
        ResetSorting(onboardingPhase1ActiveObjects);
        ResetSorting(onboardingPhase2ActiveObjects);
        _objectsToSort.Clear();
    }


    private void Update() {
        if (SingletonBase<GameManager>.Instance.PlayerData.gamePhase != _currentPhase && !ignorePhase) {
            SetPhase(SingletonBase<GameManager>.Instance.PlayerData.gamePhase);
        }

        UpdateSorting();
    }


    private void SetPhase(int phase) {
        _objectsToSort.Clear();
        // Phase 0 hides the dimming image, phases 1 to 3 switch to that phase's objects, and any
        // other value strips phase 3's objects and deactivates this layer.
        if (phase == 0) {
            _blackLayer.enabled = false;
        } else if (phase == 1) {
            SetSorting(onboardingPhase1ActiveObjects);
        } else if (phase == 2) {
            ResetSorting(onboardingPhase1ActiveObjects);
            SetSorting(onboardingPhase2ActiveObjects);
        } else if (phase == 3) {
            ResetSorting(onboardingPhase2ActiveObjects);
            SetSorting(onboardingPhase3ActiveObjects);
        } else {
            ResetSorting(onboardingPhase3ActiveObjects);
            gameObject.SetActive(false);
        }

        _currentPhase = phase;
    }


    public void SetSorting(GameObject[] objects) {
        _blackLayer.enabled = true;
        foreach (GameObject obj in objects) {
            _objectsToSort.Add(obj);
        }
    }

    /// <summary>
    /// The GraphicRaycaster is removed first because it requires a Canvas, which cannot be
    /// destroyed while the raycaster is still attached.
    /// </summary>
    public void ResetSorting(GameObject[] objects) {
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
        // Runs backwards because entries are removed inside the loop. Inactive objects stay queued
        // and are retried every frame until they become active.
        for (int i = _objectsToSort.Count - 1; i >= 0; i--) {
            GameObject obj = _objectsToSort[i];
            if (obj.activeInHierarchy) {
                Canvas canvas = obj.GetComponent<Canvas>();
                if (canvas == null) {
                    canvas = obj.AddComponent<Canvas>();
                }
                canvas.overrideSorting = true;
                canvas.sortingLayerName = _myCanvas.sortingLayerName;
                // One above the layer's sorting order puts the object over the dimming image, and
                // the added raycaster lets it receive clicks there.
                canvas.sortingOrder = _myCanvas.sortingOrder + 1;

                GraphicRaycaster gr = obj.GetComponent<GraphicRaycaster>();
                if (gr == null) {
                    gr = obj.AddComponent<GraphicRaycaster>();
                }
                _objectsToSort.Remove(obj);
            }
        }
    }
}
