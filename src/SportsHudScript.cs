/*
 * Shows the sports timer and collection counter on the HUD. Callers push the current time through
 * UpdateTime, which writes the text and decides whether the timer should pulse. Two coroutines
 * started on enable then act on that shared state each frame: Pulse shrinks the timer text between
 * whole-second changes, and checkStatus shows the timer or fades it out. Hide, HideCollection and
 * the pause-text methods switch the individual elements.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SportsHudScript : MonoBehaviour {

	public Image timeContainer;
	public Image collectContainer;
	public Text timeText;
	public Text CollectCounter;
	public Text timeDescriptionText;
	public GameObject pauseText;
	
	/// <summary>
	/// Rounded seconds; -1 marks "not yet set". Pulse waits for newTime to leave oldTime before it
	/// restarts a shrink.
	/// </summary>
	private float oldTime = -1;
	private float newTime = -1;
	public bool usePulse = true;
	private Vector3 startScale;
	private Vector3 endScale;
	private Vector3 currentScale;
	
	private bool pulse;
	private float time;
	private Shadow shadow;
	private bool hide;
	private bool started;
	// Use this for initialization
	void Start () {
		// With a start scale of 1, the pulse scale is 1.2.
		startScale = timeText.transform.localScale;
		currentScale = startScale;
		endScale = startScale * 1.2f;
		if(shadow == null)
		{
			shadow = timeText.GetComponent<Shadow>();
		}
		StartCoroutine(checkStatus());
		StartCoroutine(Pulse());
		started = true;
	}
	
	/// <summary>
	/// The started flag restarts the coroutines on later enables only; on the first enable Start
	/// launches them itself.
	/// </summary>
	void OnEnable(){
		if(started){
			StartCoroutine(checkStatus());
			StartCoroutine(Pulse());
		}
	}
	
	/// <summary>
	/// A hidden timer gets its alpha restored at once before hide is cleared. A pulse starts only
	/// below 5 seconds, when usePulse is on and no pulse flag is set; any other call clears the
	/// flag, and so does a time of zero or less.
	/// </summary>
	public void UpdateTime(float time, bool timeDecreases = false){
		if(hide && shadow != null)
		{
			Color col = shadow.effectColor;
			col.a = 1f;
			shadow.effectColor = col;
			
			col = timeText.color;
			col.a = 1f;
			timeText.color = col;

		}
		hide = false;
		if(oldTime == -1) oldTime = Mathf.RoundToInt(time);
		newTime = Mathf.RoundToInt(time);
		this.time = time;
		timeText.text = time.ToString("0.0") + " s";
		if(timeDecreases)timeDescriptionText.text = SingletonBase<LocalizationManager>.Instance.GetString("time_left");
		else timeDescriptionText.text = SingletonBase<LocalizationManager>.Instance.GetString("time_elapsed");
		if(time < 5 && !pulse && usePulse) {
			timeText.transform.localScale = endScale;
			pulse = true;
		}
		else pulse = false;
		if(time <= 0) pulse = false;
		
	}
	
	public void ShowPauseText()
	{
		pauseText.SetActive(true);
		pauseText.GetComponent<Text>().text = SingletonBase<LocalizationManager>.Instance.GetString("paused");
	}
	
	public void HidePauseText()
	{
		pauseText.SetActive(false);
	}
		
	void OnDisable(){
		pulse = false;
		timeText.transform.localScale = startScale;
		timeText.gameObject.SetActive(false);
		timeContainer.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Shrinks the text by 0.4 scale per second until the rounded second changes, then snaps back
	/// to the pulse scale; e.g. from 1.2, half a second of shrinking gives 1.0.
	/// </summary>
	IEnumerator Pulse()
	{
		if(pulse) yield break;
		timeText.transform.localScale = startScale;
	
		while(true){
			if(pulse){
				
				yield return new WaitForSeconds(0.2f);
				while(newTime == oldTime){
					currentScale -= Vector3.one * Time.deltaTime * 0.4f;
					timeText.transform.localScale =  currentScale;
					yield return null;
				}
				oldTime = newTime;
				currentScale = endScale;
				
			}
			else{
				if(timeText.transform.localScale != startScale) timeText.transform.localScale = startScale;
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// While time is positive and not hidden, it shows the timer at full alpha and rechecks every
	/// 0.5 s. Otherwise it fades the text and shadow by 2 alpha per second, so full opacity is gone
	/// in about half a second.
	/// </summary>
	IEnumerator checkStatus(){
		while(true){
			if(time > 0 && hide == false){
				timeContainer.gameObject.SetActive(true);
				timeText.gameObject.SetActive(true);
				Color col = timeText.color;
				col.a = 1f;
				timeText.color = col;
				col = shadow.effectColor;
				col.a = 1f;
				shadow.effectColor = col;
				yield return new WaitForSeconds(0.5f);
			}
			if(time <= 0 || hide){
				Color col = timeText.color;
				col.a -= Time.deltaTime * 2f;
				timeText.color = col;
				
				col = shadow.effectColor;
				col.a -= Time.deltaTime * 2f;
				shadow.effectColor = col;
			}
			yield return null;
		}
	}
	
	public void Hide()
	{
		hide = true;
		collectContainer.gameObject.SetActive(false);
		timeContainer.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Shows "cur/max", e.g. 3 and 10 give "3/10"; the overload below shows cur alone.
	/// </summary>
	public void SetCollectionAmount(int cur, int max)
	{
		collectContainer.gameObject.SetActive(true);
		CollectCounter.gameObject.SetActive(true);
		CollectCounter.text = cur+"/"+max;
		
	}
	public void SetCollectionAmount(int cur)
	{
		collectContainer.gameObject.SetActive(true);
		CollectCounter.gameObject.SetActive(true);
		CollectCounter.text = cur.ToString();
		
	}
	public void HideCollection()
	{
		CollectCounter.gameObject.SetActive(false);
		collectContainer.gameObject.SetActive(false);
	}
}
