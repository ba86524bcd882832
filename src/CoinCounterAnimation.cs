/*
 * Animates a currency label toward the player's coin balance, or toward the ticket balance when
 * useTickets is set. PlayCoins starts a gain. It rewinds the shown value and launches the
 * flying-coin particles, then 0.7 seconds later StartUpdating lets Update roll the number toward
 * the live balance. Between gains, Update sets the label straight to the balance. ReScaleCoinBar
 * widens the background and shifts the purchase button by the balance's digit count.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinCounterAnimation : MonoBehaviour {
	private Text _text;
	public Text plusCoinsText;

	private int _frame;

	private int _currencyValue;
	/// <summary>
	/// -1 means no value has been read from the balance yet, so PlayCoins reads it the first time
	/// it runs.
	/// </summary>
	private int _currentValue = -1;

	/// <summary>
	/// NotStarted snaps the text to the balance each frame; ParticlesStarted holds it while the coins
	/// fly; only CounterStarted rolls it step by step.
	/// </summary>
	private CounterState _state;

	private bool _updating;
	private bool _overrideAmount;
	private bool _hasStarted;
	private bool _isRunning = true;

	public Transform _flyingCoins;
	private ParticleSystem _particles;
	private ParticleAttraction _particleAttraction;
	public Transform coinImage;
	public bool useTickets;
	public float baseWidth = 30f;
	public RectTransform bg;
	public Transform IAPButton;
	public float coinAmountMultiplier = 1.25f;
	public float coinLargeAmountLimiter = 5f;

	private int _amount = 0;
	private int _amountFromplayCall = 0;

	private enum CounterState {
		NotStarted,
		ParticlesStarted,
		CounterStarted
	};
		
	private void Awake() {}

	private void Start (){
		if (_flyingCoins != null) {
			_particles = _flyingCoins.GetComponent<ParticleSystem>();
			_particleAttraction = _flyingCoins.GetComponent<ParticleAttraction>();
		}

		_text = this.GetComponent<Text>();
		ReScaleCoinBar();
		if (_state == CounterState.NotStarted) {
			_currencyValue = SingletonBase<GameManager>.Instance.PlayerData.coins;
			if (useTickets)
				_currentValue = SingletonBase<GameManager>.Instance.PlayerData.tickets;
		}
		UpdateText();
	}

	private void UpdateText() {
		if (_text != null) {
			_text.text = "" + _currentValue;
		}
	}

	/// <summary>
	/// With a nonzero amount, the label is set back to balance minus amount, so the gain is counted
	/// up afterwards. With zero, the amount is the gap between the balance and what the label
	/// shows. For example, balance 500 and amount 50 shows 450 and animates 50 coins.
	/// </summary>
	public void PlayCoins(int amount = 0, bool showCoins = true) {
		if (-1 == _currentValue) {
			_currentValue = SingletonBase<GameManager>.Instance.PlayerData.coins;
			if (useTickets)
				_currentValue = SingletonBase<GameManager>.Instance.PlayerData.tickets;
		}
		
		if (amount != 0) {
			_currentValue = SingletonBase<GameManager>.Instance.PlayerData.coins - amount;
			if (useTickets)
				_currentValue = SingletonBase<GameManager>.Instance.PlayerData.tickets - amount;
		}
		else {
			amount = SingletonBase<GameManager>.Instance.PlayerData.coins - _currentValue;
			if (useTickets) {
				amount = SingletonBase<GameManager>.Instance.PlayerData.tickets - _currentValue;
			}
		}

		ReScaleCoinBar();
		UpdateText();

		// A gain shown with particles waits in ParticlesStarted until the delayed StartUpdating;
		// anything else starts rolling at once.
		if (amount > 0 && showCoins) {
			plusCoinsText.GetComponent<ShowCoinUpdate>().Reset();
			_amount = amount;
			_amountFromplayCall = _amount;
			Invoke("StartUpdating", 0.7f);
			_state = CounterState.ParticlesStarted;
			StartCoins(amount);
		} else {
			_state = CounterState.CounterStarted;
		}
	}

	private void Update () {
		_currencyValue = SingletonBase<GameManager>.Instance.PlayerData.coins;
		if (useTickets)
			_currencyValue = SingletonBase<GameManager>.Instance.PlayerData.tickets;

		if (_state == CounterState.CounterStarted) {
			int offset = Mathf.Abs(_currentValue - _currencyValue);
			// The step is a 26th of the remaining gap, at least 1. A gap of 520 moves 20 per frame
			// and a gap under 52 moves 1. The step never exceeds the gap, so the value never
			// passes the target.
			int speed = Mathf.Max(offset / 26, 1);
			if(_currencyValue > _currentValue)
			{
				_currentValue += speed;
			}
			else if(_currencyValue < _currentValue)
			{
				_currentValue -= speed;
			}
			else {
				// Reaching the balance hands control back to the mode that sets the label directly
				// each frame.
				_state = CounterState.NotStarted;
			}
			UpdateText();
		} else if ( _state == CounterState.NotStarted && _currentValue != _currencyValue ) {
			_currentValue = _currencyValue;
			ReScaleCoinBar();
			UpdateText();
		}
	}

	private void ReScaleCoinBar() {
		if (IAPButton == null || bg == null)
			return;
		int pieces = SingletonBase<GameManager>.Instance.PlayerData.coins;
		if (useTickets)
			pieces = SingletonBase<GameManager>.Instance.PlayerData.tickets;

		float x = -(baseWidth + 3f);
		Vector3 position = Vector3.zero;
		Vector2 sizeDelta = new Vector2(20f, 15f);

		// The bar grows by 10 per extra digit from four digits up. With baseWidth 30 and 12,345
		// coins, the bar is 50 wide and the button sits at x -53.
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

	private void StartUpdating() {
		_state = CounterState.CounterStarted;

		if (_amount != 0) {
			if (coinImage != null) { 
				coinImage.GetComponent<CoinAnimation>().StartShaking(); 
			}
			
			// On the PlayCoins path both amounts are equal, so the gain label is shown once, by
			// the check below, not here.
			if(plusCoinsText && _amountFromplayCall == 0) {
				plusCoinsText.GetComponent<ShowCoinUpdate>().Show(_amount);
			}
			_amount = 0;
		}

		if (_amountFromplayCall != 0 && plusCoinsText.gameObject.activeInHierarchy) {
			plusCoinsText.GetComponent<ShowCoinUpdate>().Show(_amountFromplayCall);
		}
		
		_amountFromplayCall = 0;
		
		plusCoinsText.color = new Color(1f, 0.9490196f, 0.7176471f, 1f);
	}

	/// <summary>
	/// The emission rate is the amount times coinAmountMultiplier, truncated: 40 coins at 1.25
	/// gives 50. _particles must already have been cached by Start.
	/// </summary>
	private void StartCoins(int amount) {
		if (_flyingCoins != null) {
			int number = (int)(amount * coinAmountMultiplier);
			ParticleSystem.EmissionModule em = _particles.emission;
			ParticleSystem.MinMaxCurve mm = em.rate;
			mm.constantMax = number;
			em.rate = mm;
			_particles.Play();
		}
	}

}
