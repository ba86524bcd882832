/*
 * Tracks which player last hit the ball and recolours the ball and its trail to match. A hit by a
 * car part or a car's bullet retags the ball "Football", moves it to layer 20, shows the trail,
 * and marks player 1 as blue and player 2 as red. OnBallTouch fires only when the ball changes
 * side or is first touched while white, not on repeated touches by the same player.
 */
using UnityEngine;

public class GolfBall : MonoBehaviour {

	[HideInInspector] public int lastTouchedPlayer;

	public delegate void DoOnTouchBall();
	public event DoOnTouchBall OnBallTouch = delegate {};
	[HideInInspector] public Color color = Color.white;

	TrailRenderer trail;
	Color blueColor;
	Color redColor;

	// Use this for initialization
	void Start () {
		color = Color.white;
		gameObject.tag = "UntaggedBall";
		// The trail stays hidden until the first touch by a player.
		trail = GetComponentInChildren<TrailRenderer>();
		trail.gameObject.SetActive(false);

		blueColor = new Color(0.0f,1.8345324f,1f);
		redColor =  new Color(1f,0,0.4745098f);
	}

	/// <summary>
	/// Builds a two-key gradient from c1 to c2 at full opacity and applies it to the trail, so
	/// Start must have found the trail first.
	/// </summary>
	public void SetTrailColor(Color c1, Color c2){
		Gradient gradient = new Gradient();
		
		GradientColorKey[] colorKey = new GradientColorKey[2];
		colorKey[0].color = c1;
		colorKey[0].time = 0;
		colorKey[1].color = c2;
		colorKey[1].time = 1;
		
		
		GradientAlphaKey[] alphaKey = new GradientAlphaKey[2];
		alphaKey[0].alpha = 1;
		alphaKey[0].time = 0;
		alphaKey[1].alpha = 1;
		alphaKey[1].time = 1;
		
		
		gradient.SetKeys(colorKey,alphaKey);
		trail.colorGradient = gradient;
	}


	void OnCollisionEnter2D(Collision2D coll){
		if(coll.gameObject.tag == "Helmet" || coll.gameObject.tag == "Body" || coll.gameObject.tag == "Tyre" || coll.gameObject.tag == "Part"){
			gameObject.tag = "Football";
			gameObject.layer = 20;
			// A part with no CarBehavior above it still retags the ball but changes no colour.
			if(coll.gameObject.GetComponentInParent<CarBehavior>() != null){
				trail.gameObject.SetActive(true);
				if(coll.gameObject.GetComponentInParent<CarBehavior>().GetPlayer() == 1){
					BluePlayerTouchedBall();
				}
				else if(coll.gameObject.GetComponentInParent<CarBehavior>().GetPlayer() == 2){
					RedPlayerTouchedBall();
				}
			}
		}
		if(coll.gameObject.tag == "Bullet"){
			gameObject.tag = "Football";
			gameObject.layer = 20;
			if(coll.gameObject.GetComponent<BulletBehaviour>().owner != null){
				trail.gameObject.SetActive(true);
				if(coll.gameObject.GetComponent<BulletBehaviour>().owner.GetPlayer() == 1){
					BluePlayerTouchedBall();
				}
				else if(coll.gameObject.GetComponent<BulletBehaviour>().owner.GetPlayer() == 2){
					RedPlayerTouchedBall();
				}
			}

		}

	}

	void BluePlayerTouchedBall(){
		this.lastTouchedPlayer = 1;
		if(OnBallTouch != null){
			if(color == redColor || color ==  Color.white){
				OnBallTouch();
			}
		}
		SetTrailColor(Color.cyan,Color.blue);
		color = blueColor;
		GetComponent<SpriteRenderer>().color = color;
	}

	void RedPlayerTouchedBall(){
		this.lastTouchedPlayer = 2;
		if(OnBallTouch != null){
			if(color == blueColor || color ==  Color.white){
				OnBallTouch();
			}
		}
		SetTrailColor(Color.magenta,Color.red);
		color = redColor;
		GetComponent<SpriteRenderer>().color = color;
	}

	
}
