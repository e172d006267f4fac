/*
 * Moves a kinematic platform back and forth between two points offset from where it sits when its
 * level becomes ready. It runs a small state machine of delay, move and pause actions, stepped
 * once per physics step. OnLevelReady fixes the end points and enables the platform. FixedUpdate
 * initializes on its first active step, moves the rigidbody toward the current target, and
 * switches action when the current one's time has run out. Listed rigidbodies are carried along at
 * fixed offsets, and a world reset puts the platform back at its ready position and forces
 * initialization again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformMobile : MonoBehaviour {

    //====================
    // Inspector fields
    //====================

    public float speed = 1f;
    public Vector3 startPositionOffset;
    public Vector3 finishPositionOffset;
    public float delay;
    public float pause;

    // When you want one or more RigidBodies to move on this platform. Ex: the block on the Wooden bridge
    public List<Rigidbody> dependencies;
    /// <summary>
    /// Offsets are matched to dependencies by index, so this list needs at least as many entries as
    /// dependencies; each body is placed at the platform position plus its offset.
    /// </summary>
    public List<Vector3> dependenciesOffsets;

    //====================
    // Private fields
    //====================

    enum ActionType { none, delay, move, pause};
    /// <summary>
    /// The action FixedUpdate is timing; actionCurrentStartTime and actionCurrentDuration together
    /// decide when it ends.
    /// </summary>
    private ActionType actionCurrent;

	private Vector3 startPosition;
    private Vector3 finishPosition;
    private float actionCurrentStartTime;
    private float actionCurrentDuration;
    /// <summary>
    /// Time for a full run between start and finish at speed, e.g. points 4 units apart at speed 2
    /// give 2 seconds.
    /// </summary>
    private float moveDuration;

    private Vector3 initialPosition;
    private Vector3 currentPosition;
    private Vector3 targetPosition;

    private bool init = true;
    private bool isActive;

    private Rigidbody rigidbody;

    //====================
    // MonoBehaviour Events
    //====================

    void Awake () {
        rigidbody = GetComponent<Rigidbody>();

        LevelController.LevelReadyEvent += OnLevelReady;
        EventManager.WorldResetEvent += OnWorldReset;
    }
    void OnDestroy () {
        LevelController.LevelReadyEvent -= OnLevelReady;
        EventManager.WorldResetEvent -= OnWorldReset;
    }

    void OnLevelReady (Transform levelTransform) {
        // Only platforms under the level that just became ready react, and the end points are
        // fixed relative to the platform's position at that moment.
        if (transform.root == levelTransform) {
            // Calculate parameters
            initialPosition = transform.position;
            startPosition = transform.position + startPositionOffset;
            finishPosition = transform.position + finishPositionOffset;

            isActive = true;
        }
    }

    void OnWorldReset () {
        transform.position = initialPosition;
        // Setting init makes the next FixedUpdate rebuild the current action from this restored
        // position.
        init = true;
    }

    void FixedUpdate () {
        // Stop it while on loading screen
        if (Time.fixedDeltaTime < 0.001f) return;

        // Do nothing until the level is ready
        if (!isActive) return;

		// Initialize
        if (init) {
            currentPosition = transform.position;

            targetPosition = startPosition;
            moveDuration = Vector3.Distance(startPosition, finishPosition) / speed;

            if (delay > 0) {
                actionCurrent = ActionType.delay;
                actionCurrentDuration = delay;
            } else {
                actionCurrent = ActionType.move;
                // Unity compares vectors approximately here. If the platform is not already at the
                // start point, the first move heads there, timed by that distance instead of
                // moveDuration.
                if (currentPosition == startPosition) {
                    targetPosition = finishPosition;
                    actionCurrentDuration = moveDuration;
                } else {
                    targetPosition = startPosition;
                    actionCurrentDuration = Vector3.Distance(currentPosition, startPosition) / speed;
                }
            }

            actionCurrentStartTime = Time.time;
            init = false;
        }

        // First frame
        if (init) return;

        if (actionCurrent == ActionType.move) {
            // Move platform
            float moveDistance = Time.fixedDeltaTime * speed;
            // MoveTowards never overshoots, so the platform stops at the target even if the timer
            // has not yet ended the action.
            currentPosition = Vector3.MoveTowards(currentPosition, targetPosition, moveDistance);
            rigidbody.MovePosition(currentPosition);

            // Move objects that depend on this platform to move too:
            // When you want one or more RigidBodies to move on this platform. Ex: the block on the Wooden bridge
            if (dependencies != null) {
                for (int i = 0; i < dependencies.Count; i++) {
                    dependencies[i].MovePosition(currentPosition + dependenciesOffsets[i]);
                }
            }
        }

        // Has the current action exucution time ended? Then change it
        if (Time.time - actionCurrentStartTime - actionCurrentDuration >= -Time.fixedDeltaTime / 2f) {
            // Delay ended
            if (actionCurrent == ActionType.delay) {
                // An action counts as ended once elapsed time is within half a physics step of its
                // duration, e.g. with 2 s and 0.02 s steps it ends at 1.99 s, so float rounding
                // cannot add an extra step.
                actionCurrent = ActionType.move;
                if (currentPosition == startPosition) {
                    targetPosition = finishPosition;
                    actionCurrentDuration = moveDuration;
                } else {
                    targetPosition = startPosition;
                    actionCurrentDuration = Vector3.Distance(currentPosition, startPosition) / speed;
                }
            }
            // Move (or return) ended
            else if (actionCurrent == ActionType.move) {
                // Make sure it ends exactly at the target position
                currentPosition = targetPosition;
                // Snapping to the target removes any remainder left by MoveTowards, so each leg
                // ends exactly on its point.
                rigidbody.MovePosition (currentPosition);
                if (pause > 0) {
                    actionCurrent = ActionType.pause;
                    actionCurrentDuration = pause;
                } else {
                    actionCurrent = ActionType.move;
                    actionCurrentDuration = moveDuration;
                    // With no pause the platform turns straight around, and every later leg takes
                    // moveDuration because it now runs the full distance.
                    if (targetPosition == startPosition) {
                        targetPosition = finishPosition;
                    } else {
                        targetPosition = startPosition;
                    }
                }
            }
            // Pause ended
            else if (actionCurrent == ActionType.pause) {
                actionCurrent = ActionType.move;
                actionCurrentDuration = moveDuration;
                if (targetPosition == startPosition) {
                    targetPosition = finishPosition;
                } else {
                    targetPosition = startPosition;
                }
            }

            // Restarting from Time.time instead of adding durations means any lateness of this
            // step is dropped rather than carried into the next action.
            actionCurrentStartTime = Time.time;
        }
	}
}
