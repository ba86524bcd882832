/*
 * Drives the stadium backdrop. Each frame it follows the camera at half speed for a parallax
 * effect. It brightens the crowd when a player scores and dims it again when a round starts. It
 * listens to BaseScene's static GameStateChanged and PlayerScored events only while enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ArenaBackground : MonoBehaviour
{
	public GameObject cameraFlash;
	public GameObject crowd;

    public GameObject screenPlaceHolder;

    public GameObject parallaxChild;
    public GameObject skyBoxChild;

    public ChildOpacity crowdOpacity;
	
	private Animator crowdAnimator;
	private SpriteRenderer crowdRenderer;
	
	/// <summary>
	/// Fifteen seat anchor points in three rows of five, made relative to a centre in Awake.
	/// </summary>
	private Vector2[] centerPositions;
	private List<Animator> flashes;

	private Utils.DynamicGameObjectPool flashPool;
	
	private bool flashCameras;
	
	private float cheerTimer = 0f;
	private float cheerDuration = 4f;
	
	private float defaultCheerAnimationSpeed;

	private Camera _camera;

	void Awake()
	{
		//animationCenterLocalPositions
		centerPositions = new Vector2[] {
			// center seat directly in center
			new Vector2(  25f, 130f),
            new Vector2( 120f, 130f),
            new Vector2( 227f, 130f),
            new Vector2( 340f, 130f),
            new Vector2( 435f, 130f),

			// center seat in the middle between first and second seat row
			new Vector2(  25f, 205f),
			new Vector2( 120f, 195f),
			new Vector2( 227f, 190f),
            new Vector2( 340f, 195f),
            new Vector2( 435f, 205f),

			// center seat in the middle between second and third seat row
			new Vector2(  25f, 60f),
			new Vector2( 120f, 60f),
			new Vector2( 227f, 60f),
			new Vector2( 340f, 60f),
            new Vector2( 435f, 60f)
		};

		// Shifts every point so that (227, 153.5) becomes the origin; for example, (25, 130)
		// becomes (-202, -23.5).
		for(int i = 0; i < centerPositions.Length; i++)
		{
			centerPositions[i].x -= 227f;
			centerPositions[i].y -= 153.5f;
		}
	}
	
	private void Start()
	{
		// The crowd starts dim, at 0.3 opacity, until someone scores.
		SetCrowdAlpha(.3f);

		_camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
	}
	
	private void Update()
	{
		//move background by cameraPositiopn / parallaxFactor
		float parallaxFactor = 2f;
		
		// Halving the camera position makes the backdrop move half as far: a camera at (10, 4)
		// puts it at (5, 2), with z held at 0.
		transform.position = new Vector3(_camera.transform.position.x / parallaxFactor, 
										 _camera.transform.position.y / parallaxFactor, 
										 0f);

		if(cheerTimer > 0f)
		{
			// Dividing by timeScale undoes time scaling, so the cheer lasts about cheerDuration
			// real seconds even in slow motion: a deltaTime of 0.01 at timeScale 0.5 counts as
			// 0.02.
			cheerTimer -= Time.deltaTime / Time.timeScale;

			Vector2 animationCenter = centerPositions[UnityEngine.Random.Range(0, centerPositions.Length)];
        }
    }


    private void OnEnable()
    {
        BaseScene.GameStateChanged += GameStateChanged;
        BaseScene.PlayerScored += PlayerScored;
    }

    private void OnDisable()
    {
        // Unsubscribing mirrors OnEnable, so the static events keep no handler of a disabled or
        // destroyed object.
        BaseScene.GameStateChanged -= GameStateChanged;
        BaseScene.PlayerScored -= PlayerScored;
    }

    public Vector3 GetScreenPosition()
    {
        return screenPlaceHolder.transform.position;
    }

    private void PlayerScored(int player, int score, bool playerWon)
    {
        // Each goal restarts the cheer countdown and shows the crowd at full opacity.
        cheerTimer = cheerDuration;
        SetCrowdAlpha(1f);
    }

    private void SetCrowdAlpha(float newAlpha)
    {
        crowdOpacity.SetOpacity(newAlpha);
    }

    private void GameStateChanged(GameStateEvent gameStateEvent)
    {
        switch (gameStateEvent)
        {
            case GameStateEvent.RoundStarted:
                cheerTimer = 0f;
                SetCrowdAlpha(.3f);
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
