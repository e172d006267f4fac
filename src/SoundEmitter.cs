/*
 * Plays impact sounds and a looping roll sound for a rigidbody. Awake adds two 3D audio sources:
 * one for one-shot hits and one looping roll source that starts silent. FixedUpdate compares
 * velocities with the previous physics step and, using the contact count from collision
 * enter/exit, sets a target roll volume and pitch. Update eases the roll source toward those
 * targets. Freeze events stop both loops and mute the roll sound.
 */
using UnityEngine;

public class SoundEmitter : MonoBehaviour
{
  public AudioClip sound;
  public AudioClip soundRoll;
  public bool playOnCollision = true;
  public bool playOnAngularVelocityChange = false;
  public bool playRollSound = false;
  public float soundScale = 1f;

  private AudioSource soundSource;
  private AudioSource soundSourceRoll;
  private float soundRollVolume = 0;
  private float soundRollPitch = 1f;
  private Rigidbody rigidbody;

  private Vector3 prevVelocity = Vector3.zero;
  private Vector3 prevAngularVelocity = Vector3.zero;
  private bool freezed;
  /// <summary>
  /// This is the net count of collision enters minus exits; the roll target is nonzero only while
  /// it is positive.
  /// </summary>
  private int contacts;

  void Awake ()
  {
    rigidbody = GetComponent<Rigidbody>();
    soundSource = gameObject.AddComponent<AudioSource>();
    soundSourceRoll = gameObject.AddComponent<AudioSource>();

    soundSource.clip = sound;
    soundSource.loop = false;
    soundSource.rolloffMode = AudioRolloffMode.Linear;
    soundSource.spatialBlend = 1f;
    soundSource.spread = 360f;
    soundSource.maxDistance = 30;
    soundSource.dopplerLevel = 0.1f;

	soundSourceRoll.rolloffMode = AudioRolloffMode.Linear;
	soundSourceRoll.spatialBlend = 1f;
	soundSourceRoll.spread = 360f;
	soundSourceRoll.maxDistance = 30;
	soundSourceRoll.dopplerLevel = 0.1f;

    soundSourceRoll.clip = soundRoll;
    soundSourceRoll.volume = 0f;
    soundSourceRoll.loop = true;

    if (playRollSound)
    {
      Audio.SetRollingSoundMode(RollingMode.previousMode, soundSourceRoll);
    }

    EventManager.GameFreezeEvent += OnGameFreeze;
    EventManager.GameUnfreezeEvent += OnGameUnfreeze;
  }

  void OnDestroy()
  {
    EventManager.GameFreezeEvent -= OnGameFreeze;
    EventManager.GameUnfreezeEvent -= OnGameUnfreeze;
  }

  void Update ()
  {
    if (freezed)
    {
      return;
    }
    if (playRollSound) {
      if (Audio.isEnabledSound)
      {
        if (!soundSourceRoll.isPlaying)
        {
          soundSourceRoll.Play();
        }
        // A factor of deltaTime*10 at 60 fps is about 0.17, so volume closes roughly a sixth of
        // the gap each frame. Pitch, at a factor of about 0.017, moves ten times slower.
        float volume = Mathf.Lerp(soundSourceRoll.volume, soundRollVolume, Time.deltaTime*10f);
        float pitch = Mathf.Lerp(soundSourceRoll.pitch, soundRollPitch, Time.deltaTime * 1f);
        Audio.SetRollingSoundValues(volume, pitch, soundSourceRoll);
      }
      else if (soundSourceRoll.isPlaying)
      {
        soundSourceRoll.Stop();
      }
    }
  }

  private void OnGameFreeze()
  {
    freezed = true;
    if (playRollSound)
    {
      // Zeroing both the target and the source mutes the sound at once and keeps the fade from
      // raising it again before physics resumes.
      soundRollVolume = 0;
      soundSourceRoll.volume = 0; 
    }

  }

  private void OnGameUnfreeze()
  {
    freezed = false;
  }

  void OnCollisionEnter ()
  {
    contacts++;
    if (playOnCollision)
    {
      // prevVelocity comes from the last FixedUpdate, so a velocity change of 10 gives a volume of
      // 0.2 before soundScale.
      float volume = (rigidbody.velocity - prevVelocity).magnitude * 0.02f;
      volume *= soundScale;

      if (soundSource == null)
      {
        Debug.Log("WTF: SoundEmitter soundSource = null");
        return;
      }
      Audio.PlayShotSound(sound, volume, soundSource);
    }
  }

  void OnCollisionExit ()
  {
    contacts--;
  }

  void FixedUpdate ()
  {
    if (freezed)
    {
      return;
    }
    if (rigidbody == null)
    {
      return;
    }
    if (playOnAngularVelocityChange)
    {
      float angularVelocityChange = (rigidbody.angularVelocity - prevAngularVelocity).magnitude;
      // An angular velocity jump above 0.8 between physics steps counts as a hit. The extra π
      // factor makes the same velocity change about 3.14 times louder than on the collision path.
      if (angularVelocityChange > 0.8f)
      {
        float velocityChange = (rigidbody.velocity - prevVelocity).magnitude;
        float volume = velocityChange * 0.02f * Mathf.PI;
        volume *= soundScale;
        Audio.PlayShotSound(sound, volume, soundSource);
      }
    }
    if (playRollSound)
    {
      SetRollSound();
    }


    // Stored after the checks, so the next step compares against this one.
    prevVelocity = rigidbody.velocity;
    prevAngularVelocity = rigidbody.angularVelocity;
  }

  private void SetRollSound()
  {
    float curveVolumeScale = 1;

    if (contacts > 0)
    {
      // Volume grows with squared speed: speed 10 gives 100/400 = 0.25, and speed 20 reaches the
      // clamp at 1. Pitch rises from 0.8 at rest to 1 at speed 10; Mathf.Lerp clamps beyond that.
      soundRollVolume = rigidbody.velocity.sqrMagnitude / 400f;
      soundRollVolume = Mathf.Clamp(soundRollVolume, 0.0f, 1.0f);
      soundRollPitch = Mathf.Lerp(0.8f, 1f, rigidbody.velocity.magnitude / 10);
    }
    else {
      // Without contact the target is silence, while pitch keeps its last value.
      soundRollVolume = 0;
    }
    soundRollVolume *= curveVolumeScale;
  }
}
