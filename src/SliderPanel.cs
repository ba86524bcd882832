/*
 * Controls a stack of result bars on a canvas. Start enables the replay button from Everyplay
 * state, computes six vertical slot positions from the canvas height, and hides all bars; a
 * RoundStarted event hides them again. A bar is shown by passing a SlideAction to RunSlideAction,
 * which tracks it and runs it as a coroutine that waits, positions the bar and triggers its
 * animation. HideBars cancels tracked actions that have not started. Update sets the watch-ad
 * button every frame from GameManager's adWatched flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SliderPanel : MonoBehaviour
{
    public class Animations
    {
        /// <summary>
        /// Used as Animator trigger names, so they must match the triggers defined on each bar's
        /// Animator.
        /// </summary>
        public static string slideInFromLeft = "SlideInFromLeft";
        public static string slideInFromRight = "SlideInFromRight";
    }

    public class SlideAction
    {
        GameObject target;
        string animation;
        float delay;
        Vector3 position;
        /// <summary>
        /// Set by Cancel and checked only once the delay has passed.
        /// </summary>
        bool canceled;
        public bool HasStarted { get; private set; }

        /// <summary>
        /// Stores the slider's GameObject, which must have a CanvasGroup, RectTransform and
        /// Animator, or Run fails when it gets them.
        /// </summary>
        public SlideAction(Slider target, string animation, float delay, Vector3 position)
        {
            this.target = target.gameObject;
            this.animation = animation;
            this.delay = delay;
            this.position = position;
            this.HasStarted = false;
            this.canceled = false;
        }

        public IEnumerator Run()
        {
            yield return new WaitForSeconds(delay);

            // Cancelling after this point has no effect; the action runs to the end.
            if (!canceled)
            {
                HasStarted = true;

                CanvasGroup canvasGroup = target.GetComponent<CanvasGroup>();
                target.SetActive(true);
                target.GetComponent<RectTransform>().anchoredPosition = position;
                // Alpha stays 0 from activation until a frame after the trigger is set, so the bar
                // is not drawn at its target position before the slide animation starts.
                canvasGroup.alpha = 0;
                
                yield return new WaitForEndOfFrame();
                
                target.GetComponent<Animator>().SetTrigger(animation);
                yield return 0;
                canvasGroup.alpha = 1;
            }
        }

        public void Cancel ()
        {
            canceled = true;
        }
    }

    public GameObject canvasObj;
    public Slider winPrizesBar;
    public Slider watchAdBar;
    public Slider viewReplayBar;
    public Slider scoreBar;
    public Slider missionCompleteBar;
    Slider[] bars;

    // Show positions
    [HideInInspector]
    public Vector3 position0;
    [HideInInspector]
    public Vector3 position1;
    [HideInInspector]
    public Vector3 position2;
    [HideInInspector]
    public Vector3 position3;
    [HideInInspector]
    public Vector3 position4;
    [HideInInspector]
    public Vector3 position5;
    public Button watchAdButton;
    public Image watchAdImage;
    public Sprite watchAdImageDisabled;
    public Sprite watchAdImageEnabled;
    public Button viewReplayButton;

    List<SlideAction> actions;

    private void Awake()
    {
        // 3 is only the initial capacity; the list grows as more actions are added.
        actions = new List<SlideAction>(3);
        bars = new Slider[3] { viewReplayBar, winPrizesBar, missionCompleteBar };
    }

    void Start()
    {
        
        Debug.Log("Everyplay banner: gotVideo = " + GameManager.Instance.EveryplayManager.GotVideo + " IsEnabled = " + GameManager.Instance.EveryplayManager.IsEnabled);

        if(GameManager.Instance.EveryplayManager.IsEnabled)
        {
            viewReplayButton.interactable = true;
        }
        else
        {
            viewReplayButton.interactable = false;
        }

        // Position Calculation
        float canvasHeight = canvasObj.GetComponent<RectTransform>().sizeDelta.y;
        // Example: a canvas height of 1000 gives lowestY 350, highestY 900 and deltaY 183.33. That
        // yields slots 1, 3 and 5 at 350, 533.33 and 716.67, midpoints 2 and 4 at 441.67 and 625,
        // and slot 0 at 350 - 91.67 * 1.5 = 212.5. highestY itself is never used as a slot.
        float lowestY = canvasHeight * 0.35f;
        float highestY = canvasHeight * 0.9f;
        float deltaY = (highestY - lowestY) / 3;

        // Vector2 values widen to Vector3 with z set to 0.
        position1 = new Vector2(0, lowestY);
        position3 = new Vector2(0, lowestY + deltaY);
        position5 = new Vector2(0, lowestY + deltaY * 2);
        position2 = position1 + (position3 - position1) / 2f;
        position4 = position3 + (position5 - position3) / 2f;
        position0 = new Vector2(0, lowestY - (position2.y - position1.y) * 1.5f);
        
        // Also cancels any action queued before Start ran.
        HideBars();
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable so that an inactive panel does not react to state
        // changes.
        BaseScene.GameStateChanged += GameStateChanged;
    }

    void OnDisable()
    {
        BaseScene.GameStateChanged -= GameStateChanged;
    }

    public void Update()
    {
        if (GameManager.Instance.adWatched)
        {
            watchAdButton.interactable = false;
            watchAdImage.sprite = watchAdImageDisabled;
        }
        else
        {
            watchAdButton.interactable = true;
            watchAdImage.sprite = watchAdImageEnabled;
        }
    }

    public void RunSlideAction(SlideAction slideAction)
    {
        actions.Add(slideAction);
        // The coroutine belongs to this MonoBehaviour, so deactivating the panel's GameObject
        // stops it mid-run.
        StartCoroutine(slideAction.Run());
    }

    void HideBars()
    {
        foreach (SlideAction action in actions)
        {
            if (!action.HasStarted)
            {
                action.Cancel();
            }
        }
        // Started actions are only dropped from the list; their coroutines are not stopped.
        actions.Clear();

        winPrizesBar.gameObject.SetActive(false);
        watchAdBar.gameObject.SetActive(false);
        viewReplayBar.gameObject.SetActive(false);
        scoreBar.gameObject.SetActive(false);
        missionCompleteBar.gameObject.SetActive(false);
    }

    void GameStateChanged(GameStateEvent gameStateEvent)
    {
        switch (gameStateEvent)
        {
            // Only RoundStarted has an effect; the other states are handled as no-ops.
            case GameStateEvent.RoundStarted:
                HideBars();
                break;
            case GameStateEvent.RoundEnded:
                break;
            case GameStateEvent.GameStarted:
                break;
            case GameStateEvent.GameEnded:
                break;
        }
    }
}
