/*
 * Plays its clip through a 3D AudioSource added at Start, with a volume from how sharply the
 * rigidbody's velocity changed: on any collision, and optionally on sudden spin changes, only
 * while the game is Playing. FixedUpdate keeps the previous linear and angular velocity both
 * checks compare against.
 */
using UnityEngine;

public class CollisionSoundEmitter : MonoBehaviour
{
	public AudioClip	sound;
	public bool 		playOnCollision = true;
	public bool 		playOnAngularVelocityChange = false;
	public float		soundScale = 1.0f;
	
	private AudioSource	soundSource;
	private Rigidbody	rigidbody;
	private Vector3		prevVelocity = Vector3.zero;
    private Vector3     prevAngularVelocity = Vector3.zero;
	
	//*************************************************************
	
	void Start() {
		rigidbody = GetComponent<Rigidbody>();
		soundSource = gameObject.AddComponent<AudioSource>();
		soundSource.clip = sound;
		soundSource.loop = false;
		soundSource.rolloffMode = AudioRolloffMode.Linear;
		// Fully 3D with linear falloff to 30 units and little Doppler shift.
		soundSource.spatialBlend = 1.0f;
		soundSource.spread = 360;
		soundSource.maxDistance = 30.0f;
		soundSource.dopplerLevel = 0.1f;
	}
	
	//*************************************************************
	
	void OnCollisionEnter() {
		if (Game.gameState != GameState.Playing || rigidbody == null)
			return;
		
		if (playOnCollision) {
			// prevVelocity was stored by the last FixedUpdate, before the physics step that
			// produced this contact, so the difference spans the impact; a change of 10 units per
			// second gives 100 * 0.005 = 0.5 before soundScale.
			float volume = (rigidbody.velocity - prevVelocity).sqrMagnitude * 0.005f;
			volume *= soundScale;

			if(soundSource==null)
			{
				Debug.Log("WTF: CollisionSoundEmitter soundSource = null");
				return;
			}
			
			Audio.PlayShotSound(sound, volume, soundSource);
		}
	}
	
	//*************************************************************
	
	void FixedUpdate() {
		if (rigidbody == null)	// czasami sie tu wywaluje bo nie ma rigidbody 
			return;
		
		if (!rigidbody.isKinematic && playOnAngularVelocityChange && Game.gameState == GameState.Playing) {
			float angularVelocityChange = (rigidbody.angularVelocity - prevAngularVelocity).magnitude;

			// Fires when angular velocity changes by more than 0.8 radians per second in one
			// physics step; volume still uses the linear change, so a 10 unit change gives 100 *
			// 0.001 * pi, about 0.31.
			if (angularVelocityChange > 0.8f) {
				float volume = (rigidbody.velocity - prevVelocity).sqrMagnitude * 0.001f * Mathf.PI;
				volume *= soundScale;
				Audio.PlayShotSound(sound, volume, soundSource);
			}
		}
		
		// Stored on every physics step that gets this far, whether or not a sound played, so both
		// checks compare consecutive steps.
		prevVelocity = rigidbody.velocity;
		prevAngularVelocity = rigidbody.angularVelocity;
	}
	
	//*************************************************************
}
