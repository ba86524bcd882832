/*
 * Creates the scene manager object when the main scene wakes, attaches the scene component that
 * matches the game mode in GameManager's match settings, and copies this object's inspector values
 * onto it.
 */
using UnityEngine;

public class Loader : MonoBehaviour
{
    public static string SCENE_MANAGER_NAME = "SceneManager";

    public ParticleSystem helmetHitEffect;

    public float slowmotionSpeed;

    public GameObject victoryStarPrefab;

    public float newRoundDelay = 3f; //after this delay, the next round will be initiated

    void Awake()
    {
        // The object is created before the mode is checked, so it exists even when no branch
        // matches.
        GameObject sceneManagerObject = new GameObject();
        sceneManagerObject.name = SCENE_MANAGER_NAME;

        Utils.GameMode gameMode = GameManager.Instance.matchSettings.gameMode;

        // Football, football mission and football koth all use FootballScene; a networked match
        // uses the networked scene of its mode.
        if (gameMode == Utils.GameMode.Football || gameMode == Utils.GameMode.FootballMission)
        {
            sceneManagerObject.AddComponent<FootballScene>();
        }
        else if (gameMode == Utils.GameMode.FootballKoth)
        {
            sceneManagerObject.AddComponent<FootballScene>();
        }
        else if (gameMode == Utils.GameMode.Multiplayer)
        {
            // Networked matches choose by multiplayerSettings.multiplayerMode: football gets
            // MultiplayerFootballScene, and any other mode gets MultiplayerScene.
            if (GameManager.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football)
            {
                sceneManagerObject.AddComponent<MultiplayerFootballScene>();
            }
            else
            {
                sceneManagerObject.AddComponent<MultiplayerScene>();
            }
        }
        else
        {
            Debug.LogError("GameMode in main scene is not football or koth or football mission");
        }

        // Looked up as BaseScene so one set of assignments serves whichever scene type was added.
        // The values are set during Awake, before the added component's Start runs.
        var scene = sceneManagerObject.GetComponent<BaseScene>();
        scene.helmetHitEffect = helmetHitEffect;
        scene.slowmotionSpeed = slowmotionSpeed;
        scene.newRoundDelay = newRoundDelay;
    }
}
