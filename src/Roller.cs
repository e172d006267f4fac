/*
 * Rotates a kinematic rigidbody about the reverse of its up direction, taken when its level is
 * ready. The first active physics step captures the current rotation and a start time. Once
 * startDelay has passed on the component's own step clock, each step adds to an angle that is
 * applied on top of that rotation. yoyoLoop turns the motion around beyond ±angleLimit; otherwise
 * the body keeps turning one way, and a world reset restores the rotation and clears the angle and
 * direction.
 */
using UnityEngine;

public class Roller : MonoBehaviour {

    //====================
    // Exposed Fields
    //====================

    public bool yoyoLoop;
    public float angleLimit = 15;
    public float rotationSpeed = 10;
    public float startDelay;


    //====================
    // Private Fields
    //====================

    private float currentAngle;
    private Vector3 rotateDirection = Vector3.zero;
    private Quaternion inititalRotation;
    private Rigidbody rigidbody;

    private bool isActive;

    private bool init = true;

    private float direction = 1;

    private float startTime;

    private float myTime = -9999;

    //====================
    // MonoBehaviour 
    //====================

    private void Awake () {
        rigidbody = GetComponent<Rigidbody>();

        LevelController.LevelReadyEvent += OnLevelReady;
        EventManager.WorldResetEvent += OnWorldReset;
    }

    private void OnDestroy () {
        LevelController.LevelReadyEvent -= OnLevelReady;
        EventManager.WorldResetEvent -= OnWorldReset;
    }

    private void OnLevelReady (Transform levelTransform) {
        // Rollers under other levels ignore the event; the axis is fixed here and is not re-read
        // on reset.
        if (transform.root == levelTransform) {
            isActive = true;
            rotateDirection = -transform.up;
        }
    }

    private void OnWorldReset () {
        transform.rotation = inititalRotation;
        currentAngle = 0;
        direction = 1;
        init = true;
    }

    private void FixedUpdate () {
        // Stop it while on loading screen
        if (Time.fixedDeltaTime < 0.001f) return;

        // On the first step the clock goes from its initial value to 0, then grows by one step
        // each call, even before the level is ready.
        if (myTime == -9999) myTime = -Time.fixedDeltaTime;
        myTime += Time.fixedDeltaTime;

        if (!isActive) return;

        if (init) {
            Initialize();
            init = false;
        }

        // First frame
        if (init) return;

        // Time delay
        if (myTime - startTime >= startDelay) {
            // Each step turns by speed times step length, e.g. 10 and 0.02 give 0.2 degrees; a
            // negative direction turns the other way.
            float angleMove = Time.fixedDeltaTime * rotationSpeed * direction;
            currentAngle += angleMove;
            if (yoyoLoop == true) {
                // Direction only flips while moving outward past a limit, so a single overshooting
                // step cannot flip it twice.
                if (currentAngle > angleLimit && direction > 0) {
                    direction *= -1;
                }
                if (currentAngle < -angleLimit && direction < 0) {
                    direction *= -1;
                }
            }

            // AngleAxis is applied after the captured rotation, so the turn is about the
            // world-space axis stored at level ready.
            rigidbody.MoveRotation(Quaternion.AngleAxis(currentAngle, rotateDirection) * inititalRotation);
        }
    }

    //====================
    // Methods
    //====================

    private void Initialize () {
        inititalRotation = transform.rotation;
        currentAngle = 0;
        startTime = myTime;
        // Called after a reset, this captures the restored pose, and the new startTime restarts
        // the delay.
        rigidbody.isKinematic = true;
    }
}
