/*
 * Starts Google Play Games with a default configuration and stores the Android leaderboard id of
 * the challenge that kothChallengeManager returns. ReportScore writes the score and id to the log,
 * and GetHighScoreToString returns one of two fixed strings.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;


public class LeaderboardManager : MonoBehaviour {

    IScore[] todaysScores;
    public string leaderboardToShow = string.Empty;

    // Use this for initialization
    void Start()
    {
		leaderboardToShow = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().leaderboardIdAndroid;
		
		// The instance is initialized with this config before Activate is called.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		//Initialize the Play Games platform with the config      
		PlayGamesPlatform.InitializeInstance(config); 
		//Activate the Play Games platform      
		PlayGamesPlatform.DebugLogEnabled = true;   
		PlayGamesPlatform.Activate(); 

		AuthenticateToGameCenter();
    }

    public void Load()
    {
    }

    // Authenticate to game center
    void AuthenticateToGameCenter()
    {
        
    }


    public void ReportScore(long score, string leaderboardID)
    {
        Debug.Log("Reporting score " + score + " on leaderboard " + leaderboardID);
    }

    public void ShowLeaderboard() {
    }

    public void LoadScoresFromLeaderboard()
    {
        
    }

    public int GetHighScore()
    {
        return -1;
    }

    public string GetHighScoreToString()
    {
		
		// Both arguments are fixed, so the result depends only on the challenge's isBetterThan:
		// true gives "1", false gives "50".
		bool isBetter = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().isBetterThan(1,2);
		
		if(isBetter)
		{
			return (1).ToString();
		}
		else
		{
			return (50).ToString();
		}
    }
	
}
