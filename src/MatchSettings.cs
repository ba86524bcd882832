/*
 * Plain data holders nested in GameManager: match setup with cars, helmets, AI flags, level,
 * scales and timer; a preset of player-data values; and the current multiplayer session's role and
 * mode.
 */
using UnityEngine;

public partial class GameManager : SingletonBase<GameManager>
{
    #region match and player data settings

    /// <summary>
    /// System.Serializable lets Unity store and edit these fields in the inspector through
    /// GameManager's public matchSettings field.
    /// </summary>
    [System.Serializable]
	public class MatchSettings
	{
		/// <summary>
		/// GetCurrentRoundSettings builds default round settings from this mode when no mission
		/// override applies.
		/// </summary>
		public Utils.GameMode gameMode;

		public bool demoMode;
		
		public int p1Car;
		public int p2Car;
		public int p1Helmet;
		public int p2Helmet;
		
		public bool p1AIOn;
		public bool p2AIOn;
		
		public int level;

		public float ballScale;
		public float p1Scale;
		public float p2Scale;
		public float timer;
	}

	[System.Serializable]
	public class PlayerDataSettings {
		public bool useTheseSettings;
		public bool clearPlayerData;

		public int coins;
		public double nextMissionSummonTime;
		public double nextFreeGiftSummonTime;
		public int missionsCompleted;
		
		public int[] openCarIds;
		public int[] openLevelIds;
		public int[] openHelmetIds;
		
		public int currentHelmetP1;
		public int currentHelmetP2;

		public Serializer.Mission currentMission;

		public bool fbLikeRewardReclaimed;

		public int missionSkipTime;

		public string playerIdString;

		public int actualSpaceBikeLimit;
		public int bossMissionLimit;

		public bool alienBossDefeated;
	}
	#endregion

	#region multiplayer
	
	/// <summary>
	/// OnAwake replaces this with a fresh instance on every start, so its values are not kept
	/// between runs.
	/// </summary>
	public class MultiplayerSettings {
		public Multiplayer player;
		public bool isHost;
		public int hostID;
		public MultiplayerMode multiplayerMode;
	}
	#endregion
}
