/*
 * Edit-mode controller for a level end marker. Outside play mode it sets up a remote control when
 * it has none, copies the remote's position and rotation while IsRemoteControlActive reports true,
 * and pins the remote's scale to fixedScale every frame. Once the level whose root is this
 * object's root is in place, it removes only this component, leaving the GameObject and its
 * children in the scene.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerLevelEnd : ControllerGeneric
{
	/// <summary>
	/// Size forced onto the remote control every editor frame, so resizing the handle has no
	/// lasting effect.
	/// </summary>
	public Vector3 fixedScale = new Vector3 (3, 0.125f, 3);

	public override void OnLevelInPlace (Transform levelTransform)
	{
		base.OnLevelInPlace (levelTransform);
		if (levelTransform == transform.root)
			PrepareForGame ();
	}
	
	public void PrepareForGame ()
	{
		if (Application.isPlaying) {
			Destroy (this);
		} else {
			DestroyImmediate (this);
		}
	}
	
	void Update ()
	{
		if (!Application.isEditor || Application.isPlaying) {
			return;
		}
		SetupRemoteControl ();
		
		if (IsRemoteControlActive ()) { // editor build mode
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
		}

		if (remoteControl != null)
		{
			remoteControl.transform.localScale = fixedScale;
			remoteControl.scale = fixedScale;
		}

		Setup ();
	}

	void Setup ()
	{
		AssureParenting ();
	}
	
	public void SetupRemoteControl ()
	{
		if (remoteControl == null) {
			InitRemoteControl ();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = fixedScale;
		}
	}

	public override void CopyFromRemoteControl (RemoteControl rc)
	{
		base.CopyFromRemoteControl (rc);
		CopyParentingFromRemoteControl (rc);
		
	}
	public void SetupUVs ()
	{
	}

}
