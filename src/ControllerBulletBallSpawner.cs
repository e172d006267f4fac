/*
 * Fires bullet balls along this object's forward axis at a jittered interval once its level is
 * ready, and in the editor mirrors pose and timing settings to a remote-control handle.
 * OnLevelReady arms firing only for the level that owns this object. FixedUpdate then records a
 * start time on its first armed step, waits out the delay and calls Shot at each due time. Shot
 * creates the bullet under this transform, passes an optional start clip plane and launches it
 * over bulletRange. Edit-mode Update and CopyFromRemoteControl keep the handle and its preset
 * component in step with these fields.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerBulletBallSpawner : ControllerGeneric {

    public GameObject bulletBall;
    public float bulletSpeed = 1.0f;
    public float bulletRange = 200f;
    public float delay = 0;
    public float interval = 1.0f;
    public float intervalVariation;
    public GameObject startClipPlane;
    public GameObject endClipPlane;

    /// <summary>
    /// Set only by OnLevelReady; until then FixedUpdate returns at once and nothing is fired.
    /// </summary>
    private bool isActive;
    private float startTime;
    private bool init = true;
    private bool running;
    /// <summary>
    /// Scale forced onto the handle on every editor update, which undoes any resizing of the
    /// handle.
    /// </summary>
    private Vector3 fixedScale = new Vector3(1,1,1); 
    private float lastIntervalTime;
    private float nextDuration;

    public override void OnLevelReady(Transform levelTransform) {
        base.OnLevelReady(levelTransform);
        // Ready notices from other levels are ignored; only the root this object sits under arms
        // it.
        if (levelTransform == transform.root) {
            isActive = true;
        }
    }

    void Update() {
        if (!Application.isEditor || Application.isPlaying) { // protect game instances
            return;
        }

        SetupRemoteControl();

        if (IsRemoteControlActive()) {
            transform.position = remoteControl.transform.position;
            transform.rotation = remoteControl.transform.rotation;
        }

        if(remoteControl != null) {
            remoteControl.transform.localScale = fixedScale;
            remoteControl.scale = fixedScale;
        }

        Setup();
    }

    void FixedUpdate() {
    	if (!isActive) {
    		return;
    	}

        // The first armed physics step fixes the clock origin, so delay counts from there and not
        // from app start.
        if (init) {
            startTime = Time.time;
            init = false;
        }

    	// Half a physics step of tolerance lets a due time that falls between steps fire on the
    	// nearest one, e.g. with fixedDeltaTime 0.02 and delay 1.0, elapsed 0.99 gives -0.01 >=
    	// -0.01 and starts firing.
    	if (!running && (Time.time - startTime - delay >= -Time.fixedDeltaTime / 2.0f)) {
    		running = true;
    		lastIntervalTime = Time.time;
    		// Jitter is spread evenly around the interval, e.g. interval 1.0 with
    		// intervalVariation 0.25 gives a wait between 0.75 and 1.25; zero or negative
    		// variation gives exactly interval.
    		nextDuration = interval + (intervalVariation > 0 ? Random.Range(0, intervalVariation * 2.0f) - intervalVariation : 0);
    	}

   		if (running && (Time.time - lastIntervalTime - nextDuration >= -Time.fixedDeltaTime / 2.0f)) {
	    	Shot();
	    	// The base moves by the plain interval, not by the jittered wait, so jitter never
	    	// builds up: shot k lands near start + k * interval plus its own offset.
	    	lastIntervalTime += interval;
	   		nextDuration = interval + (intervalVariation > 0 ? Random.Range(0, intervalVariation * 2.0f) - intervalVariation : 0);
	    }
    }

    void Shot() {
    	Vector3 bulletStart = this.transform.position;
    	// The end point lies bulletRange units along local forward, e.g. range 200 from the origin
    	// facing +z gives (0,0,200).
    	Vector3 bulletEnd = this.transform.position + this.transform.forward * bulletRange;

        var bullet = GameObject.Instantiate(bulletBall);
        bullet.transform.parent = this.transform;

        var bulletBallComponent = bullet.GetComponent<BulletBall>();

        // must be here rather than OnLevelReady because the bullet is instantiated after the level
        if (startClipPlane != null) {
            var startClipPlaneNormal = startClipPlane.transform.up;
            var startClipPlaneNormal_x = startClipPlaneNormal.x;
            var startClipPlaneNormal_y = startClipPlaneNormal.y;
            var startClipPlaneNormal_z = startClipPlaneNormal.z;
            // Packs the plane as (normal, -normal·position) so a point p on the plane gives zero,
            // e.g. a plane at y = 2 with normal up yields (0,1,0,-2).
            var startClipPlaneOffset = -Vector3.Dot(startClipPlane.transform.up, startClipPlane.transform.position);
            bulletBallComponent.startClip = true;
            bulletBallComponent.startClipPlaneCoef = new Vector4(startClipPlaneNormal_x, startClipPlaneNormal_y, startClipPlaneNormal_z, startClipPlaneOffset);
        }

        bulletBallComponent.Shot(bulletStart, bulletEnd, bulletSpeed, true);
    }

    #region Parenting and Platforms

	private void Setup() {
		AssureParenting();
	}

    #endregion

    


    public void SetupRemoteControl() {
        if(remoteControl == null) {
            InitRemoteControl();

            remoteControl.name = remoteControl.name + name;
            remoteControl.gameObject.transform.position = this.transform.position;
            remoteControl.gameObject.transform.rotation = this.transform.rotation;
            remoteControl.gameObject.transform.localScale = fixedScale;

            // This preset component is what CopyFromRemoteControl later fills with the timing
            // values.
            remoteControl.gameObject.AddComponent<PresetsBulletBallSpawner>();
        }
    }

	public override void CopyFromRemoteControl (RemoteControl rc) {
        base.CopyFromRemoteControl(rc);

		CopyParentingFromRemoteControl(rc);

        // Values come from the controller referenced by rc, but the presets are written on this
        // spawner's own handle; bulletRange is not copied here.
        var controller = rc.controller.GetComponent<ControllerBulletBallSpawner>();

        bulletSpeed = controller.bulletSpeed;
        delay = controller.delay;
        interval = controller.interval;
        intervalVariation = controller.intervalVariation;

		var presetsBulletBallSpawner = remoteControl.gameObject.GetComponent<PresetsBulletBallSpawner>();
        presetsBulletBallSpawner.bulletSpeed = controller.bulletSpeed;
		presetsBulletBallSpawner.delay = controller.delay;
		presetsBulletBallSpawner.interval = controller.interval;
		presetsBulletBallSpawner.intervalVariation = controller.intervalVariation;
	}
}
