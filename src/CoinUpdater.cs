/*
 * Keeps a counter label in step with the player's coin balance, rolling it up or down a step per
 * frame and, for gains, firing flying-coin particles first. The label text is itself the counter
 * state. Update parses it every frame and compares it with the balance, so it has to hold a plain
 * integer. runGetAnimation adds a separate sequence driven by _getState. It flies an item image
 * from a given screen point onto the counter and pops it, and only then does counting resume.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinUpdater : MonoBehaviour {
	private Text _text;
	public Text plusCoinsText;

	private int _frame;

	private bool _updating = false;

	public Utils.Currency currency;

	public GameObject itemToGet;
	public GameObject itemImage;

	private bool _runningGetAnimation;

	private float _getTimer;
	/// <summary>
	/// 1 waits, 2 flies the item, 3 plays the pop, 0 is idle.
	/// </summary>
	private int _getState;
	private float _getWaitTime = 0.2f;
	private float _getRunTime = 0.5f;
	private float _itemPopAnimationTime = 0.3f;

	private Vector2 _getItemStartPosition;

	private float _itemStartScale = 1.0f;

	[HideInInspector]
	public int getAmount = 1;

	private bool _overrideAmount;
	private bool _hasShownPlusCoins;
	private bool _hasStarted;

	public Transform _flyingCoins;
	private ParticleSystem _particles;
	private ParticleAttraction _particleAttraction;
	public Transform coinImage;
	public RectTransform bg;
	public Transform IAPButton;
	public float baseWidth = 50f;
	public float coinAmountMultiplier = 2.5f;
	public float coinLargeAmountLimiter = 5f;

	private void Start () {
		ReScaleCoinBar();
		if (_flyingCoins != null) {
			_particles = _flyingCoins.GetComponent<ParticleSystem>();
			_particleAttraction = _flyingCoins.GetComponent<ParticleAttraction>();
		}
		// runGetAnimation sets this flag, so if it ran before Start, its lowered label value is
		// not overwritten here.
		if (!_overrideAmount) {
			_text = this.GetComponent<Text>();
			if (currency == Utils.Currency.Coins) {
				if (SingletonBase<GameManager>.Instance.coinsAwardedFromMission != 0) {
					// Showing balance minus the mission award makes Update count the award up. The
					// award is then cleared so it is counted only once.
					_text.text = (SingletonBase<GameManager>.Instance.PlayerData.coins - SingletonBase<GameManager>.Instance.coinsAwardedFromMission).ToString();
					SingletonBase<GameManager>.Instance.coinsAwardedFromMission = 0;
				} else {
					_text.text = SingletonBase<GameManager>.Instance.PlayerData.coins.ToString();
				}
			}
		}
	}

	private void Update () {
		if (SingletonBase<GameManager>.Instance.PlayerData == null || _text == null)
			return;

		if (!_runningGetAnimation) { 
			int textAmount = int.Parse(_text.text);
			int gameAmount = 0;
			if (currency == Utils.Currency.Coins) {
				gameAmount = SingletonBase<GameManager>.Instance.PlayerData.coins;
			}
			
			// _hasStarted stays set until the roll finishes, so one difference starts one particle
			// burst and one delayed StartUpdating.
			if (gameAmount != textAmount && !_updating && !_hasStarted) {
				ReScaleCoinBar();
				_hasStarted = true;
				if (gameAmount > textAmount) {
					Invoke("StartUpdating", 0.7f);
					if (_flyingCoins != null) {
						// Number of coins is how many were added times a multiplier then a portion of that capped off at a max amount.
						int amtDiff = gameAmount - textAmount;
						int number = (int) (amtDiff * coinAmountMultiplier);
						if (number > 100)
						{
							// Above 100, particle growth is square-rooted. A gain of 200 gives
							// 500, then 100 + sqrt(400) * 5 = 200; the result is then clamped to
							// 5..400.
							number = (int) (100 + Mathf.Sqrt(number - 100) * coinLargeAmountLimiter);
						}
						number = Mathf.Clamp(number, 5, 400);
						print(number);

						ParticleSystem.EmissionModule em = _particles.emission;
						ParticleSystem.MinMaxCurve mm = em.rate;
						mm.constantMax = number;
						em.rate = mm;
						_particles.Play();

						if (SingletonBase<GameManager>.Instance.activeScene == Utils.Scenes.Menu) {
							SingletonBase<AudioManager>.Instance.FXPlayOneShot("MoneyBang", true);
						}
					} 
				}
				else {	
					// A drop skips the delay and particles and starts rolling at once.
					StartUpdating();
				}
			}

			// For Keys, gameAmount stays 0 and rolling starts without the delay.
			if(currency == Utils.Currency.Keys &&  !_updating) {
				_updating = true;
			}


			if (_updating) {
				// The gain label and the coin shake fire on the first rolling frame only, while
				// the whole gap is still left.
				if (plusCoinsText != null && !_hasShownPlusCoins) {
					if (gameAmount - textAmount > 0) {
						if (coinImage != null) { coinImage.GetComponent<CoinAnimation>().StartShaking(); }
						if(plusCoinsText) plusCoinsText.GetComponent<ShowCoinUpdate>().Show(gameAmount - textAmount);
					}
					_hasShownPlusCoins = true;
				}
				int offset = Mathf.Abs(textAmount - gameAmount);
				// Same step rule as the roll above: a 26th of the gap, at least 1, and never past
				// the target.
				int speed = Mathf.Max(offset / 26, 1);
				if(gameAmount > textAmount)
				{
					_text.text = "" + (textAmount + speed);
				}
				else if(gameAmount < textAmount)
				{
					_text.text = "" + (textAmount - speed);
				}
				else {
					// Clearing the flags lets the next difference start a new burst; the particle
					// attractor is put back 3 seconds later.
					_updating = false;
					_hasShownPlusCoins = false;

					_hasStarted = false;
					Invoke("RestoreParticleSystem", 3f);
				} 
			}
		

			_frame++;
		
			if (_getState == 3) {
				_getTimer += Time.deltaTime;
				if (_getTimer >= _itemPopAnimationTime) {
					_getTimer = _itemPopAnimationTime;
					_getState = 0;
				}

				// Scale rises from 1 to 1.5 at half the pop time (0.15 s) and returns to 1 at 0.3
				// s. The timer is clamped at 0.3 s, so the item ends at its original scale.
				float appearScale = 1 + Mathf.PingPong(_getTimer, _itemPopAnimationTime * 0.5f)/(_itemPopAnimationTime * 0.5f) * 0.5f;
				itemImage.transform.localScale = new Vector3(appearScale * _itemStartScale, appearScale * _itemStartScale, 1);
			}
		} else { 
			if (_getState == 1) {
				_getTimer -= Time.deltaTime;
				if (_getTimer <= 0) {
					// After the wait, the timer is reloaded with the flight time.
					_getTimer = _getRunTime;
					_getState = 2;
				}
			}

			//update the movement.
			else if (_getState == 2) {
				_getTimer -= Time.deltaTime;
				if (_getTimer <= 0) {
					_getState = 3;
					_runningGetAnimation = false;
					// The timer is zeroed before the position below is computed, so the last frame
					// places the item exactly on the counter.
					_getTimer = 0;

					_itemStartScale = itemImage.transform.localScale.x;
					itemToGet.SetActive(false);
				}
				Vector2 endPosition = (Vector2)this.GetComponent<RectTransform>().position;
				float direction = 1f - _getTimer/_getRunTime;
				// Cosine ease: progress 0, 0.5 and 1 map to 0, 0.5 and 1, moving slowly at both
				// ends.
				direction = 0.5f - Mathf.Cos(direction * Mathf.PI) * 0.5f;
				itemToGet.GetComponent<RectTransform>().position = new Vector2(Mathf.Lerp(_getItemStartPosition.x, endPosition.x, direction), Mathf.Lerp(_getItemStartPosition.y, endPosition.y, direction));
			}
		}
	}

	private void ReScaleCoinBar() {
		if (IAPButton == null || bg == null)
			return;
		int pieces = SingletonBase<GameManager>.Instance.PlayerData.coins;

		float x = -(baseWidth + 3f);
		Vector3 position = Vector3.zero;
		Vector2 sizeDelta = new Vector2(60f, 15f);
		
		if(pieces < 1000)
		{
			sizeDelta.x = baseWidth;
			position.x = x;
		}
		else if(pieces < 10000)
		{
			sizeDelta.x = baseWidth + 10;
			position.x = x - 10;
		}
		else if(pieces < 100000)
		{
			sizeDelta.x = baseWidth + 20;
			position.x = x - 20;
		}
		else if(pieces < 1000000)
		{
			sizeDelta.x = baseWidth + 30;
			position.x = x - 30;
		}
		else
		{
			sizeDelta.x = baseWidth + 40;
			position.x = x - 40;
		}
		
		bg.sizeDelta = sizeDelta;
		IAPButton.localPosition = position;
	}
	
	private void StopShaking() {
		coinImage.GetComponent<CoinAnimation>().SetShaking(false);
	}

	private void RestoreParticleSystem() {
		if(_flyingCoins) _particleAttraction.RestoreDefaultPosition();
	}

	private void StartUpdating() {
		_updating = true;
	}
	
	/// <summary>
	/// Sets the label to balance minus getAmount, so once the flight ends and Update resumes
	/// comparing, the count rises by getAmount.
	/// </summary>
	public void runGetAnimation(Vector2 startPosition) {
		_runningGetAnimation = true;
		_getRunTime = 0.5f;
		_getWaitTime = 1.2f;
		_getTimer = _getWaitTime;
		_getState = 1;
		
		itemToGet.GetComponent<RectTransform>().position = startPosition;
		_getItemStartPosition = itemToGet.GetComponent<RectTransform>().position;
		itemToGet.SetActive(true);

		if (_text == null) {
			_text = this.GetComponent<Text>();
		}

		if (currency == Utils.Currency.Coins) {
			_text.text = "" + (SingletonBase<GameManager>.Instance.PlayerData.coins - getAmount);
		}

		_overrideAmount = true;
	}
}
