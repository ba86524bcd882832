/*
 * Out-of-bounds trigger: when the current game ball enters, the scene is told it left play, and
 * any other ball is destroyed; a helmet reports its parent car. Triggers are ignored until Start
 * has found the scene script.
 */
using UnityEngine;

/// <summary>
/// Football script for out of bounds area
/// </summary>
public class FootballOB : MonoBehaviour
{
    public ScoreCounter game;

    FootballScene sceneScript;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<FootballScene>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (sceneScript == null)
            return;

        if (other.CompareTag("Football") || other.CompareTag("UntaggedBall"))
        {
            if (other.gameObject == game.ball)
            {
                sceneScript.BallOutOfBounds();
            }
            else
            {
                Destroy(other.gameObject);
            }
        }
        else if (other.gameObject.tag.Equals("Helmet"))
        {
            sceneScript.CarOutOfBounds(other.transform.parent);
        }
    }
}
