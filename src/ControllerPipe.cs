/*
 * Edit-mode builder for a straight pipe segment. Each editor frame it reads length and width from
 * the remote control's z and x scale, clamps them and writes them back to the remote. It then
 * scales the pipe child and rewrites its side UVs so the texture repeats with length instead of
 * stretching. At level placement it names the child, moves it to this object's parent and destroys
 * this object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerPipe : ControllerGeneric
{
	public GameObject pipe;

	// scale
	public float length = 1f;
	public float width = 1f;

	bool staticState = false;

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
			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
			
			// orice scala a obiectului parinte se face tot pe object. de ex lenght egal cu z. nu avem nevoie de ea in transform
			transform.localScale = Vector3.one;
		}
		// A floor of 0.0001 keeps width non-zero, since SetupUVs divides by it.
		if (length < 0.0001f) {
			length = 0.0001f;
		}
		if (width < 0.0001f) {
			width = 0.0001f;
		}
		if (remoteControl != null) {
			if (remoteControl.manualScale) {
				remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y, remoteControl.scale.z);
			} else {
				// Without manual scale the remote's y follows width, so a pipe of width 2 and
				// length 5 gets a remote scale of (2, 2, 5).
				remoteControl.transform.localScale = new Vector3 (width, width, length);
			}

		}

		Setup ();
		SetupUVs ();
	}

	void Setup ()
	{
		AssureParenting ();
		SetNames ();

		if (pipe) {
			
			// Length goes on the child's Y axis here, while the remote carries it on Z.
			pipe.transform.localScale = new Vector3 (width, length, width);
		}
	}

	
	public void SetupRemoteControl ()
	{
		if (remoteControl == null) {
			InitRemoteControl ();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3 (width, ControllerGeneric.floorHeight, length);
		}
	}

	public override void CopyFromRemoteControl (RemoteControl rc)
	{
		base.CopyFromRemoteControl (rc);
		CopyParentingFromRemoteControl (rc);
	}


	void SetStatic (bool newStaticState = true)
	{
		if (newStaticState != staticState) {
			staticState = newStaticState;
			pipe.isStatic = staticState;

		}
	}

	void SetParenting ()
	{
		while (transform.childCount > 0) {
			transform.GetChild (0).parent = transform.parent;
			
		}
	}

	void SetNames ()
	{
		pipe.name = "PipeMiddle";
	}


	
	public void SetupUVs ()
	{
		Mesh ms = pipe.GetComponent<MeshFilter> ().mesh;
		
		Vector2[] us = ms.uv;
		float step = 1 / 16f;

		Vector3[] normals = ms.normals;
		Vector3[] verts = ms.vertices;
		
		for (int i=0; i<verts.Length; i++) {
			Vector3 norm = normals [i];
			Vector3 vert = verts [i];
			
			if (norm.x != 0 || norm.z != 0) {
				float my = Mathf.Sign (vert.y);
				// Side vertices get v = ±length/(16·width) by the sign of their y, e.g. length 4
				// and width 1 give ±0.25; vertices whose normal is purely along y keep their UVs.
				us [i].y = my * (step * length / width);
				
			}
			
		}
		ms.uv = us;
	}

}
