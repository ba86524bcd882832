using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera of the arena's big screen ("BgScreenCamera" in the BgScreen prefab). It either follows a
/// transform, close up, or views the whole level. It records what it viewed (position and size of
/// its view, frame by frame) over the last recordingLength seconds of a round; the screen is made
/// anew for every round, and the new one can play back the previous round's recording before it
/// goes on with its own targets.
/// </summary>
[RequireComponent(typeof(Camera))]
public class BgScreen : MonoBehaviour
{
	public float followOrthographicSize = 80f;
	/// <summary>
	/// Part of the way to the target covered per second.
	/// </summary>
	public float followSpeed = 5f;
	public float recordingLength = 3f;

	struct RecordedFrame
	{
		public float time;
		public Vector3 position;
		public float orthographicSize;
	}

	/// <summary>
	/// The recording of the previous screen, i.e. of the previous round.
	/// </summary>
	static List<RecordedFrame> _lastRecording = new List<RecordedFrame>();

	Camera _camera;
	Transform _target;
	bool _viewWholeScene = true;
	List<RecordedFrame> _recording = new List<RecordedFrame>();
	bool _playingBack;
	List<RecordedFrame> _playback;
	float _playbackTime;

	void Awake()
	{
		_camera = GetComponent<Camera>();
	}

	public void FollowTransform(Transform target)
	{
		_target = target;
		_viewWholeScene = false;
	}

	public void ViewWholeScene()
	{
		_target = null;
		_viewWholeScene = true;
	}

	public bool CanShowRecording()
	{
		return _lastRecording.Count > 1;
	}

	public float GetRecordingDuration()
	{
		if (_lastRecording.Count < 2)
		{
			return 0f;
		}
		return _lastRecording[_lastRecording.Count - 1].time - _lastRecording[0].time;
	}

	public void StartPlayback()
	{
		if (!CanShowRecording())
		{
			return;
		}
		_playback = new List<RecordedFrame>(_lastRecording);
		_playbackTime = 0f;
		_playingBack = true;
	}

	void LateUpdate()
	{
		if (_playingBack)
		{
			PlayBackFrame();
			return;
		}

		Vector3 goal;
		float goalSize;
		if (_viewWholeScene || _target == null)
		{
			// The level spans LevelWidthInPixels across x = 0 and rises LevelHeightInPixels from y = 0.
			goal = new Vector3(0f, Utils.GlobalConstants.LevelHeightInPixels / 2f, transform.position.z);
			goalSize = Utils.GlobalConstants.LevelHeightInPixels / 2f;
		}
		else
		{
			goal = new Vector3(_target.position.x, _target.position.y, transform.position.z);
			goalSize = followOrthographicSize;
		}

		float t = Mathf.Min(followSpeed * Time.deltaTime, 1f);
		transform.position = Vector3.Lerp(transform.position, goal, t);
		_camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, goalSize, t);

		Record();
	}

	void Record()
	{
		RecordedFrame frame = new RecordedFrame();
		frame.time = Time.time;
		frame.position = transform.position;
		frame.orthographicSize = _camera.orthographicSize;
		_recording.Add(frame);

		// Only the last recordingLength seconds are kept.
		while (_recording.Count > 0 && frame.time - _recording[0].time > recordingLength)
		{
			_recording.RemoveAt(0);
		}
	}

	void PlayBackFrame()
	{
		_playbackTime += Time.deltaTime;
		float time = _playback[0].time + _playbackTime;
		int i = 0;
		while (i < _playback.Count - 1 && _playback[i + 1].time <= time)
		{
			i++;
		}
		transform.position = _playback[i].position;
		_camera.orthographicSize = _playback[i].orthographicSize;

		if (i == _playback.Count - 1)
		{
			_playingBack = false;
		}
	}

	void OnDestroy()
	{
		// A screen that played nothing back and recorded nothing leaves the last recording as is.
		if (_recording.Count > 1)
		{
			_lastRecording = _recording;
		}
	}
}
