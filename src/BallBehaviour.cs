/*
 * Controls a physics ball from one-finger drag input, tracks whether it is grounded or airborne,
 * and drives collision and rolling sounds, the camera's vertical lock and a set of static ball
 * events. Touch handlers only store screen positions and flags; FixedUpdate consumes them through
 * HandleTouch, which turns the drag between two samples into a force projected onto a
 * camera-aligned plane. Collision callbacks keep contact lists that the slippery check, roll sound
 * and camera lock read every physics step. Update measures fall height to raise the death event
 * and stop the ball. Reset returns the ball to the spawn point and resumes it after a delay, while
 * the level-end handler stops physics and moves the ball with DOTween tweens that write through
 * SetManualData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BallBehaviour : MonoBehaviour 
{
	#region Singleton
	private static BallBehaviour instance;
	private static GameObject parentObject;
	
	/// <summary>
	/// Finds the object named "TheBall" on the first call and caches its component; if the object
	/// is missing it returns null, and the search runs again on the next call.
	/// </summary>
	public static BallBehaviour GetInstance()
	{
		if (!instance)
		{
			parentObject = GameObject.Find("TheBall");
			if (parentObject != null)
	        	instance = parentObject.GetComponent<BallBehaviour>();
		}
		return instance;
	}
	#endregion
	
	#region VARIABLES DECLARATION
	/// <summary>
	/// True until the first touch begins and set back by Reset; while true, collision sounds and
	/// shake are skipped and heading follows only horizontal speed.
	/// </summary>
	public bool initState = true;
	/// <summary>
	/// Cleared by StopMovement; FixedUpdate does nothing while this is false.
	/// </summary>
	public bool isActive = true;
	
	public LayerMask obstaclesLayers;
	public LayerMask terrainLayers;
	
	public LayerMask noVerticalCameraLayers;
	/// <summary>
	/// Objects in noVerticalCameraLayers now touching the ball; while any remain, the camera's
	/// vertical lock stays on.
	/// </summary>
	List<GameObject> noVerticalContacts;
	/// <summary>
	/// Colliders now touching the ball, without duplicates; read by IsOnSlippery and SetRollSound.
	/// </summary>
	List<Collider> currentContacts;
	
	Vector3 currentTouchStartPosition;
	Vector3 currentTouchPosition;
	/// <summary>
	/// Touch handshake: touch events set haveCurrentValues, and HandleTouch consumes the sample,
	/// making a drag vector only when an earlier sample is also present.
	/// </summary>
	Vector3 prevTouchPosition;
	bool havePrevValues;
	bool haveCurrentValues;
	
	bool touchBegan = false;
	
	/// <summary>
	/// Set on touch begin and end and cleared by GetRecordData, so each touch begin or end is
	/// reported once.
	/// </summary>
	bool recordTouch;
	Vector3 recordTouchPosition;
	Utils.TouchState recordTouchState;
	
	[HideInInspector]
	public Vector3 heading = Vector3.forward;

	public Rigidbody rigidbody;
	[HideInInspector]
	public SphereCollider theCollider;
	
	public Vector3 velocity = Vector3.zero;
	public Vector3 angularVelocity = Vector3.zero;
	
	/// <summary>
	/// World height where the current airborne spell started; Update measures the fall from here.
	/// </summary>
	float freeFallStartY = -9999;
	
	/// <summary>
	/// Averaged frame rate over half-second windows, used to refresh screenTouchLimit.
	/// </summary>
	float fps = 60f;
	float fpsUpdateInterval = 0.5f;
	float fpsTimeleft = 0.5f;
	float fpsAccum = 0;
	int fpsFrames = 0;
	
	//Values for checking if touch moves are good otherwise should be considered user braking
	float fingerStationaryMagnitudeLimit = 2;
	/// <summary>
	/// HandleTouch raises the stationary limit to this value times screenTouchMultiplier after the
	/// first grounded drag.
	/// </summary>
	float fingerStationaryMagnitudeLimitBeforeBrake = 4;
	/// <summary>
	/// Consecutive physics steps with the finger down and a drag shorter than
	/// fingerStationaryMagnitudeLimit.
	/// </summary>
	int fingerStationary = 0;
	
	//Values for jump dooms
	int inAir = 0;
	/// <summary>
	/// The ball counts as airborne once more than this many consecutive physics steps pass without
	/// ground, that is from the sixth step.
	/// </summary>
	int airborneFrameLimit = 5;

	//Value for computing ball rolling sound
	public LayerMask soundRollFloorLayers;
	public LayerMask soundRollPipeLayers;
	float soundRollVolume;
	float soundRollPitch = 1;
	
	[HideInInspector]
	public float screenTouchMultiplier = 1f;
	[HideInInspector]
	public float screenTouchLimit = 1000f;
	
	public bool braking;
	
	bool isGrounded;
	bool isOnSlippery;
	public bool isAirborne;
	/// <summary>
	/// Sign of vertical motion in the last airborne step; set to 1 at lift-off so the first
	/// downward step fires the peak event.
	/// </summary>
	int airborneDirection = 0;
	Vector3 previousPosition;
	
	public float velocityMagnitude;
	public float angularVelocityMagnitude;
	
	/// <summary>
	/// Last touched dynamic terrain object that has a rigidbody; cleared when contact with it ends.
	/// </summary>
	GameObject brakeRelativeObject;
	
	/// <summary>
	/// Helper transform used to express a force in a frame that faces along the ball's velocity.
	/// </summary>
	GameObject auxGO;
	
	bool freeFallStarted;
	public bool dying = false;
	
	bool fingerOnScreen;
	
	/// <summary>
	/// Caps that the keyboard powers ease toward while the arrow keys are held.
	/// </summary>
	float keyboardForwardForcePowerMax = 80;
	float keyboardBackwardForcePowerMax = 80;
	float keyboardForwardForcePower;
	float keyboardBackwardForcePower;
	
	//Final auto brake
	bool autoBraking = false;
	/// <summary>
	/// Each physics step while auto braking, velocity moves this fraction toward zero until speed
	/// falls below autoBrakeSpeedTarget.
	/// </summary>
	float autoBrakeLerp;
	float autoBrakeSpeedTarget;

	//Drawing lines between start and force for debuging the compute physics method
	List<GameObject> listOfLineRenderers;
	#endregion
	
	#region EVENTS
	public delegate void BallEventHandler();
	
	public static event BallEventHandler BallResetEvent;
	/// <summary>
	/// Each Fire method raises its event only when a handler is attached.
	/// </summary>
	public static void FireBallReset()
	{
		if (BallResetEvent != null) BallResetEvent();
	}
	
	public static event BallEventHandler BallResumedEvent;
	public static void FireBallResumed()
	{
		if (BallResumedEvent != null) BallResumedEvent();
	}
	
	public static event BallEventHandler BallFirstMoveEvent;
	public static void FireBallFirstMove()
	{
		if (BallFirstMoveEvent != null) BallFirstMoveEvent();
	}
	
	public static event BallEventHandler BallWillDieEvent;
	public static void FireBallWillDie()
	{
		if (BallWillDieEvent != null) BallWillDieEvent();
	}
	
	public static event BallEventHandler BallLiftOffEvent;
	public static void FireBallLiftOff()
	{
		if (BallLiftOffEvent != null) BallLiftOffEvent();
	}
	
	public static event BallEventHandler BallInAirPeakedEvent;
	public static void FireBallInAirPeaked()
	{
		if (BallInAirPeakedEvent != null) BallInAirPeakedEvent();
	}
	
	public static event BallEventHandler BallLandedEvent;
	public static void FireBallLanded()
	{
		if (BallLandedEvent != null) BallLandedEvent();
	}
	#endregion
	
	#region UNITY SCRIPT
	
	void Awake()
	{
		rigidbody = GetComponent<Rigidbody>();
		// The ball starts kinematic and ignores touch until ResumeMovement or a game unfreeze
		// turns both back on.
		rigidbody.isKinematic = true;
		processTouch = false;
	}
	
	//Subscribe to receive touch events
	void Start()
	{	
		Audio.followTarget = gameObject;
		
		if (auxGO == null) auxGO = new GameObject("Auxiliary GameObject");
		
		currentContacts = new List<Collider>();
        noVerticalContacts = new List<GameObject>();
		
		braking = false;
		initState = true;
		
		theCollider = gameObject.GetComponent<SphereCollider>();
		
		// Raises Unity's angular speed cap so fast rolling spin is not clipped.
		rigidbody.maxAngularVelocity = 53;
		
		screenTouchMultiplier = Utils.GetScreenTouchMultiplier();
		
		// Every handler added here is removed in OnDestroy; keep both lists in step.
		EventManager.OneTouchBeginEvent += OneTouchBegin;
		EventManager.OneTouchMoveEvent += OneTouchMove;
		EventManager.OneTouchEndEvent += OneTouchEnd;
		
		EventManager.GameFreezeEvent += OnGameFreeze;
		EventManager.GameUnfreezeEvent += OnGameUnfreeze;
		
		LevelEnd.LevelEndEnterEvent += OnLevelEnd;
	}
	
	//Unsubscribe from receiving touch events
	void OnDestroy()
	{
		EventManager.OneTouchBeginEvent -= OneTouchBegin;
		EventManager.OneTouchMoveEvent -= OneTouchMove;
		EventManager.OneTouchEndEvent -= OneTouchEnd;
		
		EventManager.GameFreezeEvent -= OnGameFreeze;
		EventManager.GameUnfreezeEvent -= OnGameUnfreeze;
		
		LevelEnd.LevelEndEnterEvent -= OnLevelEnd;
	}

	public bool processTouch;
	void OnGameFreeze()
	{
		processTouch = false;
		Audio.StopRollingSound();
	}
	
	void OnGameUnfreeze()
	{
		processTouch = true;
	}
	
	//Adds/Removes from current contact list for whatever object is patting the ball
	//Function used when generating play sounds and when clipping the camera
	void OnCollisionEnter(Collision collisionInfo)
	{
		// Contacts are not tracked while the ball is kinematic.
		if (rigidbody.isKinematic)
			return;
		
		if (currentContacts.IndexOf(collisionInfo.collider) == -1)
			currentContacts.Add(collisionInfo.collider);
			
        // Only objects in these two named layers that also carry a rigidbody are kept as the brake
        // reference.
        if (Utils.IsInLayerMask(collisionInfo.gameObject, UnityEngine.LayerMask.GetMask(new string[] { "TerrainDynamic", "TerrainNoVertical" })) && (collisionInfo.gameObject.GetComponent<Rigidbody>() != null))
		{
			brakeRelativeObject = collisionInfo.gameObject;
		}

        if (!initState)
		{
			//relative velocity between floor and ball squared is maximumly magnitude 0.0016 when playing - we need some value that has that maximum around 1
			float collisionStrength = (collisionInfo.relativeVelocity + rigidbody.velocity).sqrMagnitude * 0.005f;
			if (collisionInfo.gameObject.tag == "LowCollision")
				collisionStrength *= 0.25f;
			
			float soundVolume = Mathf.Clamp(collisionStrength,0,1);
			
			if (Utils.IsInLayerMask(collisionInfo.gameObject, soundRollPipeLayers))
				Audio.PlaySoundCollisionPipe(soundVolume);
			else
				Audio.PlaySoundCollisionFloor(soundVolume);
			
			float collisionStrengthFireShakeLimit = 0.01f;
			// Shake grows with strength above 0.01: at strength 0.5 the lerp factor is 0.245,
			// giving shake 0.049 over 0.037 s; Lerp clamps the factor, so strengths from 2.01 up
			// give the maximum.
			if (collisionStrength > collisionStrengthFireShakeLimit)
			{
				float shakeStrength = Mathf.Lerp(0,0.2f,(collisionStrength - collisionStrengthFireShakeLimit) * 0.5f);
				float shakeTime = Mathf.Lerp(0,0.15f,(collisionStrength - collisionStrengthFireShakeLimit) * 0.5f);
				OrbitCamera.GetInstance().Shake(shakeStrength, shakeTime);
				BallGiro.GetInstance().OnObjectCollision(collisionInfo, collisionStrength - collisionStrengthFireShakeLimit);
			}
		}
		
		if (Utils.IsInLayerMask(collisionInfo.gameObject, noVerticalCameraLayers))
        {
            if (noVerticalContacts.IndexOf(collisionInfo.gameObject) == -1)
            {
                noVerticalContacts.Add(collisionInfo.gameObject);
            }
        }
				
        // The lock is rebuilt from the whole list, so it stays on while any no-vertical contact
        // remains.
        if (noVerticalContacts.Count > 0)
        {
            OrbitCamera.GetInstance().lockVertical = true;
        }
        else
			OrbitCamera.GetInstance().lockVertical = false;
		
		// Any collision ends a running lateral camera view.
		if (OrbitCamera.GetInstance().lateralView)
			OrbitCamera.GetInstance().EndLateralView();
	}
	
	void OnCollisionExit(Collision collisionInfo)
	{
		if (currentContacts.IndexOf(collisionInfo.collider) != -1)
			currentContacts.Remove(collisionInfo.collider);
		
		if (collisionInfo.gameObject == brakeRelativeObject)
			brakeRelativeObject = null;
		
		if (Utils.IsInLayerMask(collisionInfo.gameObject, noVerticalCameraLayers))
        {
            if (noVerticalContacts.IndexOf(collisionInfo.gameObject) != -1)
                noVerticalContacts.Remove(collisionInfo.gameObject);
        }
        // Removing an object turns the lock off only when no other no-vertical contact is left.
        if (noVerticalContacts.Count > 0)
        {
            OrbitCamera.GetInstance().lockVertical = true;
        }
        else
        {
            OrbitCamera.GetInstance().lockVertical = false;
        }
	}
	
	void Update()
	{
		// Rolling sound is eased every frame before the pause check, so it keeps fading toward its
		// target while paused; volume eases ten times faster than pitch.
		float rollingSoundVolumeNow = Mathf.Lerp(Audio.rollingSoundVolume, soundRollVolume, Time.deltaTime * 10);
		float rollingSoundPitchNow = Mathf.Lerp(Audio.rollingSoundPitch, soundRollPitch, Time.deltaTime);
		
		Audio.SetRollingSoundValues(rollingSoundVolumeNow, rollingSoundPitchNow);

		if (Game.gameState == GameState.Paused)
			return;
		
		// On the first airborne frame the start height is stored. After that, a drop of more than
		// 17 + Lerp(0, 8, horizontal speed / 18) marks the ball dying and fires the event once.
		// Example: horizontal speed 9 gives a limit of 21, speed 18 or more gives 25. Once dying,
		// a total drop over 100 stops the ball.
		if (isAirborne)
		{
			if (!freeFallStarted)
			{
				freeFallStarted = true;
				freeFallStartY = transform.position.y;
			}
			else if (!dying)
			{
				float magnitudeStart = Mathf.Sqrt(velocity.x*velocity.x+velocity.z*velocity.z);
				float offsetFromXZVelocity = Mathf.Lerp(0,8,magnitudeStart/18);
				if ((freeFallStartY - transform.position.y > 17 + offsetFromXZVelocity) && !rigidbody.isKinematic)
				{
					dying = true;
					FireBallWillDie();
				}
			}
			else if (isActive && (freeFallStartY - transform.position.y > 100))
			{
				StopMovement();
			}
		}
		else
		{
			// Touching ground clears the flag so the next lift-off records a fresh start height.
			freeFallStarted = false;
		}
		
		UpdateFPS();
	}
	
	void UpdateFPS()
	{
		fpsTimeleft -= Time.deltaTime;
		// Frame rate samples come from unscaled time, while the half-second window counts down
		// with scaled time.
		fpsAccum += 1/Time.unscaledDeltaTime;
		++fpsFrames;
		
		if (fpsTimeleft <= 0)
		{
			fps = fpsAccum/fpsFrames;
			fpsTimeleft = fpsUpdateInterval;
			fpsAccum = 0;
			fpsFrames = 0;

			screenTouchLimit = Utils.GetScreenTouchLimit(true, fps);
		}
	}
	

	void FixedUpdate()
	{
		if (!isActive)
			return;
		
		// Ground and slippery state are refreshed before the roll sound and before lift-off and
		// landing decisions use them.
		isGrounded = IsGrounded();
		isOnSlippery = IsOnSlippery();
		
		SetRollSound(isGrounded);
		
		if (isGrounded)
		{
			if (isAirborne)
				FireBallLanded();
			
			inAir = 0;
			isAirborne = false;
		}
		else
		{
			inAir++;
		}
		if (inAir > airborneFrameLimit)
		{
			if (!isAirborne)
			{
				FireBallLiftOff();
				airborneDirection = 1;
			}
			isAirborne = true;
		}
		
		if (isAirborne)
		{
			// Mathf.Sign returns 1 for zero, so a step with no vertical change counts as rising;
			// the peak fires on the first falling step after rising.
			int direction = (int)Mathf.Sign(transform.position.y - previousPosition.y);
			if (airborneDirection >= 0 && direction < 0)
			{
				FireBallInAirPeaked();
			}
			airborneDirection = direction;
		}
		
		previousPosition = transform.position;
		// After the first touch, heading follows any velocity above 0.001. Before it, only
		// horizontal speed above 0.01 counts, so a straight drop at spawn keeps the spawn heading.
		if (!initState)
		{
			if (velocityMagnitude > 0.001f)
			{
				heading = velocity;
			}
		}
		else
		{
			Vector3 forCompare = velocity;
			forCompare.y = 0;
			if (forCompare.magnitude > 0.01f)
				heading = velocity;
		}
		
		// While kinematic, the stored velocity fields keep whatever SetManualData gave them and no
		// forces are applied.
		if (rigidbody.isKinematic)
		{
			return;
		}
		
		// Config values are applied every step, so changes take effect at once.
		rigidbody.mass = ConfigParams.ballMass;
		rigidbody.drag = ConfigParams.ballDrag;
		rigidbody.angularDrag = ConfigParams.ballDrag*3;
		
		velocity = rigidbody.velocity;
		velocityMagnitude = velocity.magnitude;
		angularVelocity = rigidbody.angularVelocity;
		angularVelocityMagnitude = angularVelocity.magnitude;
		
		if (autoBraking)
		{
			// The vertical part is kept, so braking never fights gravity. With factor 0.5, speed 8
			// halves each step and falls below 0.1 after seven steps.
			Vector3 brakeVelocity = Vector3.Lerp(velocity,Vector3.zero,autoBrakeLerp);
			brakeVelocity.y = velocity.y;
			Vector3 brakeAngularVelocity = Vector3.Lerp(angularVelocity,Vector3.zero,autoBrakeLerp);
			
			rigidbody.velocity = brakeVelocity;
			rigidbody.angularVelocity = brakeAngularVelocity;
			
			velocity = rigidbody.velocity;
			velocityMagnitude = velocity.magnitude;
			angularVelocity = rigidbody.angularVelocity;
			angularVelocityMagnitude = angularVelocity.magnitude;
			
			if (velocityMagnitude < autoBrakeSpeedTarget)
				autoBraking = false;
		}
		
		// Runs after velocity is refreshed, so touch forces see this step's speed.
		HandleTouch();
				
		if (isGrounded && !braking)
		{
			// Extra downward acceleration equal to twice the speed, capped at speed 10, so at most
			// 20; it presses the ball onto the ground at speed.
			Vector3 downForce = Vector3.down * Mathf.Clamp(rigidbody.velocity.magnitude,0,10) * 2;
			rigidbody.AddForce(downForce, ForceMode.Acceleration);
		}
	}
	#endregion
	
	#region PHYSICAL BEHAVIOUR METHODS
	void HandleTouch()
	{
		bool computeValues = false;
		Vector3 direction = Vector3.zero;
			
		if (haveCurrentValues)
		{
			if (havePrevValues)
			{
				// Drag is the screen delta between the last two samples; no drag exists until two
				// samples have arrived.
				direction = currentTouchPosition - prevTouchPosition;
				direction = direction * screenTouchMultiplier;
				computeValues = true;
			}
			
			// The current sample becomes the previous one so the next sample gives a fresh delta.
			prevTouchPosition = currentTouchPosition;
			haveCurrentValues = false;
			havePrevValues = true;
		}
		
		
		if (fingerOnScreen)
		{
			if (direction.magnitude < fingerStationaryMagnitudeLimit)
				++fingerStationary;
			else
				fingerStationary = 0;		
		}
		else
		{
			fingerStationary = 0;
		}
		
		
		if (computeValues)
		{	
            // Only the length of the drag sets force strength; the direction is normalized after
            // it is projected to world space and flattened.
            float forceMagnitude = Mathf.Clamp(direction.magnitude, 0, screenTouchLimit) * ConfigParams.touchSensitivity;
			Vector3 forceDirection = getDirectionForTouchOffset(direction); forceDirection.y = 0; forceDirection.Normalize();
			// Damps forward push as speed grows: 1 at rest, about 0.96 at speed 15, and about 0.07
			// at the clamp of 23.16, where tan nears its pole.
			float forwardRemoveValue = 1 - Mathf.Tan(Mathf.Clamp(velocityMagnitude,0,15*1.544f) / 15 ) / 40;
			
			bool addForceG = false;
			bool addTorqueG = false;
			
			Vector3 forceG = Vector3.zero;
			Vector3 torqueForceG = Vector3.zero;
			
			if (isGrounded)
			{
				if (isOnSlippery)
				{
					float forcePowerLocal = ConfigParams.forcePowerSlippery;
					float torquePowerLocal = ConfigParams.torquePowerSlippery;
					
					forceG = forceDirection * forceMagnitude * forcePowerLocal;

					addForceG = true;
					
					torqueForceG = Vector3.Cross(Vector3.up,forceDirection * forceMagnitude * torquePowerLocal);
					addTorqueG = true;
				}
				else
				{
					float forcePowerLocal = ConfigParams.forcePower;
					
					forceG = forceDirection * forceMagnitude * forcePowerLocal;
					
					// The helper is aimed along velocity so that local z is the forward part of
					// the force; only that part is damped, while sideways and backward parts keep
					// full strength.
					auxGO.transform.position = rigidbody.transform.position;
					auxGO.transform.LookAt(rigidbody.transform.position + velocity);
					Vector3 localForceG = auxGO.transform.InverseTransformPoint(rigidbody.transform.position + forceG);
					if (localForceG.z > 0)
					{
						localForceG.z = forwardRemoveValue * localForceG.z;
					}
					forceG = auxGO.transform.TransformPoint(localForceG) - rigidbody.transform.position;
					// A short drag at near rest is scaled by speed + 0.02, so from standstill only
					// about 2% of the force applies.
					if (velocityMagnitude < 0.2f && direction.magnitude < 4 * screenTouchMultiplier)
					{
						forceG = forceG * 1 * (velocityMagnitude + 0.02f) ;
					}
					
					addForceG = true;
				}
				braking = false;
				fingerStationaryMagnitudeLimit = fingerStationaryMagnitudeLimitBeforeBrake * screenTouchMultiplier;
			}
			// FixedUpdate clears isAirborne whenever the ball is grounded, so the two branches
			// never both run; in the first five ungrounded steps neither runs and no force is
			// added.
			if (isAirborne)
			{
				float forcePowerLocal = ConfigParams.forcePowerAir;
				float torquePowerLocal = ConfigParams.torquePowerAir; 
				
				forceG = forceDirection * forceMagnitude * forcePowerLocal;
				addForceG = true;

				// The cross product with up gives a horizontal axis at right angles to the push,
				// so the spin matches rolling in the push direction.
				torqueForceG = Vector3.Cross(Vector3.up,forceDirection * forceMagnitude * torquePowerLocal);
				addTorqueG = true;
			}

			if (addForceG)
			{
				rigidbody.AddForce(forceG);
			}
			if (addTorqueG)
			{
				rigidbody.AddTorque(torqueForceG);
			}
		}
	}
	
	/// <summary>
	/// Holding a key eases its power 10% toward the cap per call; releasing halves it per call.
	/// Left and right turn velocity about the vertical axis by (30 − speed) / 5 degrees, clamped to
	/// 0..10, so 4 degrees at speed 10 and none from speed 30 upward.
	/// </summary>
	void HandleKeyboard()
	{
		if (Input.GetKey("up"))
		{
			keyboardForwardForcePower = Mathf.Lerp(keyboardForwardForcePower, keyboardForwardForcePowerMax, 0.1f);
			
			float forwardRemoveValue = 1 - Mathf.Tan(Mathf.Clamp(velocityMagnitude,0,15*1.544f) / 15 ) / 40;
			rigidbody.AddForce(heading.normalized * keyboardForwardForcePower * forwardRemoveValue);
		}
		else
			keyboardForwardForcePower = Mathf.Lerp(keyboardForwardForcePower, 0, 0.5f);
		
		if (Input.GetKey("down"))
		{
			keyboardBackwardForcePower = Mathf.Lerp(keyboardBackwardForcePower, keyboardBackwardForcePowerMax, 0.1f);
			
			float forwardRemoveValue = 1 - Mathf.Tan(Mathf.Clamp(velocityMagnitude,0,15*1.544f) / 15 ) / 40;
			rigidbody.AddForce(heading.normalized * keyboardBackwardForcePower * forwardRemoveValue * -1);
		}
		else
			keyboardBackwardForcePower = Mathf.Lerp(keyboardBackwardForcePower, 0, 0.5f);
		
		float torqueCoef = (30 - velocityMagnitude)/5;
		torqueCoef = Mathf.Clamp(torqueCoef,0,10);
		if (Input.GetKey("left"))
		{
			Debug.Log(torqueCoef);
			rigidbody.velocity = Quaternion.Euler(0,-torqueCoef,0) * rigidbody.velocity;
		}
		if (Input.GetKey("right"))
		{
			Debug.Log(torqueCoef);
			rigidbody.velocity = Quaternion.Euler(0,torqueCoef,0) * rigidbody.velocity;
		}
	}
	
	#endregion
	
	#region AUTOBRAKE METHOD

	//Final automatic brake before level end (virtual button)
	public void AutoBrake()
	{
		// Clearing the touch state drops any running drag so it cannot push against the brake.
		autoBraking = true;
		autoBrakeLerp = 0.5f;
		autoBrakeSpeedTarget = 0.1f;
		
		fingerOnScreen = false;
		haveCurrentValues = false;
		touchBegan = false;
	}
	
	public void Freeze()
	{
		// Zeroes linear and angular velocity.
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.isKinematic = true;
		rigidbody.isKinematic = false;
	}
	#endregion

	#region DEBUG METHODS
	/// <summary>
	/// Draws a debug line for one second and then destroys it.
	/// </summary>
	IEnumerator DrawLine(Vector3 start, Vector3 finish)
	{
		GameObject lineGO = new GameObject();
		
		LineRenderer lineRenderer = lineGO.AddComponent<LineRenderer>();
		lineRenderer.SetPosition(0, start);
		lineRenderer.SetPosition(1, finish);
		lineRenderer.SetWidth(0.05f, 0.05f);
		lineRenderer.material = new Material(Shader.Find("Custom/Particles/Additive"));
		lineRenderer.SetColors(Color.white, Color.red);
		lineGO.layer = gameObject.layer;
		lineRenderer.sortingOrder = -1;
		
		yield return new WaitForSeconds(1);
		
		Destroy(lineGO);
	}

	void DrawLineGO(Vector3 start, Vector3 finish)
	{
		GameObject lineGO = new GameObject();
		
		LineRenderer lineRenderer = lineGO.AddComponent<LineRenderer>();
		lineRenderer.SetPosition(0, start);
		lineRenderer.SetPosition(1, finish);
		lineRenderer.SetWidth(0.05f, 0.05f);
		lineRenderer.material = new Material(Shader.Find("Custom/Particles/Additive"));
		lineRenderer.SetColors(Color.white, Color.red);
		lineGO.layer = gameObject.layer;
		lineRenderer.sortingOrder = -1;
		
		// Lines kept here are destroyed at the next touch begin.
		listOfLineRenderers.Add(lineGO);
	}
	#endregion
	
	#region PHYSICAL STATE OF THE THING METHODS
	
	public void StopMovement()
	{
		isActive = false;
		
		// Kinematic stops physics, and clearing the velocity fields keeps sound and heading logic
		// from seeing stale speed.
		rigidbody.isKinematic = true;
		processTouch = false;
		
		velocity = Vector3.zero;
		velocityMagnitude = 0;
		angularVelocity = Vector3.zero;
		angularVelocityMagnitude = 0;
		
		SetRollSound(false);
	}
	
	public void ResumeMovement()
	{
		isActive = true;
		
		rigidbody.isKinematic = false;
		processTouch = true;
		
		// The touch handshake is cleared so positions from before the stop cannot produce a sudden
		// drag force.
		touchBegan = false;
		havePrevValues = false;
		haveCurrentValues = false;
		
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.WakeUp();
		
		FireBallResumed();
	}
	
	public void Reset(float resumeDelay = 0.1f)
	{
		// The level-end tweens are killed first, so they cannot move the ball again after it is
		// placed at the spawn point.
		KillLevelEndTween();
		
		FireBallReset();
		
		StopMovement();
		
		initState = true;
		dying = false;
		
		freeFallStarted = false;
		
		velocity = Vector3.zero;
		velocityMagnitude = 0;
		angularVelocity = Vector3.zero;
		angularVelocityMagnitude = 0;
		
		currentContacts.Clear();
		noVerticalContacts.Clear();
		soundRollVolume = 0;
		
		SetToSpawnPoint();
		
		// Resumes by method name after the delay, 0.1 s by default.
		Invoke("ResumeMovement", resumeDelay);
	}
	
	public void SetToSpawnPoint()
	{
		GameObject spawnPoint = SpawnPoint.GetGameObject();
		
		if (spawnPoint)
		{
			transform.position = spawnPoint.transform.position;
			heading = spawnPoint.transform.forward;
		}
		else
		{
			Debug.Log("nu ar trebui sa ajunga aici ... lasat cazul pentru debug ... whatever");
			transform.position = Vector3.up;
			heading = Vector3.forward;
		}
	}
	public void SetToNeutralPosition()
	{
		// Parks the ball far from any level geometry.
		transform.position = new Vector3(10000,10000,10000);
		heading = Vector3.forward;
	}
	#endregion

	#region PHYSICS MATERIAL CODE METHODS
	bool IsGrounded()
	{			
		// Grounded means any obstacle or terrain collider overlaps a sphere 5% larger than the
		// collider's radius.
		return Physics.CheckSphere(transform.position, theCollider.radius * 1.05f, (obstaclesLayers | terrainLayers));
	}
	
	bool IsOnSlippery()
	{
		foreach(Collider collider in currentContacts)
		{
			// Entries are checked for null because a contact can be destroyed without an exit
			// event.
			if (collider != null && collider.gameObject && collider.gameObject.tag == "slippery")
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region COMPUTE DYNAMIC BALL ROLLING SOUND
	/// <summary>
	/// Mode is pipe unless some contact is in the floor layers; with no contacts the mode is left
	/// unchanged. Volume is squared speed over 400, relative to a moving floor's rigidbody if
	/// present: speed 10 gives 0.25, speed 20 or more gives 1. Pitch goes from 0.8 at rest to 1 at
	/// speed 10.
	/// </summary>
	void SetRollSound(bool isGrounded)
	{
		if (isGrounded)
		{
			//set sound mode
			Rigidbody floorRigidbody = null;
			if (currentContacts.Count > 0)
			{
				RollingMode rollingMode = RollingMode.pipe;
				foreach(Collider cap in currentContacts)
				{
					if ((cap != null) && Utils.IsInLayerMask(cap.gameObject, soundRollFloorLayers))
					{
						rollingMode = RollingMode.floor;
						floorRigidbody = cap.gameObject.GetComponent<Rigidbody>();
						break;
					}
				}
				Audio.SetRollingSoundMode(rollingMode);
			}
			
			soundRollVolume = velocity.sqrMagnitude / (20 * 20);
			if (floorRigidbody != null)
			{
				soundRollVolume = (velocity - floorRigidbody.velocity).sqrMagnitude / (20 * 20);
			}
			soundRollVolume = Mathf.Clamp(soundRollVolume, 0, 1);
			
			soundRollPitch = Mathf.Lerp(0.8f, 1, velocity.magnitude / 10);
		}
		else
		{
			soundRollVolume = 0;
		}
	}
	#endregion
	
	/// <summary>
	/// Builds a plane through a far point on the camera's center ray, whose normal is up tilted by
	/// the camera's vertical angle minus 20 and turned by its horizontal angle. Screen center and
	/// center plus the drag offset are cast onto it, and their hit points give the world direction.
	/// </summary>
	Vector3 getDirectionForTouchOffset(Vector3 touchOffset)
	{
		Vector3 touchOffsetDir = Vector3.zero;
		
		var cam = OrbitCamera.GetInstance().camera;
		var distanceOnRay = 0.01f; // avem nevoie de o valoare inca de sa ducem pe ray un unghi diferit => vector => directie
		var ray = cam.ScreenPointToRay (new Vector3(Screen.width/2, Screen.height/2, 0));
		
		Vector3 posOnCameraRay = ray.GetPoint (cam.farClipPlane);
		Vector3 normalUpCloned = Vector3.up;
		normalUpCloned = Quaternion.Euler(OrbitCamera.GetInstance().currentAngleVertical - 20, 0, 0) * normalUpCloned;
		normalUpCloned = Quaternion.Euler(0, OrbitCamera.GetInstance().currentAngleHorizontal, 0) * normalUpCloned;
		var plane = new Plane (normalUpCloned, posOnCameraRay);
		
		#region FOR VECTOR DEBUG
		var dvecS = new Vector3(Screen.width/2, Screen.height/2, 0);
		var dvecE = new Vector3(dvecS.x + touchOffset.x, dvecS.y + touchOffset.y, 0);
		
		// start
		ray = cam.ScreenPointToRay (dvecS);
		plane.Raycast (ray, out distanceOnRay);
		Vector3 posOnPlaneS = ray.GetPoint(distanceOnRay);
		
		ray = cam.ScreenPointToRay (dvecE);
		plane.Raycast (ray, out distanceOnRay);
		Vector3 posOnPlaneE = ray.GetPoint(distanceOnRay);
		
		touchOffsetDir = posOnPlaneE - posOnPlaneS;
		
		// Only the second ray's distance is checked; a negative value means a hit behind the
		// camera, so the direction is reversed.
		if (distanceOnRay < 0) {
			Debug.Log("getDirectionForTouchOffset distanceOnRay < 0" + touchOffset);
			touchOffsetDir *= -1;
		}
		
		#endregion
		
		// making dird move away when speed is too low
		if (rigidbody.velocity.magnitude < 0.2f) {
			// At low speed the direction blends from flattened camera forward toward the touch
			// direction with factor speed + 0.6, so at rest it is 60% touch and 40% camera
			// forward.
			float dirOffCooef = rigidbody.velocity.magnitude + 0.6f;
			Vector3 cameraForwardCloned = OrbitCamera.GetInstance().transform.forward;
			cameraForwardCloned.y = 0;
			touchOffsetDir = Vector3.Lerp(cameraForwardCloned, touchOffsetDir, dirOffCooef);
		}
		
		
		return touchOffsetDir;
	}
	
	#region TOUCH INPUT EVENTS
	/// <summary>
	/// Ignored while the UI holds the touch, while touch is disabled, or during auto braking. The
	/// first accepted touch fires the first-move event; havePrevValues is cleared so the first
	/// HandleTouch only stores this position.
	/// </summary>
	void OneTouchBegin(Vector3 touchPosition)
	{
		if (UserInterface.touchCatched)
			return;
		if (!processTouch)
			return;
		
		if (autoBraking)
			return;
		
		if (listOfLineRenderers != null)
		{			
			for (int i = 0; i < listOfLineRenderers.Count; i++)
				Destroy(listOfLineRenderers[i]);
		}
		
		listOfLineRenderers = new List<GameObject>();
		
		fingerOnScreen = true;
		touchBegan = true;
		
		if (initState)
			FireBallFirstMove();
		initState = false;
		
		braking = false;
		currentTouchPosition = touchPosition;
		currentTouchStartPosition = touchPosition;
		haveCurrentValues = true;
		havePrevValues = false;
		
		recordTouch = true;
		recordTouchPosition = touchPosition;
		recordTouchState = Utils.TouchState.touchBegin;
	}
	
	void OneTouchMove(Vector3 touchPosition)
	{
		// If the UI takes over mid-drag, the drag is cancelled and later moves are ignored until a
		// new begin.
		if (UserInterface.touchCatched)
		{
			fingerOnScreen = false;
			haveCurrentValues = false;
			touchBegan = false;
		}
		
		if (!processTouch)
		{
			// With touch disabled, a move ends the drag.
			OneTouchEnd(touchPosition);
			return;
		}
		
		if (!touchBegan)
			return;
		
		//initial setup based on the fact that this is the first `Move` event that we have received
		if (!havePrevValues)
		{
			havePrevValues = true;
			// The first move measures from the touch start, so the first drag segment is not lost.
			prevTouchPosition = currentTouchStartPosition;
		}
		
		currentTouchPosition = touchPosition;
		haveCurrentValues = true;
	}
	
	void OneTouchEnd(Vector3 touchPosition)
	{
		if (!touchBegan)
			return;
		
		touchBegan = false;
		fingerOnScreen = false;
		braking = false;
		currentTouchPosition = touchPosition;
		// The end position is kept as a sample, so the final drag segment still applies in the
		// next physics step.
		haveCurrentValues = true;
		
		recordTouch = true;
		recordTouchPosition = touchPosition;
		recordTouchState = Utils.TouchState.touchEnd;
	}
	#endregion
	
	#region REWIND METHODS
	/// <summary>
	/// Places the ball kinematically and stores velocity only in the fields, not on the rigidbody;
	/// FixedUpdate still updates heading from them before returning at its kinematic check.
	/// </summary>
	public void SetManualData(Vector3 position_, Quaternion rotation_, Vector3 velocity_, Vector3 angularVelocity_)
	{
		isActive = true;
		
		rigidbody.isKinematic = true;
		rigidbody.MovePosition(position_);
		rigidbody.MoveRotation(rotation_);
		
		velocity = velocity_;
		angularVelocity = angularVelocity_;
		velocityMagnitude = velocity.magnitude;
		angularVelocityMagnitude = angularVelocity.magnitude;
	}
	
	public void GetRecordData (out Vector3 recPosition, out Quaternion recRotation, out Vector3 recVelocity, out Vector3 recAngularVelocity, out bool recTouch, out Vector3 recTouchPosition, out Utils.TouchState recTouchState)
	{
		recPosition = rigidbody.transform.position;
		recRotation = rigidbody.transform.rotation;
		recVelocity = velocity;
		recAngularVelocity = angularVelocity;
		recTouch = recordTouch;
		recTouchPosition = recordTouchPosition;
		recTouchState = recordTouchState;
		
		// The touch flag is cleared so each begin or end is recorded once.
		recordTouch = false;
	}
	#endregion

	#region LEVEL END SEQUENCE
	
	Tweener levelEndTween = null;
	Sequence levelEndSequence = null;
	/// <summary>
	/// Stops physics, then a sequence moves the ball to 0.75 above the level end in 0.4 s and fires
	/// the game finish event. From 0.4 s a second tween bobs the ball 0.1 down and back, one second
	/// each way, for 100 loops. Auto-kill is off, so it lasts until KillLevelEndTween.
	/// </summary>
	void OnLevelEnd(GameObject levelEnd)
	{
		float windEndPositionDeltaY = 0.75f;
		float windEndEndPositionDeltaY = 0.1f;
		float windEndTweenTime = 0.4f;
		float windEndEndTweenTime = 1f;
		float windPunchDelta = 4f;
		float ballFlyDelayToNextLevel = 0;
		
		StopMovement();
		
		//BallBehaviour.GetInstance().isKinematic doesn't need to be set to false since there is no physics processing on Update()
		Sequence endSequence = DOTween.Sequence();
		endSequence.Append(DOTween.To(GetRigidbodyPosition, SetRigidbodyPosition, levelEnd.transform.position + new Vector3(0, windEndPositionDeltaY, 0), windEndTweenTime).SetEase(Ease.OutCubic));
		endSequence.AppendInterval(ballFlyDelayToNextLevel);
		endSequence.AppendCallback(LevelEndAnimationFinished);
		endSequence.Play();
		levelEndSequence = endSequence;
		
		bool punch = false;
		if (punch)
		{
			int punchCount = 1;
			float punchMagnitude = 0.95f;
			levelEndTween = DOTween.Punch(GetRigidbodyPosition, SetRigidbodyPosition, Vector3.up * 0.25f, windPunchDelta, punchCount, punchMagnitude).SetAutoKill(false).SetDelay(windEndTweenTime);
		}
		else
		{
			levelEndTween = DOTween.To(GetRigidbodyPosition, SetRigidbodyPosition, new Vector3(0, -windEndEndPositionDeltaY, 0), windEndEndTweenTime).SetAutoKill(false).SetDelay(windEndTweenTime).SetEase(Ease.InOutSine).SetRelative().SetLoops(100, LoopType.Yoyo);
		}
	}
	
	/// <summary>
	/// Safe to call when nothing is running; both references are cleared.
	/// </summary>
	public void KillLevelEndTween()
	{
		if (levelEndTween != null)
			levelEndTween.Kill();
		levelEndTween = null;
		if (levelEndSequence != null)
			levelEndSequence.Kill();
		levelEndSequence = null;
	}
	
	Vector3 GetRigidbodyPosition()
	{
		return rigidbody.position;
	}
	void SetRigidbodyPosition(Vector3 newPosition)
	{
		// Position writes go through SetManualData, which also marks the ball active;
		// FixedUpdate's ground and sound checks then run, while the kinematic check blocks
		// physics.
		SetManualData(newPosition, transform.rotation, velocity, angularVelocity);
	}
	void LevelEndAnimationFinished()
	{
		Game.FireGameFinishEvent();
	}
	#endregion
}
