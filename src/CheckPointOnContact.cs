/*
 * Works as an invisible checkpoint: when its level is ready it copies the pose of spawnPointObject
 * and destroys that marker, and from then on ball contact starts ActivateCO. The coroutine waits
 * out an optional delay and any airborne time, then stores the pose as the spawn point and fires
 * the checkpoint event. A ball reset or level end clears the shared willActivate flag, cancelling
 * a pending activation.
 */
using UnityEngine;
using System.Collections;

public class CheckPointOnContact : MonoBehaviour {

	public GameObject	spawnPointObject;
    public Vector3		spawnPosition;
    public Quaternion	spawnRotation;
    public int			checkPointNumber = -1;
    private float 		activationDelay = 1.2f;
    public bool 		useDelay = true;
	
	private Collider	collider;
	private bool		isActive;
	private bool 		willActivate;

	//*************************************************************

	void Start() {
		Destroy(gameObject.GetComponent<MeshRenderer>());
		Destroy(gameObject.GetComponent<MeshFilter>());
		
		collider = GetComponent<Collider>();
		// Without a ball at Start the collider is turned off, so the checkpoint never triggers.
		if (BallBehaviour.GetInstance() == null)
			collider.enabled = false;
	}

	//*************************************************************

	void Awake() {
		LevelController.LevelReadyEvent += OnLevelReady;
		BallBehaviour.BallResetEvent += OnBallReset;
		LevelEnd.LevelEndEnterEvent += OnLevelEndEnter;
	}
	
	void OnDestroy() {
		LevelController.LevelReadyEvent -= OnLevelReady;
		BallBehaviour.BallResetEvent -= OnBallReset;
		LevelEnd.LevelEndEnterEvent -= OnLevelEndEnter;
	}
	
	void OnLevelReady(Transform levelTransform) {
		if (transform.root == levelTransform)
			Initialize();
	}
	
	void OnLevelEndEnter(GameObject levelEnd) {
		if (willActivate)
			willActivate = false;
	}

	//*************************************************************

	void Initialize() {
		spawnPosition = spawnPointObject.transform.position;
		spawnRotation = spawnPointObject.transform.rotation;
		Destroy(spawnPointObject);

		isActive = true;
	}

	//*************************************************************

	void OnTriggerEnter(Collider other) {
        // Contacts before Initialize, that is before the level is ready, are ignored.
        if (!isActive)
            return;

        // Each entry starts its own coroutine. Entering at 0 s and 0.5 s with the delay on: the
        // first finishes at 1.2 s, clears willActivate and activates; the second, at 1.7 s, finds
        // the flag false and does nothing.
        if (other.gameObject == BallBehaviour.GetInstance().gameObject)
			StartCoroutine(ActivateCO());
	}

	//*************************************************************

	void OnBallReset() {
		if (willActivate)
			willActivate = false;
	}

	//*************************************************************

	IEnumerator ActivateCO() {
		willActivate = true;
		if (useDelay)
			yield return new WaitForSeconds(activationDelay);
		// Checks once per frame, so the spawn point is stored only after the ball has landed.
		while (BallBehaviour.GetInstance().isAirborne)
			yield return null;
		// A ball reset or level end during the wait has cleared willActivate, cancelling this
		// activation.
		if (willActivate) {
			willActivate = false;
			Activate();
		}
	}

	//*************************************************************

	void Activate() {
		SpawnPoint.SetPosition(spawnPosition, false);
		SpawnPoint.SetRotation(spawnRotation);
		Game.FireCheckpointActivatedEvent(checkPointNumber);
	}
	
	//*************************************************************
}
