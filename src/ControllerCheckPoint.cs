/*
 * Builds a checkpoint from an editor handle: a trigger box plus a spawn point. In edit mode,
 * Update mirrors the remote control's position, rotation and scale onto this object itself, so the
 * trigger box, kept at local scale one, takes its size from the parent. The remote control is
 * created with a PresetsCheckPoint that spawns a separate spawn-point controller from
 * controllerSpawnPrefab. When the level is placed, PrepareForGame hands all children to the parent
 * and wires the trigger's CheckPointOnContact with a new spawn point object and the checkpoint
 * number. It then destroys the original spawn point and this controller.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerCheckPoint : ControllerGeneric {

	public GameObject triggerBox;
	
	public UnityEngine.Object controllerSpawnPrefab;
	
	public GameObject spawnPoint;

	private bool staticState = false; // Hope it doesnt hurt, its just an optimization asset
	
	public float length = 1f;
	public float width = 1f;
	public float height = 1f;
		
	/// <summary>
	/// -1 means unnumbered; SetNames then leaves the number off both names.
	/// </summary>
	public int checkPointNumber = -1;
	
	public override void OnLevelInPlace(Transform levelTransform) {
		base.OnLevelInPlace(levelTransform);
		
		if (levelTransform == transform.root) {
			PrepareForGame();
		}
	}
	
	public void PrepareForGame() {
		
		SetNames();
		SetParenting();
		SetStatic();
		
		// Assumes the trigger box already carries CheckPointOnContact; it is not added here.
		CheckPointOnContact trigger = triggerBox.GetComponent<CheckPointOnContact>();
		// A fresh object under the trigger box takes the spawn point's world position and
		// rotation, so the spawnPoint object itself can be destroyed below.
		trigger.spawnPointObject = new GameObject("generated temporary spawn point");
		trigger.spawnPointObject.transform.parent = triggerBox.transform;
		trigger.spawnPointObject.transform.position = spawnPoint.transform.position;
		trigger.spawnPointObject.transform.rotation = spawnPoint.transform.rotation;
		trigger.checkPointNumber = checkPointNumber;
		
		if (Application.isPlaying) {
			Destroy(spawnPoint);
			Destroy(this.gameObject);
		} else {
			DestroyImmediate(spawnPoint);
			DestroyImmediate(this.gameObject);
		}
	}
	
	void Update () {
		
		if (!Application.isEditor || Application.isPlaying) {
			return;
		}
		
		SetupRemoteControl();
		
		if (this.IsRemoteControlActive()) {
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			// Unlike the size fields, this scale is what actually sizes the trigger box, since
			// Setup keeps the box at local scale one.
			transform.localScale = remoteControl.transform.localScale;
			
			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
			height = remoteControl.transform.localScale.y;
		}
		
		if (length < 0.0001f) {
			length = 0.0001f;
		}
		
		if (width < 0.0001f) {
			width = 0.0001f;
		}
		
		if (height < 0.0001f) {
			height = 0.0001f;
		}
		
		if (remoteControl != null) {
			if (remoteControl.manualScale) {
				remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y, remoteControl.scale.z);
			} else {
				remoteControl.transform.localScale = new Vector3(width, height, length);
			}
		}
		
		Setup();
	}
	
	
	private void Setup() {
		
		AssureParenting();
		
		SetNames();
		
		triggerBox.transform.localPosition = Vector3.zero;
		triggerBox.transform.localEulerAngles = Vector3.zero;
		triggerBox.transform.localScale = Vector3.one;
		
	}
	
	private void SetStatic(bool newStaticState = true) {
		if (newStaticState != staticState) {
			staticState = newStaticState;
			triggerBox.isStatic = staticState;
		}
	}
	
	private void SetParenting() {
		// childCount is re-read after each move and child 0 always leaves, so the loop runs once
		// per child (three children, three passes) and ends at zero.
		for(int i = transform.childCount; i > 0; i = transform.childCount) {
			transform.GetChild(0).parent = transform.parent;
		}
	}

	private void SetNames() {
		name = "CP";
		triggerBox.name = "Checkpoint";
		
		if (checkPointNumber != -1) {
			// Two spaces separate the number: number 3 gives "CP  3" and "Checkpoint  3".
			name = name + "  " + checkPointNumber;
			triggerBox.name = triggerBox.name + "  " + checkPointNumber;
		}
	}
		
	// using this in a method now cause its simpler to have it in only one place.
	public void SetupRemoteControl() {
	
		if (remoteControl == null) {
			InitRemoteControl();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);
			
			PresetsCheckPoint p = remoteControl.gameObject.AddComponent<PresetsCheckPoint>();	
			
			p.SetupControllerSpawn(controllerSpawnPrefab);
			
			// The spawn handle is placed relative to the platform handle, centred on X and Z and
			// LeftIn on Y.
			p.controllerSpawn.remoteControl.SetPlacementParent(p.controllerSpawn.platformRC);
			p.controllerSpawn.remoteControl.alignX = BoxAlignment.Center;
			p.controllerSpawn.remoteControl.alignY = BoxAlignment.LeftIn;
			p.controllerSpawn.remoteControl.alignZ = BoxAlignment.Center;			
		}
	}
	
	public override void CopyFromRemoteControl(RemoteControl rc) {
		base.CopyFromRemoteControl(rc);
		
		CopyParentingFromRemoteControl(rc);
		
		PresetsCheckPoint origin = rc.gameObject.GetComponent<PresetsCheckPoint>();
		PresetsCheckPoint destiny = remoteControl.gameObject.GetComponent<PresetsCheckPoint>();
		
		// The duplicate's spawn handle takes the original spawn's world position and rotation,
		// with alignment set to None on all three axes.
		destiny.controllerSpawn.remoteControl.alignX = BoxAlignment.None;
		destiny.controllerSpawn.remoteControl.alignY = BoxAlignment.None;
		destiny.controllerSpawn.remoteControl.alignZ = BoxAlignment.None;
		destiny.controllerSpawn.remoteControl.SetPosition(origin.controllerSpawn.transform.position);
		destiny.controllerSpawn.remoteControl.transform.rotation = origin.controllerSpawn.transform.rotation;
	}
}
