/*
 * Drives the classic-mode score display: two rows of blank and filled stars, a score text, a win
 * text and one spinner per side. While enabled it listens to the static BaseScene events.
 * GameStateChanged hides spinners when a round starts, resets stars and star-group positions when
 * a game starts, and sets the MoveStars animator flag when a game ends. PlayerScored picks the
 * message, colour and star for the scoring player. Awake runs first and, on a client that is not
 * also the server, swaps every player-1 and player-2 star array, text key, colour and spinner, so
 * all later code sees the swapped sides.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClassicModeUI : MonoBehaviour
{
    public GameObject sliderPanel;
    /// <summary>
    /// Blank and score star arrays for a side are indexed in parallel: lighting a score star hides
    /// the blank star at the same index.
    /// </summary>
    public GameObject[] p1BlancStars;
    public GameObject[] p1ScoreStars;
    public GameObject[] p2BlancStars;
    public GameObject[] p2ScoreStars;

    public GameObject scoreText;
    public GameObject winText;

    public GameObject redSpinner;
    public GameObject blueSpinner;

    private Animator _myAnimator;
    private SliderPanel _sliderPanelScript;
    private LocalizationManager _lman;
    private BaseScene _sceneScript;
    private GameManager _gman;

    /// <summary>
    /// Starting anchored positions of the P1GrayStars and P2GrayStars objects, captured in Awake
    /// and written back when a new game starts.
    /// </summary>
    private Vector2 blueStarOrigAnchors;
    private Vector2 redStarOrigAnchors;

    /// <summary>
    /// Localization keys passed to LocalizationManager.GetString when a side scores or wins.
    /// </summary>
    string blueWinsText = "blue_wins";
    string blueScoresText = "blue_scores";
    string redWinsText = "red_wins";
    string redScoresText = "red_scores";

    Color p1Color = new Color32(67, 167, 248, 255);
    Color p2Color = new Color32(255, 44, 51, 255); // red

    /// <summary>
    /// Handlers are added here and the same ones removed in OnDisable, so the static BaseScene
    /// events stop calling into this panel while it is disabled.
    /// </summary>
    private void OnEnable()
    {
        BaseScene.PlayerScored += PlayerScored;
        BaseScene.GameStateChanged += GameStateChanged;
    }

    private void OnDisable()
    {
        BaseScene.PlayerScored -= PlayerScored;
        BaseScene.GameStateChanged -= GameStateChanged;
    }

    private void Awake()
    {
        // Check if active player is player1
        if (!NetworkServer.active && NetworkClient.active) // Active player is player 2 - switch star sides and names
        {
            var tempGoArray = p1BlancStars; p1BlancStars = p2BlancStars; p2BlancStars = tempGoArray; // Switch blanc stars
            tempGoArray = p1ScoreStars; p1ScoreStars = p2ScoreStars; p2ScoreStars = tempGoArray; // Switch score stars

            var tempString = blueWinsText; blueWinsText = redWinsText; redWinsText = tempString; // switch win texts
            tempString = blueScoresText; blueScoresText = redScoresText; redScoresText = tempString; // switch score texts

            var tempColor = p1Color; p1Color = p2Color; p2Color = tempColor; // switch player colors

            var tempSpinner = blueSpinner; blueSpinner = redSpinner; redSpinner = tempSpinner; // switch spinners
        }

        // Scores are reset after any swap, so each star set starts with its blank stars on and its
        // score stars off.
        _myAnimator = GetComponent<Animator>();
        scoreText.SetActive(false);
        winText.SetActive(false);
        ResetScores();

        // GameObject.Find only returns active objects, so both star groups must be active when
        // Awake runs, or GetComponent is called on null and throws.
        blueStarOrigAnchors = GameObject.Find("P1GrayStars").GetComponent<RectTransform>().anchoredPosition;
        redStarOrigAnchors = GameObject.Find("P2GrayStars").GetComponent<RectTransform>().anchoredPosition;
    }

    // Use this for initialization
    private void Start()
    {
        // PlayerScored uses these cached singletons; the scene script is found through the object
        // named by Loader.SCENE_MANAGER_NAME.
        _gman = GameManager.Instance;
        _lman = LocalizationManager.Instance;
        _sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
    }

    private void GameStateChanged(GameStateEvent gameStateEvent)
    {
        switch (gameStateEvent)
        {
            case GameStateEvent.RoundStarted:
                {
                    // Any spinner left over from the previous score is hidden when the next round
                    // begins.
                    redSpinner.SetActive(false);
                    blueSpinner.SetActive(false);
                    break;
                }
            case GameStateEvent.RoundEnded:
                {
                    break;
                }
            case GameStateEvent.GameStarted:
                {
                    // A new game clears the stars, turns MoveStars off and puts both gray star
                    // groups back at the anchors recorded in Awake.
                    ResetScores();
                    _myAnimator.SetBool("MoveStars", false);
                    GameObject.Find("P1GrayStars").GetComponent<RectTransform>().anchoredPosition = blueStarOrigAnchors;
                    GameObject.Find("P2GrayStars").GetComponent<RectTransform>().anchoredPosition = redStarOrigAnchors;
                    break;
                }
            case GameStateEvent.GameEnded:
                {
                    // Hide side stars
                    _myAnimator.SetBool("MoveStars", true);
                    break;
                }
        }
    }

    private void PlayerScored(int player, int score, bool playerWon)
    {
        var winText = this.winText.GetComponent<Text>();
        var scoreText = this.scoreText.GetComponent<Text>();

        // score is read as the count of stars earned, so score 1 maps to index 0; an index outside
        // the star array skips the star update but still shows the text.
        var index = score - 1;
        // A won, completed active mission takes priority over the player checks below; it lights
        // the player-1 set at the plain index, without the mirroring used further down, and leaves
        // the blank star as it is.
        if (playerWon && _gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.completed)
        {
            scoreText.text = _lman.GetString("mission_complete");
            scoreText.color = new Color32(67, 167, 248, 255);

            scoreText.gameObject.SetActive(true);

            if (index >= 0 && index < p1ScoreStars.Length)
            {
                p1ScoreStars[index].SetActive(true);
                p1ScoreStars[index].GetComponent<Animator>().SetTrigger("Run");
            }
        }
        else if (player == 0)
        {
            // player 0 means a tie: only the green tie text is shown and no star is lit.
            scoreText.text = _lman.GetString("tie");
            scoreText.color = new Color32(115, 223, 74, 255);

            scoreText.gameObject.SetActive(true);
        }
        else if (player == 1)
        {
            if (playerWon)
            {
                // Show winning text
                winText.text = _lman.GetString(blueWinsText);
                winText.color = p1Color;
                this.winText.SetActive(true);
            }
            else
            {
                // Show normal score text
                scoreText.text = _lman.GetString(blueScoresText);
                scoreText.color = p1Color;
                this.scoreText.SetActive(true);
            }

            // animate star
            // Eneble and animate correct star
            if (index >= 0 && index < p1ScoreStars.Length)
            {
                // On a client that is not the server, this row fills from the other end: with 3
                // stars, score 1 lights index 2 on the client and index 0 on the host.
                int finalIndex = (!NetworkServer.active && NetworkClient.active) ? p1BlancStars.Length - 1 - index : index;

                p1ScoreStars[finalIndex].SetActive(true);
                p1BlancStars[finalIndex].SetActive(false); // Disable blank star
                p1ScoreStars[finalIndex].GetComponent<Animator>().SetTrigger("Run");
            }
        }
        else if (player == 2)
        {
            var _gman = GameManager.Instance;
            // A failed active mission replaces the red score or win text with the whoops message,
            // but the red star below is still lit.
            if (_gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.Failed())
            {
                scoreText.text = _lman.GetString("whoops");
                scoreText.color = new Color32(255, 44, 51, 255);

                scoreText.gameObject.SetActive(true);
            }
            else if (playerWon)
            {
                // Show winning text
                winText.text = _lman.GetString(redWinsText);
                winText.color = p2Color;
                this.winText.SetActive(true);
            }
            else
            {
                // Show normal score text
                scoreText.text = _lman.GetString(redScoresText);
                scoreText.color = p2Color;
                this.scoreText.SetActive(true);
            }

            // animate star
            // Eneble and animate correct star
            if (index >= 0 && index < p2ScoreStars.Length)
            {
                // Player 2 is mirrored the other way: with 3 stars, score 1 lights index 2 on the
                // host and index 0 on a client.
                int finalIndex = (!NetworkServer.active && NetworkClient.active) ? index : p2BlancStars.Length - 1 - index;

                p2ScoreStars[finalIndex].SetActive(true);
                p2BlancStars[finalIndex].SetActive(false); // Disable blank star
                p2ScoreStars[finalIndex].GetComponent<Animator>().SetTrigger("Run");
            }
        }

        // Spinners are shown only for an ordinary score, not a win, and only when the quality
        // level is other than 0.
        if (!playerWon)
        {
            if (_gman.matchSettings.gameMode != Utils.GameMode.Multiplayer)
            {
                var postAction = new Slider.BtnDelegate(_sceneScript.PlayReplay);
                Debug.LogError("Round End");
            }

            if (player == 1)
            {
                // Must use the same mirrored index as the star lit above so the spinner lands on
                // it; scores outside the star array skip the spinner, as above.
                int starIndex = (!NetworkServer.active && NetworkClient.active) ? p1BlancStars.Length - 1 - index : index;

                if (index >= 0 && index < p1ScoreStars.Length && QualitySettingsManager.Instance.GetQualityLevel() != 0)
                {
                    // Show blue spinner
                    ShowSpinnerAtPosition(blueSpinner, p1ScoreStars[starIndex].transform.position);
                }
            }
            else if (player == 2)
            {
                // Same mirrored index as the red star lit above, so the spinner sits on that star.
                int starIndex = (!NetworkServer.active && NetworkClient.active) ? index : p2BlancStars.Length - 1 - index;

                if (index >= 0 && index < p2ScoreStars.Length && QualitySettingsManager.Instance.GetQualityLevel() != 0)
                {
                    // Show red spinner
                    ShowSpinnerAtPosition(redSpinner, p2ScoreStars[starIndex].transform.position);
                }
            }
        }

        // The event name is 1p Classic Completed when player 2 is AI and 2p Classic Completed
        // otherwise; any winner other than player 1 is reported as p2.
        if (playerWon)
        {
            // Analytics
            var game_case = _gman.matchSettings.p2AIOn ? "1p Classic" : "2p Classic";
            var winnerCase = player == 1 ? "p1" : "p2";
            var param = new Dictionary<string, string> { { "winner", winnerCase } };
            AnalyticsController.Event(game_case + " Completed", new string[] { "Game" }, param);
        }
    }

    private void ShowSpinnerAtPosition(GameObject spinner, Vector3 position)
    {
        // The spinner is moved before it is activated, so it first appears at the star's world
        // position.
        spinner.transform.position = position;
        spinner.SetActive(true);
    }

    private void ResetScores()
    {
        // Runs in Awake and at GameStarted, showing every blank star and hiding every score star
        // on both sides.
        foreach (var item in p1ScoreStars) item.SetActive(false);
        foreach (var item in p2ScoreStars) item.SetActive(false);

        foreach (var item in p1BlancStars) item.SetActive(true);
        foreach (var item in p2BlancStars) item.SetActive(true);
    }
}
