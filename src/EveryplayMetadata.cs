using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Metadata attached to a recorded match; -1 in an ID or score means not set.
/// </summary>
public class EveryplayMetadata
{
    //id of team 1's car
    public int car1Id;

    //id of team 2's car
    public int car2Id;

    //id of the arena
    public int levelId;

    //points of the blue team
    public int blueStars;

    //points of the red team
    public int redStars;

    /// <summary>
    /// Left at 0 until the match sets a winner.
    /// </summary>
    public int winner;

    /// <summary>
    /// If the match is a star league match.
    /// </summary>
    public bool starLeague;

    //if we are playing a super star league match
    public bool superStarLeague;

    //if the player wants to play two matches after each other
    public bool continousMatch;

    //name of the football league
    public string sportName;

    //if the match is a hvai match
    public bool isHumanVsAI;

    //if the match is a one vs one match
    public bool isOneVsOne;

    //car stats. e.g. the percentage of how far the car's stats is at maximum 
    public float massLevelPercentage;
    public float handlingLevelPercentage;
    public float speedLevelPercentage;

    //if the match is a king of the hill match
    public int kothDayId;
    public int kothScore;

    /// <summary>
    /// -1 when no daily sports challenge was played.
    /// </summary>
    public int dailySportsChallengeId;
    //if the daily sports challenge was completed
    public bool dailySportsChallengeCompleted;

    public EveryplayMetadata()
    {
        car1Id = -1;
        car2Id = -1;
        levelId = -1;
        blueStars = -1;
        redStars = -1;
        winner = 0;

        dailySportsChallengeId = -1;
        dailySportsChallengeCompleted = false;

        starLeague = false;
        superStarLeague = false;
        continousMatch = false;

        sportName = "nothing";

        isHumanVsAI = true;
        isOneVsOne = true;

        massLevelPercentage = 0f;
        handlingLevelPercentage = 0f;
        speedLevelPercentage = 0f;
    }
}

/// <summary>
/// A listed video with its uploader and thumbnail; thumbnail holds the loaded texture for
/// thumbnailLink.
/// </summary>
public class EveryplayVideoLink
{
    public int id;
    public int userId;
    public string userName;
    public string title;
    public string thumbnailLink;
    public Texture2D thumbnail;

    public EveryplayVideoLink()
    {

    }
}
