using UnityEngine;

// A flap on a hinge: it turns about the hinge's axis (its own width axis, at the hinge below it).
// Gravity swings it and the ball pushes it along; a flap standing on its hinge falls no further than flat
// (then the ball can roll over it), and it never turns more than 90 degrees from where it started.
public class PlatformHinge : MonoBehaviour {

    //====================
    // Inspector fields
    //====================

    // Flap size: width along the hinge, height = thickness of the hinge it stands on, platformLenght away from it
    public float width = 1f;
    public float height = 0.5f;
    public float platformLenght = 1f;

    //====================
    // Private fields
    //====================

    private const float angleLimit = 90f;
    private const float damping = 2f;

    private Quaternion initialRotation;
    private Vector3 initialPosition;
    private Vector3 hingePoint;
    private Vector3 hingeAxis;
    private bool standing;

    private float currentAngle;       // degrees
    private float angularVelocity;    // degrees per second

    private Rigidbody ballRigidbody;
    private Transform ballTransform;

    private Rigidbody rigidbody;

    private bool isActive;
    private bool init = true;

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
        transform.position = initialPosition;
        currentAngle = 0;
        angularVelocity = 0;
        ballTransform = null;
        ballRigidbody = null;
    }

    private void OnCollisionEnter (Collision collision) {
        BallBehaviour ball = collision.gameObject.GetComponent<BallBehaviour>();
        if (ball != null) {
            ballTransform = ball.transform;
            ballRigidbody = ball.rigidbody;
        }
    }

    private void OnCollisionExit (Collision collision) {
        if (ballTransform != null && collision.gameObject.transform == ballTransform) {
            ballTransform = null;
            ballRigidbody = null;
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

        float dt = Time.fixedDeltaTime;
        Quaternion turn = Quaternion.AngleAxis(currentAngle, hingeAxis);
        Vector3 direction = turn * (initialRotation * Vector3.up);
        // Unit direction in which the flap moves as the angle grows
        Vector3 tangent = Vector3.Cross(hingeAxis, direction);

        // Gravity on a flap turning about one end
        float centre = (height + platformLenght) * 0.5f;
        float inertia = platformLenght * platformLenght / 12f + centre * centre;
        float gravityAcceleration = Vector3.Dot(tangent, Vector3.up * ConfigParams.gravity) * centre / inertia;
        angularVelocity += gravityAcceleration * Mathf.Rad2Deg * dt;
        angularVelocity *= Mathf.Clamp(1f - damping * dt, 0, 1);

        // The touching ball pushes the flap away from its side: the flap turns at least as fast as the ball moves there
        if (ballTransform != null && ballRigidbody != null) {
            Vector3 normal = turn * (initialRotation * Vector3.forward);
            float side = Vector3.Dot(ballTransform.position - transform.position, normal) >= 0 ? 1 : -1;
            float awaySign = Vector3.Dot(tangent, normal) * -side >= 0 ? 1 : -1;
            float lever = Mathf.Clamp(Vector3.Dot(ballTransform.position - hingePoint, direction), 0.2f, height * 0.5f + platformLenght);
            float ballAngularVelocity = Vector3.Dot(ballRigidbody.velocity, tangent) / lever * Mathf.Rad2Deg;
            if (ballAngularVelocity * awaySign > angularVelocity * awaySign) angularVelocity = ballAngularVelocity;
        }

        float newAngle = Mathf.Clamp(currentAngle + angularVelocity * dt, -angleLimit, angleLimit);
        Vector3 newDirection = Quaternion.AngleAxis(newAngle, hingeAxis) * (initialRotation * Vector3.up);
        if (standing && newDirection.y < 0) {
            // Lies flat on the floor
            newAngle = currentAngle;
            angularVelocity = 0;
        }
        if (Mathf.Abs(newAngle) >= angleLimit) {
            angularVelocity = 0;
        }

        if (newAngle != currentAngle) {
            currentAngle = newAngle;
            Quaternion newTurn = Quaternion.AngleAxis(currentAngle, hingeAxis);
            rigidbody.MoveRotation(newTurn * initialRotation);
            rigidbody.MovePosition(hingePoint + newTurn * (initialPosition - hingePoint));
        }
    }

    //====================
    // Methods
    //====================

    private void Initialize () {
        initialRotation = transform.rotation;
        initialPosition = transform.position;
        hingeAxis = initialRotation * Vector3.right;
        Vector3 direction = initialRotation * Vector3.up;
        hingePoint = initialPosition - direction * (height + platformLenght) * 0.5f;
        standing = direction.y >= 0;
        currentAngle = 0;
        angularVelocity = 0;
    }
}
