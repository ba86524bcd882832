/*
 * Shows a header image for the daily challenge and hides it while a new level is awaited. Update
 * polls GameManager and calls SetRightImage when the waiting state flips or the challenge id
 * changes. Rival challenges use a rival sprite keyed by an enemy id read from the mission
 * settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionImageScript : MonoBehaviour
{
	Image img;
	GameManager _gman;
	/// <summary>
	/// -1 marks the hidden, waiting state; Update compares this value against PlayerData to detect
	/// transitions.
	/// </summary>
	int missionId = -1;

	void Start()
	{
		if (_gman == null)
			_gman = SingletonBase<GameManager>.Instance;

		if (img == null)
			img = GetComponent<Image>();

		if (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel)
		{
			img.enabled = false;
			missionId = -1;
			return;
		}

		SetRightImage();
		
	}

	public void Update()
	{
		// now waiting
		if (missionId >= 0 && _gman.PlayerData.waitingForNewLevel)
		{
			SetRightImage();
			return;
		}

		// no longer waiting
		if (missionId < 0 && !_gman.PlayerData.waitingForNewLevel)
		{
			SetRightImage();
			return;
		}

		// mission changed
		if (missionId != _gman.PlayerData.dailySportsChallenge.id)
		{
			SetRightImage();
			return;
		}
	}

	public void UpdateImage()
	{
		SetRightImage();
	}

	void SetRightImage()
	{
		if (_gman.PlayerData.waitingForNewLevel)
		{
			missionId = -1;
			img.enabled = false;
			
		}
		else
		{
			img.enabled = true;
			missionId = SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.id;
		}

		// This runs whether or not the player is waiting, so a sprite is still assigned while the
		// image stays disabled.
		if (SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.isRedRivalChallenge)
		{
			int enemyId = 0;

			// read int of rival
			for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.missionSettings.Length; i++)
			{
				if (SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.missionSettings[i].type == Serializer.Mission.MissionSettingType.CertainCarForEnemy)
				{
					// The last CertainCarForEnemy setting wins; with none, enemyId stays 0.
					// int.Parse throws if param is not numeric.
					enemyId = int.Parse(SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.missionSettings[i].param);
				}
			}

			img.sprite = SingletonBase<AssetManager>.Instance.GetSprite("RivalHeader_" + enemyId, true);
		}
		else
		{
			img.sprite = SingletonBase<AssetManager>.Instance.GetSprite("MissionHeader_" + missionId, true);
		}

		// A missing sprite hides the image even when a challenge is active.
		if (img.sprite == null)
			img.enabled = false;
	}
}
