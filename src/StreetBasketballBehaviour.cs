/*
 * Tracks which player last touched a street basketball ball and recolors it to that team's colors.
 * A collision with a car's helmet, body, tyre or part, or with a bullet, retags the ball
 * "Football", moves it to layer 20, shows the trail and passes control to BluePlayerTouchedBall
 * for player 1 or RedPlayerTouchedBall for player 2. Those handlers set lastTouchedPlayer, recolor
 * the trail, ball and glow, and raise OnBallTouch only when the ball's color changes hands.
 */
using UnityEngine;

public class StreetBasketballBehaviour : MonoBehaviour {

    /// <summary>
    /// Set to 1 or 2 on each touch; it stays 0 until the first one.
    /// </summary>
    [HideInInspector]
    public int lastTouchedPlayer;

    public delegate void DoOnTouchBall();
    /// <summary>
    /// Starting with an empty handler lets the ball raise the event even when nobody has
    /// subscribed.
    /// </summary>
    public event DoOnTouchBall OnBallTouch = () => { };

    [HideInInspector]
    public Color color = Color.white;

    public SpriteRenderer ballBg;
    public SpriteRenderer glow;

    /// <summary>
    /// Found among the children in Start and hidden until the first car or bullet touch.
    /// </summary>
    TrailRenderer trail;

    Color blueColor;
    Color redColor;
    Color blueColorGlow;
    Color redColorGlow;

    // Use this for initialization
    void Start ()
    {
        // White marks a ball no team has touched yet; both touch handlers compare against it.
        color = Color.white;
        gameObject.tag = "UntaggedBall";
        trail = GetComponentInChildren<TrailRenderer>();
        trail.gameObject.SetActive(false);

        blueColor = new Color(0.05882353f, 0.6117647f, 1f);
        redColor = new Color(1f, 0.05882353f, 0.4666667f);

        blueColorGlow = new Color(0.654902f, 0.8980392f, 1f);
        redColorGlow = new Color(1f, 0.654902f, 0.8313726f);
    }

    /// <summary>
    /// Both alpha keys are 1, so only the hue blends along the trail. Start must have run first,
    /// since trail is assigned there.
    /// </summary>
    public void SetTrailColor(Color c1, Color c2)
    {
        Gradient gradient = new Gradient();

        // Blend color from c1 at 0% to c2 at 100%
        var colors = new GradientColorKey[2];
        colors[0].color = c1;
        colors[0].time = 0.0F;
        colors[1].color = c2;
        colors[1].time = 1.0F;

        // Blend alpha from opaque at 0% to opaque at 100%
        GradientAlphaKey[] alphas = new GradientAlphaKey[2];
        alphas[0].alpha = 1.0F;
        alphas[0].time = 0.0F;
        alphas[1].alpha = 1.0F;
        alphas[1].time = 1.0F;

        // Populate the gradient with the colors and alphas
        gradient.SetKeys(colors, alphas);

        trail.colorGradient = gradient;

    }

    void OnCollisionEnter2D(Collision2D coll)
	{
		if(coll.gameObject.tag == "Helmet" || coll.gameObject.tag == "Body" || coll.gameObject.tag == "Tyre" || coll.gameObject.tag == "Part")
		{
			gameObject.tag = "Football";
			gameObject.layer = 20;

			// A car part with no CarBehavior parent still retags the ball but changes neither its
			// owner nor its color.
			if(coll.gameObject.GetComponentInParent<CarBehavior>() != null)
			{
                trail.gameObject.SetActive(true);

				if(coll.gameObject.GetComponentInParent<CarBehavior>().GetPlayer() == 1)
				{
                    BluePlayerTouchedBall();
				}
				else if(coll.gameObject.GetComponentInParent<CarBehavior>().GetPlayer() == 2)
				{
                    RedPlayerTouchedBall();
				}
			}
		}

		if(coll.gameObject.tag == "Bullet")
		{
			gameObject.tag = "Football";
			gameObject.layer = 20;

			// A bullet with no owner retags the ball but leaves its color and lastTouchedPlayer as
			// they were.
			if(coll.gameObject.GetComponent<BulletBehaviour>().owner != null)
			{
                trail.gameObject.SetActive(true);
                if (coll.gameObject.GetComponent<BulletBehaviour>().owner.GetPlayer() == 1)
				{
                    BluePlayerTouchedBall();
				}
				else if(coll.gameObject.GetComponent<BulletBehaviour>().owner.GetPlayer() == 2)
				{
                    RedPlayerTouchedBall();
				}
			}
		}
	}

    void BluePlayerTouchedBall()
    {
        lastTouchedPlayer = 1;

        // If blue touches a white or red ball, the event is raised; a second blue touch in a row
        // does not raise it.
        if (OnBallTouch != null)
        {
            // Only report this if ball was red or colorless
            if (color == redColor || color == Color.white)
            {
                OnBallTouch();
            }
        }

        // The stored color is updated only after the check, so the comparison above sees the
        // previous owner.
        SetTrailColor(Color.cyan, Color.blue);
        color = blueColor;
        ballBg.color = blueColor;
        glow.color = blueColorGlow;
    }

    void RedPlayerTouchedBall()
    {
        lastTouchedPlayer = 2;

        // Mirrors the blue case: red touching a white or blue ball reports a change of possession.
        if (OnBallTouch != null)
        {
            // Only report this if ball was blue or colorless
            if (color == blueColor || color == Color.white)
            {
                OnBallTouch();
            }
        }

        SetTrailColor(Color.magenta, Color.red);
        color = redColor;
        ballBg.color = redColor;
        glow.color = redColorGlow;
    }
}
