/*
 * Turns an editor-placed box into a camera-view trigger for a level. While editing, Update follows
 * the linked remote control each frame, copies its position, rotation and scale into width, height
 * and lenght, clamps them, and resizes the cube child to match. When the level is placed,
 * PrepareForGame moves the cube out from under this object and gives it a CameraViewTrigger
 * carrying viewType. It then strips the cube's mesh so the trigger is invisible, and destroys the
 * controller.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerCameraView : ControllerGeneric {

	public GameObject cube;

	private bool staticState = false; // Hope it doesnt hurt, its just an optimization asset

	public float width = 1f;
	public float lenght = 1f;
	public float height = 1f;
	
	public CameraHorizontalFollowMode viewType;
	
	public override void OnLevelInPlace(Transform levelTransform)
	{
		base.OnLevelInPlace(levelTransform);
		
		// Only the level this object belongs to triggers the conversion; placement of any other
		// level is ignored.
		if (levelTransform == transform.root)
		{
			PrepareForGame();
		}
	}
	
	public void PrepareForGame() {
		
		SetNames();
		// The cube must be reparented before the destroy below, because destroying this GameObject
		// also destroys its children.
		SetParenting();
		
		CameraViewTrigger trigger = cube.GetComponent<CameraViewTrigger>();
		
		if (trigger == null) {
			trigger = cube.AddComponent<CameraViewTrigger>();
		}
		
		trigger.cameraViewType = viewType;
		
		// Destroy is deferred to the end of the frame and is meant for play mode; in edit mode the
		// objects must be removed with DestroyImmediate.
		if (Application.isPlaying) {
			Destroy(cube.GetComponent<MeshRenderer>());
			Destroy(cube.GetComponent<MeshFilter>());
			Destroy(this.gameObject);
		} else {
			DestroyImmediate(cube.GetComponent<MeshRenderer>());
			DestroyImmediate(cube.GetComponent<MeshFilter>());
			DestroyImmediate(this.gameObject);
		}
	}
	
	void Update () {
		
		// Runs only in the editor outside play mode; ExecuteInEditMode is what makes Update fire
		// there at all.
		if (!Application.isEditor || Application.isPlaying) {
			return;
		}
		
		SetupRemoteControl();
		
		if (this.IsRemoteControlActive()) {
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			
			height = remoteControl.transform.localScale.y;
			width = remoteControl.transform.localScale.x;
			lenght = remoteControl.transform.localScale.z;
		}
		
		// A floor of 0.0001 keeps each size positive even when the remote control is scaled to
		// zero or below.
		if (height < 0.0001f) {
			height = 0.0001f;
		}
		
		if (width < 0.0001f) {
			width = 0.0001f;
		}

		if (lenght < 0.0001f) {
			lenght = 0.0001f;
		}
		
		if (remoteControl != null) {
			if (remoteControl.manualScale) {
				remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y, remoteControl.scale.z);
			} else {
				// Pushes the clamped sizes back so the handle shows the same size as the cube.
				remoteControl.transform.localScale = new Vector3(width, height, lenght);
			}
		}
		
		Setup();
	}
	
	
	private void Setup() {
		
		AssureParenting();
		
		// The cube sits at the controller's origin with no local rotation, so only width, height
		// and lenght shape it.
		cube.transform.localPosition = Vector3.zero;
		cube.transform.localEulerAngles = Vector3.zero;
		cube.transform.localScale = new Vector3(width, height, lenght);
	}
	
	private void SetStatic(bool newStaticState = true) {
		if (newStaticState != staticState) {
			staticState = newStaticState;
			cube.isStatic = staticState;
		}
	}
	
	private void SetParenting() {
		cube.transform.parent = transform.parent;
	}

	private void SetNames() {
		cube.name = "CameraViewSwitch";
	}
	
	
	// using this in a method now cause its simpler to have it in only one place.
	public void SetupRemoteControl() {
	
		if (remoteControl == null) {
			InitRemoteControl();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, lenght);
			
			remoteControl.gameObject.AddComponent<PresetsCameraView>();	
		}
	}
	
	public override void CopyFromRemoteControl(RemoteControl rc) {
		base.CopyFromRemoteControl(rc);
		
		CopyParentingFromRemoteControl(rc);
	}
}
