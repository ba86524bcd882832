using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One mission card. ResetCardInfo fills the card from its mission: name, description, the coin
/// and key rewards, the gift when the mission gives a car, helmet or level, and the locked and
/// completed marks. Without a mission, or on a card with static content (the coming-soon card),
/// the card keeps what its prefab holds. The highlighted card grows to fullSize, the others shrink
/// to normalSize.
/// </summary>
public class MissionItem : MonoBehaviour
{
	public int id;
	public Serializer.Mission mission;
	public bool locked;
	public bool staticContent;
	public Button playMissionButton;

	public float fullSize = 1.0f;
	public float normalSize = 0.9f;
	/// <summary>
	/// Size change per second while growing or shrinking.
	/// </summary>
	public float resizeSpeed = 1.0f;
	/// <summary>
	/// The part of the card that grows and shrinks; the card's own transform belongs to the view
	/// that places it.
	/// </summary>
	public Transform content;

	public Text titleLabel;
	public Text descriptionLabel;
	public Text coinRewardLabel;
	public Text keyRewardLabel;
	public GameObject lockedOverlay;
	public GameObject completedMark;
	public GameObject gift;
	public GameObject key;

	public GameObject normalCardBase;
	public GameObject hcCardBase;
	public GameObject giftBase;
	public GameObject keyBase;
	public Sprite normalGiftBaseSprite;
	public Sprite hcGiftBaseSprite;
	public Sprite normalKeyBaseSprite;
	public Sprite hcKeyBaseSprite;

	float _size = -1f;
	float _targetSize = -1f;

	public void ResetCardInfo()
	{
		if (staticContent || mission == null)
		{
			return;
		}

		LocalizationManager lman = SingletonBase<LocalizationManager>.Instance;

		if (titleLabel != null)
		{
			titleLabel.text = mission.missionName;
		}

		if (descriptionLabel != null)
		{
			// The description is a key; its replace strings fill the placeholders.
			if (mission.missionDescriptionReplaceStrings != null)
			{
				descriptionLabel.text = lman.GetFormattedString(mission.missionDescription, mission.missionDescriptionReplaceStrings);
			}
			else
			{
				descriptionLabel.text = lman.GetString(mission.missionDescription);
			}
		}

		int coins = 0;
		int keys = 0;
		bool hasGift = false;
		if (mission.rewards != null)
		{
			coins = mission.CoinRewardAmount();
			keys = mission.KeyRewardAmount();
			hasGift = mission.HasGiftReward();
		}

		if (coinRewardLabel != null)
		{
			coinRewardLabel.text = coins.ToString();
		}
		if (keyRewardLabel != null)
		{
			keyRewardLabel.text = keys.ToString();
		}
		if (key != null)
		{
			key.SetActive(keys > 0);
		}
		if (gift != null)
		{
			gift.SetActive(hasGift);
		}
		if (lockedOverlay != null)
		{
			lockedOverlay.SetActive(locked);
		}
		if (completedMark != null)
		{
			completedMark.SetActive(mission.completed);
		}
	}

	public void Highlight(bool highlighted)
	{
		_targetSize = highlighted ? fullSize : normalSize;
		if (_size < 0)
		{
			_size = _targetSize;
			ApplySize();
		}
	}

	void Update()
	{
		if (_targetSize < 0 || _size == _targetSize)
		{
			return;
		}

		// Menu time is unscaled, so cards resize while the game behind is paused.
		float step = resizeSpeed * Time.unscaledDeltaTime;
		if (Mathf.Abs(_targetSize - _size) <= step)
		{
			_size = _targetSize;
		}
		else
		{
			_size += Mathf.Sign(_targetSize - _size) * step;
		}
		ApplySize();
	}

	void ApplySize()
	{
		if (content != null)
		{
			content.localScale = new Vector3(_size, _size, content.localScale.z);
		}
	}
}
