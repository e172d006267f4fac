/*
 * Times shots in FixedUpdate against Time.time once its level is ready, and each shot instantiates
 * the bullet prefab as a child and hands it local points. A world reset re-arms init and clears
 * running but keeps isActive, so the next step takes a fresh startTime and waits out delay again.
 */
using UnityEngine;

// Runtime part of ControllerBulletBallSpawner2: after delay it shoots a bullet ball every
// interval (± intervalVariation) from bulletStartLocal to bulletEndLocal (between its two portals),
// local to itself so the bullets follow it; the first shot comes one interval after the delay.
public class BulletBallSpawner2 : MonoBehaviour {

    public GameObject bulletBall;
    public float bulletSpeed = 1f;
    public float bulletRange = 10f;
    public float delay;
    public float interval = 1f;
    public float intervalVariation;
    public Vector3 bulletStartLocal;
    public Vector3 bulletEndLocal;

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

    private void OnLevelReady(Transform levelTransform) {
        if (transform.root == levelTransform) {
            isActive = true;
        }
    }

    private void OnWorldReset() {
        init = true;
        running = false;
    }

    private void FixedUpdate() {
        if (!isActive) {
            return;
        }

        if (init) {
            startTime = Time.time;
            init = false;
        }

        // The half-step tolerance counts a due time missed by rounding: with fixedDeltaTime 0.02
        // it starts up to 0.01 s early instead of a whole step late.
        if (!running && (Time.time - startTime - delay >= -Time.fixedDeltaTime / 2f)) {
            running = true;
            lastIntervalTime = Time.time;
            nextDuration = interval + NextVariation();
        }

        if (running && (Time.time - lastIntervalTime - nextDuration >= -Time.fixedDeltaTime / 2f)) {
            Shot();
            // Advancing by interval, not nextDuration, jitters each shot around a fixed grid
            // instead of letting the random variations add up.
            lastIntervalTime += interval;
            nextDuration = interval + NextVariation();
        }
    }

    private float NextVariation() {
        // Uniform between -intervalVariation and +intervalVariation; zero or a negative variation
        // gives exact intervals.
        return intervalVariation > 0 ? Random.Range(0, intervalVariation * 2f) - intervalVariation : 0;
    }

    private void Shot() {
        Vector3 end = bulletEndLocal;
        // Zero-length path: start (0,0,0) and range 10 give end (0,0,10) along the spawner's local
        // forward.
        if (end == bulletStartLocal) {
            end = bulletStartLocal + Vector3.forward * bulletRange;
        }

        GameObject bullet = Instantiate(bulletBall);
        bullet.transform.parent = transform;
        bullet.transform.rotation = transform.rotation * bullet.transform.rotation;
        bullet.GetComponent<BulletBall>().Shot(bulletStartLocal, end, bulletSpeed, false);
    }
}
