using UnityEngine;

/// <summary>
/// Pooled holder of one particle effect. Init makes (once per effect prefab) the effect as its
/// child and sets how it is shown: its rotation round the z axis, a fixed height to emit at, and
/// its intensity as the effect's scale. Emit moves it to the position and plays every particle
/// system in it; IsPlaying holds until the longest of them has ended (its duration plus the
/// lifetime of its last particles).
/// </summary>
public class ParticleSystemWrapper : MonoBehaviour
{
	private GameObject _prefab;
	private GameObject _effect;
	private ParticleSystem[] _systems = new ParticleSystem[0];
	private bool _fixedHeight;
	private float _height;
	private float _endTime = -1f;

	public bool IsPlaying
	{
		get { return Time.time < _endTime; }
	}

	public void Init(GameObject particleSystemPrefab, bool setRotation, float rotation, bool fixedHeight, float height, float intensity)
	{
		if (_prefab != particleSystemPrefab || _effect == null)
		{
			if (_effect != null)
			{
				Destroy(_effect);
			}
			_prefab = particleSystemPrefab;
			_effect = (GameObject)Instantiate(particleSystemPrefab);
			_effect.transform.SetParent(transform, false);
			_effect.transform.localPosition = Vector3.zero;
			_systems = _effect.GetComponentsInChildren<ParticleSystem>();
		}

		if (setRotation)
		{
			_effect.transform.eulerAngles = new Vector3(0f, 0f, rotation);
		}
		_effect.transform.localScale = Vector3.one * intensity;
		_fixedHeight = fixedHeight;
		_height = height;
	}

	public void Emit(Vector3 position)
	{
		transform.position = new Vector3(position.x, _fixedHeight ? _height : position.y, position.z);

		float playTime = 0f;
		foreach (ParticleSystem ps in _systems)
		{
			ps.Play();
			playTime = Mathf.Max(playTime, ps.duration + ps.startLifetime);
		}
		_endTime = Time.time + playTime;
	}
}
