using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One mission pool card on the pool ring. Refresh shows the pool's name, and its lock while the
/// pool is locked and its lock not yet opened.
/// </summary>
public class MissionPoolItem : MonoBehaviour
{
	public Serializer.MissionPool pool;

	public Text nameLabel;
	public GameObject lockedOverlay;

	public void Refresh()
	{
		if (pool == null)
		{
			return;
		}

		if (nameLabel != null)
		{
			nameLabel.text = SingletonBase<LocalizationManager>.Instance.GetString(pool.nameKey);
		}
		if (lockedOverlay != null)
		{
			lockedOverlay.SetActive(pool.locked && !pool.lockOpened);
		}
	}
}
