/*
 * Editor controller for a fixed-size checkpoint made of a trigger, particles, a body and a dummy
 * ball. In edit mode it follows the remote control's position and rotation but forces the handle
 * back to fixedScale every frame, so the checkpoint cannot be resized. On level placement it
 * passes checkPointNumber to the CheckpointInstant trigger, hands its children to its parent and
 * destroys itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerCheckpointInstant : ControllerGeneric {

	public CheckpointInstant checkpointTrigger;
	public GameObject checkpointParticles;
	public GameObject checkpointBoby;
	public GameObject checkpointDummyBall;

	public int checkPointNumber = -1;
	
	/// <summary>
	/// Size forced onto the remote control; any scaling of the handle is undone on the next editor
	/// frame.
	/// </summary>
	private Vector3 fixedScale = new Vector3(2,.15f,2);
	
	public override void OnLevelInPlace(Transform levelTransform) {
		base.OnLevelInPlace(levelTransform);
		
		if (levelTransform == transform.root) {
			PrepareForGame();
		}
	}
	
	public void PrepareForGame() {
		
		SetNames();
		SetParenting();
				
		checkpointTrigger.checkPointNumber = checkPointNumber;
		
		// The prefix marks the object by name while it is being destroyed; with Destroy in play
		// mode it remains until the end of the frame.
		name = "will_destroy_" + name;
		
		if (Application.isPlaying) {
			Destroy(this.gameObject);
		} else {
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
		}
		
		if (remoteControl != null) {
			remoteControl.transform.localScale = fixedScale;
			remoteControl.scale = fixedScale;
		}
		
		Setup();
	}
	
	private void Setup() {
		AssureParenting();
		// Renaming every frame overwrites any manual names with the standard ones plus the number.
		SetNames();
	}
	
	// using this in a method now cause its simpler to have it in only one place.
	public void SetupRemoteControl() {
	
		if (remoteControl == null) {
			InitRemoteControl();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			
			remoteControl.gameObject.transform.localScale = fixedScale;
		}
	}
	
	public override void CopyFromRemoteControl(RemoteControl rc) {
		base.CopyFromRemoteControl(rc);
		
		CopyParentingFromRemoteControl(rc);
	}
	
	private void SetParenting() {
		for(int i = transform.childCount; i > 0; i = transform.childCount) {
			transform.GetChild(0).parent = transform.parent;
		}
	}

	private void SetNames() {
		name = "CP";
		checkpointTrigger.name = "Checkpoint Trigger";
		checkpointParticles.name = "Checkpoint Particles";
		checkpointBoby.name = "Checkpoint Body";
		checkpointDummyBall.name = "Checkpoint Dummy Ball";
		
		if (checkPointNumber != -1) {
			name = name + "  " + checkPointNumber;
			checkpointTrigger.name = checkpointTrigger.name + "  " + checkPointNumber;
			checkpointParticles.name = checkpointParticles.name + "  " + checkPointNumber;
 			checkpointBoby.name = checkpointBoby.name + "  " + checkPointNumber;
			checkpointDummyBall.name = checkpointDummyBall.name + "  " + checkPointNumber;
		}
	}
}
