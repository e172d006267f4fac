/*
 * Spawns rolling balls at this object's position on a timer once the level containing it reports
 * ready. FixedUpdate records a start time on the first active physics step, waits out delay, and
 * then calls Shot whenever the time since lastIntervalTime passes nextDuration. nextDuration is
 * interval plus a random jitter in [-intervalVariation, intervalVariation). A world reset clears
 * init and running so the schedule restarts from a new start time; isActive stays set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RollingBallSpawner : MonoBehaviour {

  public GameObject rollingBall;
  public float interval = 1f;
  public float delay;
  public float fallDistance = 100f;
  public float intervalVariation;

  private bool isActive;
  private bool init = true;
  private float startTime;
  private bool running;
  private float lastIntervalTime;
  private float nextDuration;

  private void Awake() {
    LevelController.LevelReadyEvent += OnLevelReady;
    EventManager.WorldResetEvent += OnWorldReset;
  }

  private void OnDestroy() {
        LevelController.LevelReadyEvent -= OnLevelReady;
    EventManager.WorldResetEvent -= OnWorldReset;
  }

    private void OnLevelReady (Transform levelTransform)
    {
      if (transform.root == levelTransform)
      {
        Activate();
      }
    }

  private void OnWorldReset() {
    init = true;
    running = false;
  }

  public void Activate() {
    isActive = true;
  }

  private void FixedUpdate() {
    if (!isActive) {
      return;
    }

    if (init) {
      startTime = Time.time;
      init = false;
    }

    if (init) {
      return;
    }

    // The half-step tolerance lets the delay land on the nearest physics step instead of slipping
    // a step late through float rounding. Setting lastIntervalTime one interval back, with a
    // jitter-only nextDuration, makes the first ball fire on this same step unless the jitter
    // exceeds interval.
    if (!running && (Time.time - startTime - delay) >= -Time.fixedDeltaTime / 2f) {
      running = true;
      lastIntervalTime = Time.time - interval;
      nextDuration = intervalVariation > 0 ? Random.Range(0, intervalVariation * 2) - intervalVariation : 0;
    }

    if (running && (Time.time - lastIntervalTime - nextDuration) >= -Time.fixedDeltaTime / 2f) {
      Shot();
      // Advancing by a fixed interval rather than resetting to Time.time keeps the schedule from
      // drifting, and the jitter lives only in nextDuration. For example, with interval 1 and
      // variation 0.2, a shot at T0 leaves lastIntervalTime at T0, and the next shot falls between
      // T0+0.8 and T0+1.2.
      lastIntervalTime += interval;
      nextDuration = interval + (intervalVariation > 0 ? Random.Range(0, intervalVariation * 2) - intervalVariation : 0);
    }
  }

  private void Shot() {
    Vector3 shotVector = transform.position;
    GameObject rollingBallObject = Instantiate(rollingBall);
    rollingBallObject.transform.parent = transform;
    RollingBall rollingBallComponent = rollingBallObject.GetComponent<RollingBall>();
    // The limit is the negated fall distance, so fallDistance 100 gives a destroyYLimit of -100.
    rollingBallComponent.destroyYLimit = -fallDistance;
    // Composes the spawner's rotation with the prefab's own rotation, so the ball keeps its prefab
    // orientation relative to the spawner.
    rollingBallObject.transform.rotation = transform.rotation * rollingBallObject.transform.rotation;
    rollingBallComponent.Shot(shotVector);
  }

}
