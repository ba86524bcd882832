/*
 * Central sound service: loads every clip under the "Audio" resources folder into a name-keyed
 * dictionary, plays looping music through two swappable ambient sources, and plays effects either
 * on one shared source or on pooled sources that are deactivated after the clip's length. Mute
 * flags and volumes go through named parameters on the loaded AudioMixer, so `SetEffectFloat`
 * respects the mute state. Themed music changes crossfade between the two ambient sources with a
 * coroutine, and the `fading`/`stopFading` flags coordinate a change requested mid-fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;


public class AudioManager : SingletonBase<AudioManager> 
{

	public const string SoccerMusic = "grent_looped";
	public const string IcehockeyMusic = "mixler_looped";
	public const string AmericanFootballMusic = "aquashock_looped_2_mast";
	public const string GolfMusic = "jam_sale_looped";
	public const string BasketballMusic = "jacky_dodreams";
	/// <summary>
	/// Keyed by clip name; when two clips share a name, the first one loaded wins.
	/// </summary>
	public Dictionary<string, AudioClip> audioEntries;
	public string DefaultMusic = "jacky_dodreams";
	public string basicMusicFile = string.Empty;
	/// <summary>
	/// Played once from `InitAudioSources`; while it is empty, `ChangeMusic` sees it as equal to
	/// the empty current track and plays nothing.
	/// </summary>
	public string menuMusicFile = string.Empty;
	/// <summary>
	/// Name of the track last started, used to ignore requests for the song already playing.
	/// </summary>
	private string _currentMusicFile = string.Empty;
	/// <summary>
	/// Always aliases either `ambient2` or `ambient3`; `Crossfade` swaps it to whichever source
	/// faded in.
	/// </summary>
	private AudioSource ambient;
	public AudioSource ambient2;
	public AudioSource ambient3;
	public AudioSource fx;

	public AudioMixer audioMixer;
	private bool musicMuted = false;
	private bool fxMuted = false;



	private Transform _transform;
	private Utils.DynamicGameObjectPool _audioSourcePool;
	private float sfxVolume;

	/// <summary>
	/// Mixer level in decibels restored for the car engine group on `UnMuteFX`.
	/// </summary>
	private float carEngineVolume = -2f;

	/// <summary>
	/// Order matters: `CreateAudioEntries` loads `audioMixer`, which both `InitAudioSources` and
	/// `InitAudioSourcePool` need to route their sources.
	/// </summary>
	protected override void OnAwake()
	{
		base.OnAwake();

		_transform = this.transform;
		CreateAudioEntries();
		InitAudioSources();
		InitAudioSourcePool();
	}

	void Start()
	{
		// `GetInt` returns 0 for a missing key, so music and effects start muted until the
		// preference is stored as 1.
		if (PlayerPrefs.GetInt("MusicEnabled") == 1)
		{
			UnMuteMusic();
		}
		else
		{
			MuteMusic();
		}

		if (PlayerPrefs.GetInt("SoundFXEnabled") == 1)
		{
			UnMuteFX();
		}
		else
		{
			MuteFX();
		}
		float vol;
		audioMixer.GetFloat("ambientVol", out vol);
	}

	public void ChangeMusic(string songName)
	{
		// Restarting the same song is skipped, so a looping track keeps its position.
		if (songName.Equals(_currentMusicFile))
		{
			return;
		}
		var clip = GetAudioClip(songName);

		if (clip != null)
		{
			if (ambient.isPlaying)
			{
				ambient.Stop();
			}
			// `GetAudioClip` only validated the key and logged if it was missing; the clip is
			// still read from the dictionary here.
			ambient.clip = audioEntries[songName];
			ambient.Play();
			ambient.volume = 1;
			_currentMusicFile = songName;
		}
	}

	/// <summary>
	/// Plays a one shot. Dictionary has to have an entry with this audioID
	/// </summary>
	/// <param name="audioID">Audio I.</param>
	public void FXPlayOneShot(string audioID, bool playInMenu = false)
	{
		// In demo mode, effects are silent unless the caller opts in with `playInMenu`.
		if (!playInMenu && GameManager.Instance.matchSettings.demoMode)
		{
			return;
		}

		if (audioEntries.ContainsKey(audioID))
		{
			fx.PlayOneShot(audioEntries[audioID]);
		}
		else
		{
			Debug.LogError("ERROR!!! soundfile with a name: " + audioID + " doesn't exist in audioentries!");		
		}
	}

	public void FXPlayOneShot(string audioID, float volume, float pitch = 1f, float pan = 0f, bool playInMenu = false)
	{
		if (!playInMenu && GameManager.Instance.matchSettings.demoMode )
		{
			return;
		}

		if (audioEntries.ContainsKey(audioID))
		{
			// Each call gets its own pooled source, so overlapping sounds can have different
			// volume, pitch and pan.
			GameObject pooledAudioSource = _audioSourcePool.AcquireObject();
			AudioSource source = pooledAudioSource.GetComponent<AudioSource>();

			AudioClip clip = audioEntries[audioID];
			source.clip = clip;
			source.volume = volume;
			source.pitch = pitch;
			source.panStereo = pan;
			source.Play();
		
			// Deactivating the object after the clip length is what hands it back to the pool.
			StartCoroutine(ReturnAudioSourceToPool(pooledAudioSource, clip.length));

		}
		else {
			Debug.LogError("ERROR!!! soundfile with a name: " + audioID + " doesn't exist in audioentries!");
		}
	}

	/// <summary>
	/// Plays a one shot.
	/// </summary>
	/// <param name="fxSoundFileNames">Fx sound file names.</param>
	public void PlayRandomFXOneShot(params string[] fxSoundFileNames)
	{
		// Rounding a float drawn from 0 to Length-1 gives a valid index; for three names it yields
		// 0, 1 or 2.
		int randomInt = Mathf.RoundToInt(Random.Range(0.0f, fxSoundFileNames.Length - 1.0f));
		
		FXPlayOneShot(fxSoundFileNames[randomInt], false);

	}
		
	public void PlayRandomFXOneShot(string[] fxSoundFileNames, float volume, float pitch = 1f, float pan = 0f) {
		int randomInt = Mathf.RoundToInt(Random.Range(0.0f, fxSoundFileNames.Length - 1.0f));

		FXPlayOneShot(fxSoundFileNames[randomInt], volume, pitch, pan, false);

	}

	public  AudioClip GetAudioClip(string audioClipName)
	{
		if (audioEntries.ContainsKey(audioClipName))
		{
			return audioEntries[audioClipName];
		}
		else
		{
			Debug.LogError("ERROR!!! Requested audio clip doesn't exist in audio resources! " + audioClipName);
			return null;
		}
	}

	public void MuteFX()
	{
		// -80 dB is the mixer's silent floor; `fxMuted` then makes `SetEffectFloat` ignore writes
		// to "fxVol".
		audioMixer.SetFloat("fxVol", -80);
		audioMixer.SetFloat("carEngineVol", -80);
		fxMuted = true;
	}

	public void UnMuteFX() {
		audioMixer.SetFloat("fxVol", sfxVolume);
		audioMixer.SetFloat("carEngineVol", carEngineVolume);
		fxMuted = false;
	}

	public void MuteMusic()
	{
		audioMixer.SetFloat("ambientVol", -80);
		musicMuted = true;
	}

	public void UnMuteMusic()
	{
		audioMixer.SetFloat("ambientVol", 0);
		musicMuted = false;
	}

	public void SetEffectFloat(string floatParam, float value) {
		// While a group is muted, its volume writes are dropped so they cannot undo the mute; car
		// engine volume is not guarded this way.
		if (musicMuted && floatParam.Equals("ambientVol")) { return; }
		if (fxMuted && floatParam.Equals("fxVol")) { return; }
		audioMixer.SetFloat(floatParam, value);
	}

	private void InitAudioSourcePool() {

		// Create a pooled object first
		GameObject pooledObject = new GameObject("Pooled Audiosource");
		// Kept across scene loads, as the pool grows from it later.
		DontDestroyOnLoad(pooledObject);
		AudioSource audioSource = pooledObject.AddComponent<AudioSource>();
		// Routed to the FX group so pooled sounds follow the same mute and volume as `fx`.
		audioSource.outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];

		// Create a pool and add the previously created audio source as the pooled object
		_audioSourcePool = new Utils.DynamicGameObjectPool(pooledObject, 10, 10, _transform);
	}

	/// <summary>
	/// Deactivates the pooled audio source after the given delay so it returns to the pool.
	/// </summary>
	/// <returns>The audio source to pool.</returns>
	/// <param name="audioSourceObj">Audio source object.</param>
	/// <param name="delay">Delay.</param>
	private IEnumerator ReturnAudioSourceToPool(GameObject audioSourceObj, float delay) {
		yield return new WaitForSeconds(delay);
		audioSourceObj.SetActive(false);
	}

	private void CreateAudioEntries()
	{
		audioEntries = new Dictionary<string, AudioClip>();

		AudioClip[] audioClips = Resources.LoadAll<AudioClip>("Audio");

		for (int i = 0; i < audioClips.Length; i++)
		{
			// A duplicate name is logged and skipped rather than throwing from `Add`.
			if (!audioEntries.ContainsKey(audioClips[i].name)) {
				audioEntries.Add(audioClips[i].name, audioClips[i]);
			}
			else
			{
				Debug.LogError("ERROR!!! Audio entries already has an entry with a key " + audioClips[i].name);
			}
		}

		// The mixer is loaded here rather than assigned in the inspector, which is why this must
		// run before any source is routed.
		audioMixer = Resources.Load("AudioMixer1") as AudioMixer;
	}

	private void InitAudioSources()
	{
		// `ambient` is private and starts null, so the first call reads the components: it needs
		// at least three AudioSources, taken in the order ambient2, fx, ambient3.
		if (ambient == null || fx == null)
		{
			AudioSource[] audiosources = GetComponents<AudioSource>();
			ambient2 = audiosources[0];
			fx = audiosources[1];
			ambient3 = audiosources[2];
			ambient = ambient2;
		}

		ambient.loop = true;
		ambient.playOnAwake = false;
		ambient.outputAudioMixerGroup = audioMixer.FindMatchingGroups("Ambient")[0];

		ambient3.loop = true;
		ambient3.playOnAwake = false;
		ambient3.outputAudioMixerGroup = audioMixer.FindMatchingGroups("Ambient")[0];

		fx.loop = false;
		fx.playOnAwake = false;
		fx.outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];

		// Both ambient sources are configured identically so either can take over as the main
		// music track.
		ChangeMusic(menuMusicFile);
	}

	private void ChangeMusicCrossFade(string song)
	{
		if (_currentMusicFile == song)
		{
			return;
		}
		// A new request during a fade tells the running coroutine to abort; the song then switches
		// directly below.
		if (fading)
		{
			stopFading = true;
		}
		if (ambient == null)
		{
			return;
		}
		// With nothing playing or a fade in progress, the switch is immediate on the current
		// `ambient`, which is still the source that was fading out.
		if (!ambient.isPlaying || fading)
		{
			ChangeMusic(song);
		}
		else if (ambient == ambient2)
		{
			StartCoroutine(Crossfade(1f, ambient, ambient3, song));
		}
		else
		{
			StartCoroutine(Crossfade(1f, ambient, ambient2, song));
		}
	}

	/// <summary>
	/// Over `time` seconds the fade-out volume follows r = remaining/time and the fade-in follows 1
	/// - r², clamped to 0..1; with time 1 and 0.5 s left, fadeOut is 0.5 and fadeIn 0.75, so the
	/// new track rises faster early on. `_currentMusicFile` is set before the loop, so repeat
	/// requests for the same song are ignored during the fade.
	/// </summary>
	private IEnumerator Crossfade(float time, AudioSource fadeOut, AudioSource fadeIn, string newSong)
	{
		float timeRemaining = time;
		float volume = fadeOut.volume;
		float vol1max = 1;
		float vol1ActualMax = fadeOut.volume;
		float vol1current = volume;
		float vol2 = 0;
		float steps = volume / time;
		fadeIn.volume = vol2;

		AudioClip newClip = GetAudioClip(newSong);
		if (newClip == null) {
			yield break;
		}

		fading = true;
		fadeIn.clip = audioEntries[newSong];
		fadeIn.Play();
		_currentMusicFile = newSong;

		while (timeRemaining > 0 && !stopFading)
		{
			timeRemaining -= Time.deltaTime;
			vol1current = timeRemaining / time;
			vol2 = vol1max * (vol1max - vol1current * vol1current);
			if (vol2 < 0)
			{
				vol2 = 0;
			}
			if (vol2 > 1)
			{
				vol2 = 1;
			}
			// The outgoing source is only ever lowered, never raised above the volume it started
			// at.
			if (vol1current < vol1ActualMax)
			{
				fadeOut.volume = vol1current;
			}
			fadeIn.volume = vol2;

			yield return null;
		}

		// An aborted fade silences and stops the incoming source and leaves `ambient` unchanged; a
		// finished fade stops the old source and restores both volumes to full.
		if (stopFading)
		{
			fadeIn.volume = 0;
			fadeIn.Stop();
		}
		else
		{
			fadeOut.Stop();
			fadeOut.volume = vol1max;
			fadeIn.volume = vol1max;
			// Make the fadeIn track our main track.
			ambient = fadeIn;
		}
		stopFading = false;
		fading = false;
	}
	private bool stopFading = false;
	private bool fading = false;

	/// <summary>
	/// The Default, Random and Locked themes, and any value not listed, all use `DefaultMusic`;
	/// every path crossfades.
	/// </summary>
	public void ChangeMusicTo(Utils.LevelTheme theme)
	{
		string newSong = DefaultMusic;
		switch (theme)
		{
			case Utils.LevelTheme.Default:
				newSong = DefaultMusic;
				break;
			case Utils.LevelTheme.Random:
				newSong = DefaultMusic;
				break;
			case Utils.LevelTheme.Locked:
				newSong = DefaultMusic;
				break;
			case Utils.LevelTheme.Football:
				newSong = AudioManager.SoccerMusic;
				break;
			case Utils.LevelTheme.Icehockey:
				newSong = AudioManager.IcehockeyMusic;
				break;
			case Utils.LevelTheme.AmericanFootball:
				newSong = AudioManager.AmericanFootballMusic;
				break;
			case Utils.LevelTheme.Golf:
				newSong = AudioManager.GolfMusic;
				break;
			case Utils.LevelTheme.Basketball:
				newSong = AudioManager.BasketballMusic;
				break;
			default:
				newSong = DefaultMusic;
				break;
		}
		ChangeMusicCrossFade(newSong);
	}

}
