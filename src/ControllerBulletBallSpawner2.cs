/*
 * Edit-mode authoring object for a bullet lane between a spawner marker and a receiver marker;
 * once its level is in place it hands its settings to a BulletBallSpawner2 component and removes
 * itself. In the editor the z scale of the remote-control handle sets bulletRange, and Setup keeps
 * the two markers at the ends of the lane. PrepareForGame copies speed, timing and marker
 * positions into the new component before destroying both markers and this controller, so nothing
 * of this class remains at play time.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerBulletBallSpawner2 : ControllerGeneric {

    public GameObject bulletBall;
    public GameObject spawner;
    public GameObject receiver;
    public float bulletSpeed = 1.0f;
    public float bulletRange = 10f;
    public float delay = 0;
    public float interval = 1.0f;
    public float intervalVariation;
    private Vector3 bulletStart;
    private Vector3 bulletEnd;
    public GameObject startPortal;
    public GameObject endPortal;

    public override void OnLevelInPlace(Transform levelTransform) {
        base.OnLevelInPlace(levelTransform);
        // Only the level this object belongs to triggers the hand-off.
        if (levelTransform == transform.root) {
            PrepareForGame();
        }
    }

    public void PrepareForGame() {
        startPortal.transform.parent = this.transform;
        endPortal.transform.parent = this.transform;
        var bulletBallSpawner2 = this.gameObject.AddComponent<BulletBallSpawner2>();
        bulletBallSpawner2.bulletBall = bulletBall;
        bulletBallSpawner2.bulletSpeed = bulletSpeed;
        bulletBallSpawner2.bulletRange = bulletRange;
        bulletBallSpawner2.delay = delay;
        bulletBallSpawner2.interval = interval;
        bulletBallSpawner2.intervalVariation = intervalVariation;
        // Marker positions are read here, before the markers are destroyed below.
        bulletBallSpawner2.bulletStartLocal = spawner.transform.localPosition;
        bulletBallSpawner2.bulletEndLocal = receiver.transform.localPosition;
        if (remoteControl != null) {
            // Detaches the handle from this controller, which is destroyed a few lines later.
            remoteControl.controller = null;
        }
        // Destroy defers removal and is meant for play mode; when this runs in the editor
        // DestroyImmediate is used instead.
        if (Application.isPlaying) {
            GameObject.Destroy(spawner);
            GameObject.Destroy(receiver);
            GameObject.Destroy(this);
        } else {
            GameObject.DestroyImmediate(spawner);
            GameObject.DestroyImmediate(receiver);  
            GameObject.DestroyImmediate(this);  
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
            // The handle's z scale is the range, so stretching the handle in the scene lengthens
            // the lane.
            bulletRange = remoteControl.transform.localScale.z;
        }

        if(remoteControl != null) {
            // x and y are forced back to 1, leaving z as the only axis of the handle that carries
            // meaning.
            remoteControl.transform.localScale = new Vector3(1,1,bulletRange);
            remoteControl.scale = new Vector3(1,1,bulletRange);
        }

        Setup();
    }

    private void Setup() {
        AssureParenting();

        // Markers sit half a unit in from each end of the lane, e.g. range 10 puts the spawner at
        // z = -4.5 and the receiver at z = 4.5.
        spawner.transform.localPosition = new Vector3(0,0,-bulletRange/2 + 0.5f);
        receiver.transform.localPosition = new Vector3(0,0,bulletRange/2 - 0.5f);
    }

    public void SetupRemoteControl() {
        if(remoteControl == null) {
            InitRemoteControl();

            remoteControl.name = remoteControl.name + name;
            remoteControl.gameObject.transform.position = this.transform.position;
            remoteControl.gameObject.transform.rotation = this.transform.rotation;
            remoteControl.gameObject.transform.localScale = new Vector3(1,1,bulletRange);

            // The preset component added here is filled later by CopyFromRemoteControl.
            remoteControl.gameObject.AddComponent<PresetsBulletBallSpawner2>();
        }
    }

    public override void CopyFromRemoteControl (RemoteControl rc) {
        base.CopyFromRemoteControl(rc);

        CopyParentingFromRemoteControl(rc);

        // bulletRange is not copied; it travels through the handle's z scale in Update instead.
        var controller = rc.controller.GetComponent<ControllerBulletBallSpawner2>();

        bulletSpeed = controller.bulletSpeed;
        delay = controller.delay;
        interval = controller.interval;
        intervalVariation = controller.intervalVariation;

        var presetsBulletBallSpawner = remoteControl.gameObject.GetComponent<PresetsBulletBallSpawner2>();
        presetsBulletBallSpawner.bulletSpeed = controller.bulletSpeed;
        presetsBulletBallSpawner.delay = controller.delay;
        presetsBulletBallSpawner.interval = controller.interval;
        presetsBulletBallSpawner.intervalVariation = controller.intervalVariation;
    }
}
