using UnityEngine;

// A seesaw: the platform turns about its width axis (between its two nuts), at most angleLimit degrees
// either way. The ball's weight tips it toward the end the ball is on; with autoMovement it rocks by itself
// from end to end at autoMovementSpeed (degrees per second) once autoMovementStartDelay has passed.
public class PlatformBalance : MonoBehaviour {

    //====================
    // Inspector fields
    //====================

    public float angleLimit = 15f;
    public bool autoMovement;
    public float autoMovementSpeed = 10f;
    public float autoMovementStartDelay;

    //====================
    // Private fields
    //====================

    // Degrees per second when the ball stands at one end
    private const float tiltSpeed = 20f;

    private Quaternion initialRotation;
    private float currentAngle;
    private float direction = 1;
    // +1 when a positive angle lowers the platform's +Y (length) end
    private float tiltSign = 1;

    private Transform ballTransform;

    private Rigidbody rigidbody;

    private bool isActive;
    private bool init = true;
    private float myTime;
    private float startTime;

    //====================
    // MonoBehaviour events
    //====================

    private void Awake () {
        rigidbody = GetComponent<Rigidbody>();
        if (rigidbody == null) {
            rigidbody = gameObject.AddComponent<Rigidbody>();
        }
        rigidbody.isKinematic = true;

        LevelController.LevelReadyEvent += OnLevelReady;
        EventManager.WorldResetEvent += OnWorldReset;
    }

    private void OnDestroy () {
        LevelController.LevelReadyEvent -= OnLevelReady;
        EventManager.WorldResetEvent -= OnWorldReset;
    }

    private void OnLevelReady (Transform levelTransform) {
        if (transform.root == levelTransform) {
            isActive = true;
        }
    }

    private void OnWorldReset () {
        if (init) return;
        transform.rotation = initialRotation;
        currentAngle = 0;
        direction = 1;
        ballTransform = null;
        init = true;
    }

    private void OnCollisionEnter (Collision collision) {
        if (collision.gameObject.GetComponent<BallBehaviour>() != null) {
            ballTransform = collision.gameObject.transform;
        }
    }

    private void OnCollisionExit (Collision collision) {
        if (ballTransform != null && collision.gameObject.transform == ballTransform) {
            ballTransform = null;
        }
    }

    private void FixedUpdate () {
        // Stop it while on loading screen
        if (Time.fixedDeltaTime < 0.001f) return;

        if (!isActive) return;

        if (init) {
            Initialize();
            init = false;
        }

        myTime += Time.fixedDeltaTime;

        float angleMove = 0;
        if (autoMovement) {
            if (myTime - startTime >= autoMovementStartDelay) {
                angleMove = Time.fixedDeltaTime * autoMovementSpeed * direction;
                if (currentAngle + angleMove > angleLimit && direction > 0) direction = -1;
                if (currentAngle + angleMove < -angleLimit && direction < 0) direction = 1;
            }
        }
        else if (ballTransform != null) {
            // Ball position along the length: -1 at one end, 1 at the other
            float lengthPosition = Mathf.Clamp(transform.InverseTransformPoint(ballTransform.position).y * 2f, -1f, 1f);
            angleMove = Time.fixedDeltaTime * tiltSpeed * lengthPosition * tiltSign;
        }

        if (angleMove != 0) {
            currentAngle = Mathf.Clamp(currentAngle + angleMove, -angleLimit, angleLimit);
            rigidbody.MoveRotation(initialRotation * Quaternion.AngleAxis(currentAngle, Vector3.right));
        }
    }

    //====================
    // Methods
    //====================

    private void Initialize () {
        initialRotation = transform.rotation;
        currentAngle = 0;
        startTime = myTime;

        Vector3 lengthEnd = initialRotation * Vector3.up;
        Vector3 lengthEndTilted = initialRotation * Quaternion.AngleAxis(1f, Vector3.right) * Vector3.up;
        tiltSign = lengthEndTilted.y < lengthEnd.y ? 1 : -1;
    }
}
