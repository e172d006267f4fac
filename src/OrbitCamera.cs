/*
 * Runs in LateUpdate while following is on: it eases a pivot toward the target, eases the yaw
 * toward a chosen heading and the pitch back to the configured angle, then places the camera
 * camDistance behind the pivot with a fading shake. Target and heading come from the spawn point
 * while watchSpawnPoint is set and from BallBehaviour otherwise. Trigger events and the
 * CustomBehaviour methods only flip flags that LateUpdate reads. Enable starts following and snaps
 * the camera into place so it does not ease in from a stale position.
 */
using UnityEngine;

// The game camera (in the _GAME_ prefab): it orbits TheBall at ConfigParams.camDistance and
// ConfigParams.camAngleVertical and turns smoothly behind the ball's heading.
// Camera view triggers slow the turning down (slow) or hold a fixed view (fix: the lateral view,
// which ends when the ball touches something); during a respawn it watches the spawn point.
public class OrbitCamera : MonoBehaviour
{
	#region Singleton
	private static OrbitCamera instance;
	private static GameObject parentObject;

	/// <summary>
	/// Awake also sets instance, so the search for the _GAME_ object only runs when no camera has
	/// woken yet or the last one was destroyed.
	/// </summary>
	public static OrbitCamera GetInstance()
	{
		if (!instance)
		{
			parentObject = GameObject.Find("_GAME_");
			if (parentObject != null)
				instance = parentObject.GetComponentInChildren<OrbitCamera>();
		}
		return instance;
	}
	#endregion

	public Camera camera;

	[HideInInspector] public float currentAngleVertical;
	[HideInInspector] public float currentAngleHorizontal;
	// Set while the ball touches a no-vertical-camera object: the camera keeps its height
	[HideInInspector] public bool lockVertical;

	public bool lateralView { get; private set; }

	// Follow rates (per second)
	private const float followPositionSpeed = 12f;
	private const float followHeightSpeed = 5f;
	private const float followAngleSpeed = 2.5f;
	private const float followAngleSpeedSlow = 0.8f;
	private const float followAngleVerticalSpeed = 4f;
	private const float watchSpeed = 3f;
	private const float lookAboveBall = 0.25f;

	private bool following;
	private bool watchSpawnPoint;
	private CameraHorizontalFollowMode followMode = CameraHorizontalFollowMode.normal;
	/// <summary>
	/// Remembers the trigger that set the current mode, so leaving an older overlapping trigger
	/// does not cancel a newer one's mode.
	/// </summary>
	private GameObject followModeTrigger;
	private float lateralViewAngle;
	private Vector3 pivot;

	private float shakeStrength;
	private float shakeDuration;
	private float shakeTimeLeft;

	//====================
	// MonoBehaviour events
	//====================

	void Awake()
	{
		instance = this;
		if (camera == null)
			camera = GetComponentInChildren<Camera>();
		currentAngleVertical = ConfigParams.camAngleVertical;

		CameraViewTrigger.CameraViewTriggerEnterEvent += OnCameraViewTriggerEnter;
		CameraViewTrigger.CameraViewTriggerExitEvent += OnCameraViewTriggerExit;
	}

	void OnDestroy()
	{
		CameraViewTrigger.CameraViewTriggerEnterEvent -= OnCameraViewTriggerEnter;
		CameraViewTrigger.CameraViewTriggerExitEvent -= OnCameraViewTriggerExit;
		if (instance == this)
			instance = null;
	}

	void LateUpdate()
	{
		if (!following)
			return;

		Transform target = GetTarget();
		if (target == null)
			return;

		float dt = Time.deltaTime;
		Vector3 targetPosition = target.position + Vector3.up * lookAboveBall;

		// Pivot
		if (watchSpawnPoint)
		{
			pivot = Vector3.Lerp(pivot, targetPosition, Rate(watchSpeed, dt));
		}
		else
		{
			// Height is read before the full lerp overwrites pivot and then restored, so height
			// follows at its slower rate, or stays put under lockVertical.
			float y = lockVertical ? pivot.y : Mathf.Lerp(pivot.y, targetPosition.y, Rate(followHeightSpeed, dt));
			pivot = Vector3.Lerp(pivot, targetPosition, Rate(followPositionSpeed, dt));
			pivot.y = y;
		}

		// Horizontal angle
		if (lateralView)
		{
			currentAngleHorizontal = LerpAngle(currentAngleHorizontal, lateralViewAngle, Rate(followAngleSpeed, dt));
		}
		else if (watchSpawnPoint)
		{
			currentAngleHorizontal = LerpAngle(currentAngleHorizontal, HeadingAngle(target.forward, currentAngleHorizontal), Rate(watchSpeed, dt));
		}
		else
		{
			float speed = followMode == CameraHorizontalFollowMode.slow ? followAngleSpeedSlow : followAngleSpeed;
			currentAngleHorizontal = LerpAngle(currentAngleHorizontal, HeadingAngle(GetBallHeading(), currentAngleHorizontal), Rate(speed, dt));
		}

		// Vertical angle
		currentAngleVertical = Mathf.Lerp(currentAngleVertical, ConfigParams.camAngleVertical, Rate(followAngleVerticalSpeed, dt));

		// Shake
		Vector3 shakeOffset = Vector3.zero;
		if (shakeTimeLeft > 0)
		{
			shakeTimeLeft -= dt;
			// Strength fades linearly: strength 0.5 over 1 s with 0.25 s left gives offsets up to
			// ±0.125 on each axis.
			float s = shakeStrength * Mathf.Clamp(shakeTimeLeft / shakeDuration, 0, 1);
			shakeOffset = new Vector3(Random.Range(-s, s), Random.Range(-s, s), Random.Range(-s, s));
		}

		Place(shakeOffset);
	}

	//====================
	// Methods
	//====================

	// Starts (snapping to the ball or the watched spawn point) or stops following
	public void Enable(bool enable)
	{
		following = enable;
		followMode = CameraHorizontalFollowMode.normal;
		followModeTrigger = null;
		lateralView = false;
		shakeTimeLeft = 0;

		if (enable)
		{
			Transform target = GetTarget();
			if (target != null)
			{
				pivot = target.position + Vector3.up * lookAboveBall;
				// currentAngleHorizontal is passed as the fallback for a heading with no
				// horizontal part.
				currentAngleHorizontal = HeadingAngle(watchSpawnPoint ? target.forward : GetBallHeading(), currentAngleHorizontal);
				currentAngleVertical = ConfigParams.camAngleVertical;
				Place(Vector3.zero);
			}
		}
	}

	public void Shake(float strength, float time)
	{
		if (time <= 0)
			return;
		// A new shake replaces the current one only if it is at least as strong as what remains:
		// 0.4 over 1 s with 0.5 s left leaves 0.2, so 0.1 is ignored and 0.3 wins.
		float remaining = shakeTimeLeft > 0 ? shakeStrength * shakeTimeLeft / shakeDuration : 0;
		if (strength < remaining)
			return;
		shakeStrength = strength;
		shakeDuration = time;
		shakeTimeLeft = time;
	}

	public void EndLateralView()
	{
		lateralView = false;
	}

	// While the ball respawns: turn to the spawn point and look along it
	public void CustomBehaviourWatchSpawnPoint()
	{
		watchSpawnPoint = true;
		lateralView = false;
	}

	// Back to following the ball
	public void CustomBehaviourEndAll()
	{
		watchSpawnPoint = false;
		lateralView = false;
	}

	private void OnCameraViewTriggerEnter(CameraHorizontalFollowMode viewType, GameObject trigger)
	{
		followModeTrigger = trigger;
		if (viewType == CameraHorizontalFollowMode.fix)
		{
			followMode = CameraHorizontalFollowMode.normal;
			lateralView = true;
			// The fixed view's angle is taken once from the trigger's forward and held until the
			// lateral view is cleared.
			lateralViewAngle = HeadingAngle(trigger.transform.forward, currentAngleHorizontal);
		}
		else
		{
			followMode = viewType;
			lateralView = false;
		}
	}

	private void OnCameraViewTriggerExit(CameraHorizontalFollowMode viewType, GameObject trigger)
	{
		if (trigger != followModeTrigger)
			return;
		followModeTrigger = null;
		followMode = CameraHorizontalFollowMode.normal;
		lateralView = false;
	}

	private Transform GetTarget()
	{
		if (watchSpawnPoint)
		{
			GameObject spawnPoint = SpawnPoint.GetGameObject();
			if (spawnPoint != null)
				return spawnPoint.transform;
		}
		BallBehaviour ball = BallBehaviour.GetInstance();
		// Falls back to the ball when there is no spawn point.
		return ball != null ? ball.transform : null;
	}

	private Vector3 GetBallHeading()
	{
		BallBehaviour ball = BallBehaviour.GetInstance();
		return ball != null ? ball.heading : Vector3.forward;
	}

	private void Place(Vector3 offset)
	{
		Quaternion rotation = Quaternion.Euler(currentAngleVertical, currentAngleHorizontal, 0);
		transform.rotation = rotation;
		// With a positive vertical angle the view looks down, so backing off along the view
		// direction lifts the camera above the pivot.
		transform.position = pivot - rotation * Vector3.forward * ConfigParams.camDistance + offset;
	}

	// Horizontal angle (degrees) looking along direction; keeps the current one for a vertical or null direction
	private static float HeadingAngle(Vector3 direction, float current)
	{
		// A horizontal length under 0.01 counts as vertical.
		if (direction.x * direction.x + direction.z * direction.z < 0.0001f)
			return current;
		// Unity's yaw convention: +Z gives 0 degrees and +X gives 90.
		return (float)System.Math.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
	}

	private static float LerpAngle(float from, float to, float t)
	{
		// C# % keeps the sign of the dividend, so the fold below takes the short way round: from
		// 350 to 10 gives -340, folded to +20.
		float delta = (to - from) % 360f;
		if (delta > 180f) delta -= 360f;
		if (delta < -180f) delta += 360f;
		return from + delta * t;
	}

	private static float Rate(float speed, float dt)
	{
		// Fraction of the remaining gap closed this frame: speed 12 at dt 0.016 closes 19.2
		// percent, and a dt of 1/12 s or more snaps.
		return Mathf.Clamp(speed * dt, 0, 1);
	}
}
