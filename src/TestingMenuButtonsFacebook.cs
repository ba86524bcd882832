/*
 * Wires a debug menu of buttons to Facebook SDK calls and to FacebookManager's star coding. Start
 * attaches every click listener once. Handlers call FB directly for init, the score list, the app
 * link and the score post, and go through FacebookManager for login, coding, decoding and tickets.
 * Results land in the shared Output and FriendInviteText fields or in spawned friend rows. Update
 * rewrites the init and login labels each frame, so they follow SDK status without events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;

public class TestingMenuButtonsFacebook : MonoBehaviour
{
	public Button FacebookInit;
	public Button FacebookLogin;
	public Button SetScore;
	public Button GetFriendList;
	public Button SetDefaultValues;
	public InputField Input;
	public InputField InputSeason;
	public InputField InputStars;
	public InputField InputRank;
	public InputField Output;
	public Button Code;
	public Button Decode;
	public Button CodeCurrent;
	public Button FacebookTicket;
	public Button FacebookTicketAll;
	public Button InviteFriends;
	public GameObject FriendInvitePopUp;
	public Text FriendInviteText;
	public GameObject FriendContainer;
	public GameObject FriendTemplate;
	// Use this for initialization
	public void Start ()
	{
		FacebookInit.onClick.AddListener (delegate {
			// Guarded so clicks after a successful init do not call FB.Init again; onInitComp only
			// logs.
			if (!FB.IsInitialized) {
				// Initialize the Facebook SDK
				FB.Init (onInitComp, null);
				Debug.Log ("Called with appId: " + FB.AppId);
			}
		});
		FacebookLogin.onClick.AddListener (() => {
			SingletonBase<FacebookManager>.Instance.LoginWithPublish ();
		});
		GetFriendList.onClick.AddListener (() => {
			FB.API ("/app/scores?fields=score,user.limit(30)", HttpMethod.GET, getScoreCallback);
		});
		Code.onClick.AddListener (() => {
			string seasonText = InputSeason.text;
			string starText = InputStars.text;
			string rankText = InputRank.text;
			// All three fields must parse as ints; a parse failure or an exception from CodeStars
			// is logged and leaves Output unchanged.
			try {
				int season = int.Parse (seasonText);
				int stars = int.Parse (starText);
				int rank = int.Parse (rankText);

				Output.text = FacebookManager.Instance.CodeStars (season, stars, rank).ToString ();
			} catch (Exception ex) {
				Debug.Log ("Input errors: " + ex);
			}
		});
		//Convert input to an int, decode it and display the output text.
		Decode.onClick.AddListener (() => {
			int codedStars = int.Parse (Input.text);
			int[] stars;
			stars = FacebookManager.Instance.DecodeStars (codedStars);

			// A null result from DecodeStars shows Error...; otherwise the first three elements
			// are joined, e.g. {3, 120, 7} displays 3, 120, 7.
			if (stars != null) {
				string output = stars[0].ToString();
				output += ", ";
				output += stars[1].ToString();
				output += ", ";
				output += stars[2].ToString();
				Output.text = output;
			}
			else{
				Output.text = "Error...";	
			}
		});
		//Get coded stars and display them.
		CodeCurrent.onClick.AddListener (() => {
			int codedStars = FacebookManager.Instance.GetCodedStars ();
			Output.text = codedStars.ToString ();
		});
		InviteFriends.onClick.AddListener (()=>{
			FB.GetAppLink (CallBack);
		});

		SetDefaultValues.onClick.AddListener (SetDefaultScore);
		FacebookTicket.onClick.AddListener (()=>{
			// Sends a ticket only to the first stored friend, and does nothing when the friend
			// list is null or empty.
			if(FacebookManager.Instance.Friends == null || FacebookManager.Instance.Friends.Count == 0) return;
			FacebookManager.Instance.SendTicket(FacebookManager.Instance.Friends[0].id, null);
		});
		
	}
	/// <summary>
	/// FB.GetAppLink binds to this IAppLinkResult overload; it shows the result's string form in
	/// the invite text.
	/// </summary>
	private void CallBack(IAppLinkResult result) {
		FriendInviteText.text = result.ToString();
	}
	void onInitComp (){
		Debug.Log("Done");
	}
	void getScoreCallback (IResult result)
	{
		IDictionary<string,object> dictionary = result.ResultDictionary;

		// Expects a data list whose entries each hold a user dictionary with a name and a score;
		// any other shape or a missing key throws.
		List<object> data = (List<object>) dictionary ["data"];
		foreach (object o in data) {
			var entry = (Dictionary<string,object>) o;
			var user = (Dictionary<string,object>) entry ["user"];
			Debug.Log(user["name"].ToString () + "," + entry["score"].ToString());

			// Each entry clones the template, activates it and parents it under FriendContainer,
			// so repeated clicks append rows instead of replacing them.
			GameObject friendEntry = (GameObject) Instantiate(FriendTemplate);
			friendEntry.GetComponent<Text>().text =  user["name"].ToString () + "," + entry["score"].ToString();
			friendEntry.SetActive (true);
			friendEntry.transform.SetParent (FriendContainer.transform);
		}
	}
	// Update is called once per frame
	public void Update ()
	{
		FacebookInit.GetComponentInChildren<Text> ().text = "Facebook Init:\nStatus: " + FB.IsInitialized.ToString ();
		FacebookLogin.GetComponentInChildren<Text> ().text = "Facebook Login:\nStatus: " + FB.IsLoggedIn.ToString ();
	}

	public void SetDefaultScore(){
		Dictionary<string, string> formData = new Dictionary<string, string>();
		// Posts the current coded stars as this user's score; the callback only logs the raw
		// response.
		formData["score"] = SingletonBase<FacebookManager>.Instance.GetCodedStars().ToString(); 

		FB.API("/me/scores", HttpMethod.POST, delegate(IGraphResult result) {
			Debug.Log("Score Submitted successful" + result.RawResult);
			return;
		}, formData);
	}
	private void CallBack(IAppInviteResult result) {
		Debug.Log(result.ToString());
	}
}
