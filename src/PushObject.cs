/*
 * Keeps a pushable physics object that is removed once it falls too far and comes back on a world
 * reset. Level ready records its pose and height and makes it dynamic. LateUpdate compares the
 * current height with the recorded one and hides the object through Die. Freeze and unfreeze
 * events stash and restore its velocities so it holds still while the game is frozen.
 */
using UnityEngine;

public class PushObject : MonoBehaviour {

    //====================
    // Inspector Fields
    //====================

    public float fallDistance = 50;

    //====================
    // Private Fields
    //====================

    private float initialHeight;
    private Vector3 initialPosition;
    private Quaternion initialRotation;

    private bool dead;

    private Rigidbody rigidbody;
    private MeshRenderer renderer;
    private Collider collider;
    private Vector3 freezedVelocity;
    private Vector3 freezedAngularVelocity;

    //====================
    // MonoBehaviour Events
    //====================

    private void Awake () {
        renderer = GetComponent<MeshRenderer>();
        collider = GetComponent<Collider>();
        rigidbody = GetComponent<Rigidbody>();

        LevelController.LevelReadyEvent += OnLevelReady;
        EventManager.WorldResetEvent += OnWorldReset;
        EventManager.GameFreezeEvent += OnGameFreeze;
        EventManager.GameUnfreezeEvent += OnGameUnfreeze;
    }

    private void OnDestroy () {
        LevelController.LevelReadyEvent -= OnLevelReady;
        EventManager.WorldResetEvent -= OnWorldReset;
        EventManager.GameFreezeEvent -= OnGameFreeze;
        EventManager.GameUnfreezeEvent -= OnGameUnfreeze;
    }

    private void OnLevelReady (Transform levelTransform) {
        if (transform.root == levelTransform) {
            initialPosition = transform.position;
            initialRotation = transform.rotation;
            initialHeight = transform.position.y;
            // Dynamic only from level ready on, so it falls under physics once the level is set
            // up.
            rigidbody.isKinematic = false;
            dead = false;
        }
    }

    private void OnWorldReset () {
        transform.position = initialPosition;
        transform.rotation = initialRotation;
        renderer.enabled = true;
        collider.enabled = true;
        rigidbody.isKinematic = false;
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        dead = false;
    }

    private void OnGameFreeze () {
        // A kinematic body, as after Die, has no motion to stash, and skipping it also leaves
        // detectCollisions untouched.
        if (rigidbody.isKinematic) return;

        freezedVelocity = rigidbody.velocity;
        freezedAngularVelocity = rigidbody.angularVelocity;

        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        // Turning off collision detection keeps other bodies from shoving it while its velocities
        // are held at zero.
        rigidbody.detectCollisions = false;
    }

    private void OnGameUnfreeze () {
        if (rigidbody.isKinematic) return;

        // WakeUp makes sure a body that went to sleep during the freeze responds to the restored
        // velocities.
        rigidbody.WakeUp();
        rigidbody.velocity = freezedVelocity;
        rigidbody.angularVelocity = freezedAngularVelocity;
        rigidbody.detectCollisions = true;
    }

    private void LateUpdate () {
        if (!dead) {
            // Dies once it is more than fallDistance below its ready height, e.g. ready at y 10
            // with 50 gives death below y -40; the dead flag stops this check from firing again.
            if (initialHeight - transform.position.y > fallDistance) {
                Die();
            }
        }
    }

    void FixedUpdate () {
        // Stop it while on loading screen
        if (Time.fixedDeltaTime < 0.001f) return;
    }


    private void Die () {
        dead = true;
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        // Kinematic and hidden, it stays where it died until OnWorldReset moves it back and
        // re-enables it.
        rigidbody.isKinematic = true;
        renderer.enabled = false;
        collider.enabled = false;
    }
}
