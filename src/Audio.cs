/*
 * Plays all game music and sound effects from one component that stays alive across scene loads.
 * Most static methods go through a single Audio instance and do nothing while that instance is
 * null. GetInstance sets the instance by finding the object named "Audio". Start builds a per-clip
 * volume scale table keyed by clip name. It then adds a listener and three sources: looping music,
 * looping ball rolling, and shared one-shot effects. Music fades run in Update, which moves the
 * current volume toward a target that DoStartMusic and DoStopMusic set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Audio : MonoBehaviour {

	// static vars

	public static Audio instance;
	/// <summary>
	/// Holds the object found by name in GetInstance; Start renames that object right after the
	/// lookup, so a later Find("Audio") no longer matches it.
	/// </summary>
	public static GameObject parentObject;
	/// <summary>
	/// Every assignment writes the flag to UserPrefs, including the load in Start, which writes
	/// back the value it just read.
	/// </summary>
	public static bool isEnabledSound {
		get {
			return _isEnabledSound;
		}
		set {
			_isEnabledSound = value;
			UserPrefs.setBool("isEnabledSound", _isEnabledSound);
		}
	}
	/// <summary>
	/// Stays false until Start loads the stored preference, so effects requested before then are
	/// silent.
	/// </summary>
	private static bool _isEnabledSound;

	public static bool isEnabledMusic {
		get {
			return _isEnabledMusic;
		}
		set {
			_isEnabledMusic = value;
			UserPrefs.setBool("isEnabledMusic", _isEnabledMusic);
		}
	}
	private static bool _isEnabledMusic;

	/// <summary>
	/// When set, Update copies this target's position to the Audio object each frame, so the
	/// AudioListener on it hears from that spot.
	/// </summary>
	public static GameObject followTarget;
	
	// public vars
	
	[Header("Music")]
	public AudioClip soundMusicMenu;
	/// <summary>
	/// Each volume field is stored in Start under its clip's name and applied as a multiplier
	/// through GetClipVolumeScale.
	/// </summary>
	public float soundMusicMenuVolume = 1;
	public AudioClip soundMusicGame;
	public float soundMusicGameVolume = 1;

	[Header("Game Sounds")]	
	public AudioClip soundRollingFloor;
	public float soundRollingFloorVolume = 1;
	public AudioClip soundRollingPipe;
	public float soundRollingPipeVolume = 1;
	public AudioClip soundCollisionFloor;
	public float soundCollisionFloorVolume = 1;
	public AudioClip soundCollisionPipe;
	public float soundCollisionPipeVolume = 1;
	public AudioClip soundCollisionObject;
	public float soundCollisionObjectVolume = 1;
	public AudioClip soundGameButton;
	public float soundGameButtonVolume = 1;
	public AudioClip soundTrampoline;
	public float soundTrampolineVolume = 1;
	public AudioClip soundRespawn;
	public float soundRespawnVolume = 1;
	public AudioClip soundLevelFinish;
	public float soundLevelFinishVolume = 1;
	public AudioClip soundCheckpoint;
	public float soundCheckpointVolume = 1;

	[Header("Menu Sounds")]	
	public AudioClip soundButton;
	public float soundButtonVolume = 1;
	public AudioClip soundPoint;
	public float soundPointVolume = 1;
	public AudioClip soundLife;
	public float soundLifeVolume = 1;
	public AudioClip soundLifeMinus;
	public float soundLifeMinusVolume = 1;
	public AudioClip soundWildcard;
	public float soundWildcardVolume = 1;
	public AudioClip soundWindowOpen;
	public float soundWindowOpenVolume = 1;
	public AudioClip soundWindowClose;
	public float soundWindowCloseVolume = 1;
	public AudioClip soundUnlockLevel;
	public float soundUnlockLevelVolume = 1;

	
	// private vars
	
	private Dictionary<string, float> volumeScales;
	/// <summary>
	/// Start offsets in seconds for the game track; DoStartMusic picks one at random each time it
	/// switches to game music.
	/// </summary>
	private float[] musicGameSeekTimes = new float[] { 0f, 31.4f, 75f, 129.37f };
		
	private float musicVolumeCurrent;
	/// <summary>
	/// Update moves musicVolumeCurrent toward musicVolumeTarget at musicVolumeFadeSpeed volume
	/// units per unscaled second.
	/// </summary>
	private float musicVolumeTarget;
	private float musicVolumeFadeSpeed;
	private MusicMode musicModeCurrent;
	
	private AudioListener listener;
	private AudioSource sourceMusic;
	private AudioSource sourceBallRolling;
	/// <summary>
	/// Shared effects source, used by PlayShotSound whenever the caller passes no source.
	/// </summary>
	AudioSource sourceFx;
	
	// static methods
	
	public static Audio GetInstance() {
		// The lookup runs again when either static is missing, which Unity's null check also
		// reports for destroyed objects.
		if(!instance || !parentObject) {
		    parentObject = GameObject.Find("Audio");
		    if(parentObject != null) {
			    instance = parentObject.GetComponent<Audio>();
		    } else {
		    	Debug.Log("NO AUDIO !");
		    }
		}
		return instance;
	}

	public static float GetClipVolumeScale(AudioClip clip) {
		// Looks up by clip name, so clips that share a name share a scale. An unknown clip, or no
		// instance, gives 1; for example, soundPoint with soundPointVolume 0.5 returns 0.5.
		if(instance && instance.volumeScales.ContainsKey(clip.name)) return instance.volumeScales[clip.name];
		return 1f;
	}
	
	public static void ToggleSound() {
		if(instance == null) return;
		// Only flips the flag; the rolling loop is started or stopped the next time
		// SetRollingSoundMode runs.
		isEnabledSound = !isEnabledSound;
	}

	public static void ToggleMusic() {
		if(instance == null) return;
		// Unlike StartMusic, this restarts music without the enabled check and chooses the mode
		// from Globals.appState.
		isEnabledMusic = !isEnabledMusic;
		if(isEnabledMusic) {
			if(Globals.appState == AppState.menu)
				instance.DoStartMusic(MusicMode.menu);
			else if(Globals.appState == AppState.game)
				instance.DoStartMusic(MusicMode.game);
			else
				instance.DoStartMusic(MusicMode.unknown);
		} else {
			instance.DoStopMusic();
		}
	}
		
	/// <summary>
	/// With the default speed of 2, a fade from 0 to 1 takes 0.5 unscaled seconds.
	/// </summary>
	public static void StartMusic(MusicMode musicMode, float volumeSpeed = 2) {
		if(instance == null) return;
		if(!isEnabledMusic) return;
		instance.DoStartMusic(musicMode, volumeSpeed);
	}
		
	public static void StopMusic(float volumeSpeed = 2) {
		if(instance == null) return;
		if(!isEnabledMusic) return;
		// Only fades the volume to zero; the music source keeps playing silently.
		instance.DoStopMusic(volumeSpeed);
	}

	public static float rollingSoundVolume
	{
		get {
			if(instance == null) return 0f;
			// Returns the scaled volume actually on the source, not the raw value passed to
			// SetRollingSoundValues.
			return instance.sourceBallRolling.volume;
		}
	}

	public static float rollingSoundPitch
	{
		get {
			if(instance == null) return 1f;
			return instance.sourceBallRolling.pitch;
		}
	}
	
	public static void SetRollingSoundValues(float volume, float pitch, AudioSource source=null) {
		if(instance == null) return;
		if(isEnabledSound) {
			if(source == null) source = instance.sourceBallRolling; 
			// Values apply only while the loop plays; volume 0.8 with a clip scale of 0.5 gives
			// 0.4.
			if(source.isPlaying) {
				source.volume = volume * GetClipVolumeScale(source.clip);
				source.pitch = pitch;
			}
		}
	}

	public static void SetRollingSoundMode(RollingMode rollingMode, AudioSource source=null) {
		if(instance == null) return;
		if(source == null) source = instance.sourceBallRolling; 
		if(rollingMode == RollingMode.floor) {
			// Other modes keep the current clip, and the floor clip is used when none is set. The
			// loop then plays or stops according to isEnabledSound, so calling this after a sound
			// toggle applies it.
			if(source.clip != instance.soundRollingFloor) source.clip = instance.soundRollingFloor;
		} else if(rollingMode == RollingMode.pipe) {
			if(source.clip != instance.soundRollingPipe) source.clip = instance.soundRollingPipe;
		}
		if(source.clip == null) source.clip = instance.soundRollingFloor; 
		if(isEnabledSound) {
			if(!source.isPlaying) source.Play();
		} else {
			source.Stop();
		}
	}
	
	public static void StopRollingSound(AudioSource source=null) {
		if(instance == null) return;
		if(source == null) source = instance.sourceBallRolling; 
		// Zeroing the volume makes the next Play start silent until SetRollingSoundValues raises
		// it.
		source.volume = 0;
		source.Stop();
	}


	public static void PlaySoundCollisionFloor(float volume, AudioSource source=null) {
		if(instance == null) return;
		// The caller's volume, such as an impact strength, is multiplied by the clip scale inside
		// PlayShotSound.
		PlayShotSound(instance.soundCollisionFloor, volume, source);
	}

	public static void PlaySoundCollisionPipe(float volume, AudioSource source=null) {
		if(instance == null) return;
		PlayShotSound(instance.soundCollisionPipe, volume, source);
	}

	public static void PlaySoundCollisionObject(float volume, AudioSource source=null) {
		if(instance == null) return;
		PlayShotSound(instance.soundCollisionObject, volume, source);
	}

	public static void PlaySoundGameButton(AudioSource source) {
		if(instance == null) return;
		// A null source here falls back to the shared effects source.
		PlayShotSound(instance.soundGameButton, 1, source);
	}

	public static void PlaySoundTrampoline(AudioSource source) {
		if(instance == null) return;
		PlayShotSound(instance.soundTrampoline, 1, source);
	}
	
	public static void PlaySoundRespawn() {
		if(instance == null) return;
		PlayShotSound(instance.soundRespawn, 1, null);
	}
	
	public static void PlaySoundLevelFinish() {
		if(instance == null) return;
		PlayShotSound(instance.soundLevelFinish, 1, null);
	}
	
	public static void PlaySoundCheckpoint() {
		if(instance == null) return;
		PlayShotSound(instance.soundCheckpoint, 1, null);
	}
	
	public static void PlaySoundButton() {
		if(instance == null) return;
		PlayShotSound(instance.soundButton, 1, null);
	}
	
	public static void PlaySoundPoint() {
		if(instance == null) return;
		PlayShotSound(instance.soundPoint, 1, null);
	}
	
	public static void PlaySoundWildcard() {
		if(instance == null) return;
		PlayShotSound(instance.soundWildcard, 1, null);
	}
	
	public static void PlaySoundWindowOpen() {
		if(instance == null) return;
		PlayShotSound(instance.soundWindowOpen, 1, null);
	}
	
	public static void PlaySoundWindowClose() {
		if(instance == null) return;
		PlayShotSound(instance.soundWindowClose, 1, null);
	}
	
	public static void PlaySoundUnlockLevel() {
		if(instance == null) return;
		PlayShotSound(instance.soundUnlockLevel, 1, null);
	}
	
	public static void PlayShotSound(AudioClip clip, float volume=1f, AudioSource source=null) {
		if(instance == null) return;
		if(isEnabledSound) {
			if(clip == null) { 
				Debug.Log("WTF: Audio clip is NULL");
				return;
			}
			// Final loudness is clip scale times volume, so soundCheckpoint at scale 0.7 plays at
			// 0.7. PlayOneShot lets repeated calls overlap on the same source.
			float volumeScale = GetClipVolumeScale(clip);
			if(source == null) {
				instance.sourceFx.PlayOneShot(clip, volumeScale * volume);
			} else {
				source.PlayOneShot(clip, volumeScale * volume);
			}
		}
	}
	
	// engine methods
	
	void Awake() {
		// relict singleton
		if(GameObject.Find("Audio (indestructible)")) {
			// A persistent copy from an earlier scene already exists, so this newer copy removes
			// itself and the renamed one carries on.
			Destroy(gameObject);
			return;
		}
	}

	void Start ()
	{
		// Must run before the rename below, because GetInstance finds the object by the name
		// "Audio".
		GetInstance();
		// relict singleton
		DontDestroyOnLoad (gameObject);
		name = "Audio (indestructible)";

		// Both flags default to true when nothing is stored yet.
		isEnabledSound = UserPrefs.getBool("isEnabledSound", true);
		isEnabledMusic = UserPrefs.getBool("isEnabledMusic", true);

		// Every clip field must be assigned, because each one's name is read here to key its
		// volume multiplier.
		volumeScales = new Dictionary<string, float>();
		volumeScales[soundMusicMenu.name] = soundMusicMenuVolume;
		volumeScales[soundMusicGame.name] = soundMusicGameVolume;
		volumeScales[soundRollingFloor.name] = soundRollingFloorVolume;
		volumeScales[soundRollingPipe.name] = soundRollingPipeVolume;
		volumeScales[soundCollisionFloor.name] = soundCollisionFloorVolume;
		volumeScales[soundCollisionPipe.name] = soundCollisionPipeVolume;
		volumeScales[soundCollisionObject.name] = soundCollisionObjectVolume;
		volumeScales[soundGameButton.name] = soundGameButtonVolume;
		volumeScales[soundTrampoline.name] = soundTrampolineVolume;
		volumeScales[soundRespawn.name] = soundRespawnVolume;
		volumeScales[soundLevelFinish.name] = soundLevelFinishVolume;
		volumeScales[soundCheckpoint.name] = soundCheckpointVolume;
		volumeScales[soundButton.name] = soundButtonVolume;
		volumeScales[soundPoint.name] = soundPointVolume;
		volumeScales[soundLife.name] = soundLifeVolume;
		volumeScales[soundLifeMinus.name] = soundLifeMinusVolume;
		volumeScales[soundWildcard.name] = soundWildcardVolume;
		volumeScales[soundWindowOpen.name] = soundWindowOpenVolume;
		volumeScales[soundWindowClose.name] = soundWindowCloseVolume;
		volumeScales[soundUnlockLevel.name] = soundUnlockLevelVolume;

		listener = gameObject.AddComponent<AudioListener>();
		listener.enabled = true;

		sourceMusic = gameObject.AddComponent<AudioSource>();
		sourceMusic.clip = soundMusicMenu;
		sourceMusic.loop = true;
		// Music starts silent; DoStartMusic calls Play and Update fades it in.
		sourceMusic.volume = 0;

		sourceBallRolling = gameObject.AddComponent<AudioSource>();
		sourceBallRolling.volume = 0;
		sourceBallRolling.loop = true;

		sourceFx = gameObject.AddComponent<AudioSource>();
	}

	void Update () {

		// update position
		if (followTarget) {
			transform.position = followTarget.transform.position;
		}

		// update volume
		if (musicVolumeCurrent != musicVolumeTarget) {
			// Unscaled time keeps fades running while Time.timeScale is 0. For example, at speed 2
			// and a 0.016 s frame the volume moves by 0.032.
			musicVolumeCurrent = Mathf.MoveTowards(musicVolumeCurrent, musicVolumeTarget, musicVolumeFadeSpeed * Time.unscaledDeltaTime);
			sourceMusic.volume = musicVolumeCurrent;
		}
	}

	// private methods
	
	void DoStartMusic(MusicMode musicMode, float volumeSpeed = 2) {
		// Starts the source when it is idle, for example on the first call or after the clip was
		// left unchanged.
		if(!sourceMusic.isPlaying) sourceMusic.Play();
		float volumeTarget = 1;
		// Mode none, or the mode already playing, keeps the clip and position and only sets a new
		// volume target. Any other mode records itself and calls Play again, but only menu and
		// game change the clip.
		if(musicMode != MusicMode.none && musicMode != musicModeCurrent) {
			musicModeCurrent = musicMode;
			if(musicModeCurrent == MusicMode.menu) {
				sourceMusic.clip = soundMusicMenu;
				sourceMusic.time = 0;
			} else if(musicModeCurrent == MusicMode.game) {
				sourceMusic.clip = soundMusicGame;
				// Random.Range with int arguments excludes the maximum, so it picks an index from
				// 0 to 3.
				sourceMusic.time = musicGameSeekTimes[UnityEngine.Random.Range(0, musicGameSeekTimes.Length)];
			}
			sourceMusic.Play();
		}
		// The fade target equals the clip's scale; with soundMusicGameVolume 0.6 the game track
		// fades to 0.6.
		volumeTarget *= GetClipVolumeScale(sourceMusic.clip);
		musicVolumeTarget = volumeTarget;	
		musicVolumeFadeSpeed = volumeSpeed;
	}
	
	void DoStopMusic(float volumeSpeed = 2) {
		// Only sets a target of zero; Update performs the fade-out.
		musicVolumeTarget = 0;
		musicVolumeFadeSpeed = volumeSpeed;
	}
}
