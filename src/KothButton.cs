/*
 * Shows up to three stars on a button for the current koth challenge. Update fetches the challenge
 * again when it is missing or the player's current koth id changes. When the star count for the
 * player's score differs from the count shown, it sets three flags and fires the Animator's
 * "Animate" trigger. The public ShowStar methods activate a star only if its flag is set.
 */
using UnityEngine;

public class KothButton : MonoBehaviour
{
	/// <summary>
	/// Starts at -1 so the first Update differs from any nonnegative star count and always
	/// animates.
	/// </summary>
	private int starsShown = -1;

	private bool star1Shown;

	private bool star2Shown;

	private bool star3Shown;

	public GameObject Star1;

	public GameObject Star2;

	public GameObject Star3;

	private DailyKothChallenge koth;

	private void Start()
	{
		this.koth = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge();
		this.Star1.SetActive(false);
		this.Star2.SetActive(false);
		this.Star3.SetActive(false);
	}

	private void Update()
	{
		if (this.koth == null || SingletonBase<GameManager>.Instance.PlayerData.currentKoth != this.koth.id)
		{
			this.koth = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge();
		}
		if (this.starsShown != this.koth.getStars(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore))
		{
			this.starsShown = this.koth.getStars(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore);
			// Each flag means the score earned at least that many stars; for example, 2 stars sets
			// the first two flags and clears the third.
			if (this.starsShown > 0)
			{
				this.star1Shown = true;
			}
			else
			{
				this.star1Shown = false;
			}
			if (this.starsShown > 1)
			{
				this.star2Shown = true;
			}
			else
			{
				this.star2Shown = false;
			}
			if (this.starsShown > 2)
			{
				this.star3Shown = true;
			}
			else
			{
				this.star3Shown = false;
			}
			this.Animate();
		}
	}

	private void Animate()
	{
		// Slows the animation slightly before triggering it.
		base.GetComponent<Animator>().speed = 0.9f;
		base.GetComponent<Animator>().SetTrigger("Animate");
	}

	public void ShowStar1()
	{
		if (this.star1Shown)
		{
			this.Star1.SetActive(true);
		}
	}

	public void ShowStar2()
	{
		if (this.star2Shown)
		{
			this.Star2.SetActive(true);
		}
	}

	public void ShowStar3()
	{
		if (this.star3Shown)
		{
			this.Star3.SetActive(true);
		}
	}
}
