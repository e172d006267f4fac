/*
 * Edit-mode builder for a level finish button. In the editor it follows a remote control's pose
 * and keeps the remote at a fixed size. When its own level is in place, it names buttonBody and
 * activator, moves every child up to its parent and then destroys its own GameObject, so only the
 * parts stay in the level.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerLevelFinishActivator : ControllerGeneric
{
	public LevelFinishActivator activator;
	public GameObject buttonBody;
	Vector3 fixedScale = new Vector3 (2, 0.15f, 2);

	public override void OnLevelInPlace (Transform levelTransform)
	{
		base.OnLevelInPlace (levelTransform);
		if (levelTransform == transform.root)
			PrepareForGame ();
	}

	public void PrepareForGame ()
	{
		SetNames ();
		SetParenting ();
		name = "will_destroy_" + name;
		if (Application.isPlaying) {
			Destroy (gameObject);
		} else {
			DestroyImmediate (gameObject);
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
		if (remoteControl != null) {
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

	void SetParenting ()
	{
		// Reparenting removes the child from this transform, so childCount drops on each pass and
		// index 0 is the next child left; without this loop the parts would be destroyed along
		// with this object.
		while (transform.childCount > 0) {
			transform.GetChild (0).parent = transform.parent;
			
		}
	}
	
	void SetNames ()
	{
		buttonBody.name = "ButtonBody";
		activator.gameObject.name = "ButtonActivator";
	}
}
