/*
 * Launches a ball that is eased a short way forward, then released to roll under physics, and
 * removed once it has dropped far below its launch point. Shot places it kinematically and starts
 * a coroutine that later tweens a position field to 1.1 units ahead, copying it to the transform
 * on each update. When the tween completes, the body becomes dynamic and gets a forward push.
 * Update shrinks the ball as it nears destroyYLimit below its start and destroys it at that limit;
 * a world reset destroys it at once.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

public class RollingBall : MonoBehaviour {

    //====================
    // Inspector fields
    //====================

    public float speed = 10;

    /// <summary>
    /// Negative height offset from startPosition at which the ball is destroyed.
    /// </summary>
    public float destroyYLimit = -100;

    //====================
    // Private fields
    //====================

    private Vector3 startScale;

    private bool isAlive = false;

    [HideInInspector]
    public Vector3 startPosition;

    private Tweener moveTween = null;

    private MeshRenderer renderer;
    private Rigidbody rigidbody;
    private Collider collider;

    private Vector3 currentPosition;

    //====================
    // MonoBehaviour methods
    //====================

    void Awake () {
        renderer = GetComponent<MeshRenderer>();
        rigidbody = GetComponent<Rigidbody>();
        collider = GetComponent<Collider>();
    }
    void Start () {
        EventManager.WorldResetEvent += OnWorldReset;
        LevelController.LevelDestroyEvent += OnLevelDestroy;
    }

    void OnDestroy () {
        EventManager.WorldResetEvent -= OnWorldReset;
        LevelController.LevelDestroyEvent -= OnLevelDestroy;
    }

    void OnWorldReset () {
        isAlive = false;
        renderer.enabled = false;
        if (moveTween != null) {
            moveTween.Kill();
            // Killing the tween first keeps its update callback from writing to this object's
            // transform once it is destroyed.
            moveTween = null;
        }
        Destroy(gameObject);
        
    }

    void OnLevelDestroy (Transform levelTransform) {
        // Level teardown only stops the tween; the ball object itself is left alone here.
        if (moveTween != null) {
            moveTween.Kill();
            moveTween = null;
        }
    }

    //====================
    // Methods
    //====================

    public void Shot (Vector3 startPos) {
        if (isAlive) return;

        

        startScale = transform.localScale;
        startPosition = startPos;
        // The end point lies 1.1 units along the ball's own forward axis.
        Vector3 endPosition = startPos + transform.TransformDirection(Vector3.forward * 1.1f);

        currentPosition = startPosition;

        transform.position = startPosition;
        // Kinematic during the tween so only the tween moves it; MovePosition also places the body
        // at the start.
        rigidbody.isKinematic = true;
        rigidbody.MovePosition(startPosition);
        rigidbody.maxAngularVelocity = 20;
        renderer.enabled = true;

                

        StartCoroutine(ShotNextFrame(endPosition));
    }

    private void OnMoveTweenUpdate () {
        transform.position = currentPosition;
    }

    private IEnumerator ShotNextFrame (Vector3 endPosition) {
        // Waits one frame and then for that frame's end before creating the tween.
        yield return null;
        yield return new WaitForEndOfFrame();

        // In case it has been destroyed
        if (transform != null) {
            moveTween = DOTween.To(() => currentPosition, x => currentPosition = x, endPosition, 0.3f).SetEase(Ease.InSine).OnUpdate(OnMoveTweenUpdate).OnComplete(OnMoveTweenComplete);    
        }
    }

    private void OnMoveTweenComplete () {
        renderer.shadowCastingMode = ShadowCastingMode.On;
        rigidbody.isKinematic = false;
        // VelocityChange adds 2 units per second along forward regardless of mass.
        rigidbody.AddForce(transform.TransformDirection(Vector3.forward) * 2, ForceMode.VelocityChange);
    }

    void Update () {
        if (transform.position.y - startPosition.y < destroyYLimit) {
            Destroy(gameObject);
        }

        // Fade when it is close to the limit
        if (transform.position.y - startPosition.y < destroyYLimit * 0.75f) {
            collider.enabled = false;
            // factor is 1 at three quarters of the limit and 0 at the limit, e.g. with -100 a drop
            // of 90 gives (-100 + 90) / -25 = 0.4; the collider stays off through this whole
            // range.
            float factor = (destroyYLimit - (transform.position.y - startPosition.y)) / (destroyYLimit * 0.25f);
            transform.localScale = startScale * factor;
        }
    }

}
