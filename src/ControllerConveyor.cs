/*
 * Editor controller for a conveyor floor with an optional end bump. In edit mode Update reads
 * length and width from the remote control's Z and X scale, clamps them and fixes the height at
 * floorHeight. It then lays out the conveyor and bump meshes and rewrites the conveyor mesh's UVs,
 * so the texture repeats with size and runs in the direction of speed. When the level is placed, a
 * Conveyor component with this speed is added to the conveyor object, the children move to the
 * parent and the controller is destroyed.
 */
using UnityEngine;

[ExecuteInEditMode]
[SelectionBase]
public class ControllerConveyor : ControllerGeneric {
	
	public GameObject conveyor;
	public GameObject marginEnd;
	
	public float length = 10f;
	public float width = 3f;
	
	public float speed = 1f;
	
	public bool haveEndBump = true;
	
	public override void OnLevelInPlace(Transform levelTransform)
	{
		base.OnLevelInPlace(levelTransform);
		
		if (levelTransform == transform.root)
		{
			PrepareForGame();
		}
	}
	
	public void PrepareForGame() {
		
		SetNames();
		SetParenting();
		
		Conveyor c = conveyor.AddComponent<Conveyor>();
		
		c.speed = speed;
		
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
		
		if (needsRefresh) {
			needsRefresh = false;
		}
		
		SetupRemoteControl();
		
		if (this.IsRemoteControlActive()) {
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			
			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
		}
		
		// Minimums are 2 for length and 0.5 for width.
		if (length < 2f) {
			length = 2f;
		}
		
		if (width < 0.5f) {
			width = 0.5f;
		}
		
		if (remoteControl != null) {
			if (remoteControl.manualScale) {
				// Manual scaling still gets its Y pinned to floorHeight; only X and Z are free.
				remoteControl.scale = new Vector3(remoteControl.scale.x, floorHeight, remoteControl.scale.z);
			} else {
				remoteControl.transform.localScale = new Vector3(width, floorHeight, length);
			}
		}
		
		Setup();
		SetupUVs();
	}
	
	
	private void Setup() {
		
		AssureParenting();
		
		marginEnd.SetActive(haveEndBump);
		
		// Bump depth grows with speed, and the bump sits flush with the end that speed runs
		// toward: speed 2 and length 10 give depth 0.034 at z = (10 - 0.034)/2 = 4.983, while
		// speed -2 puts it at -4.983.
		marginEnd.transform.localScale = new Vector3(width, floorHeight/0.25f, Mathf.Abs(speed) * 0.017f);
		marginEnd.transform.localPosition = new Vector3(0, -floorHeight*0.5f + 0.005f, Mathf.Sign(speed) * (length - Mathf.Abs(speed) * 0.017f) / 2);

		// Y scale is floorHeight / 0.25, so floorHeight 0.25 gives 1; the conveyor is lowered by
		// half of floorHeight, and the bump sits 0.005 higher than it.
		conveyor.transform.localScale = new Vector3(width, floorHeight/0.25f, length);
		conveyor.transform.localPosition = new Vector3(0, -floorHeight * 0.5f , 0);
	}
	
	// using this in a method now cause its simpler to have it in only one place.
	public void SetupRemoteControl() {
	
		if (remoteControl == null) {
			InitRemoteControl();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			
			remoteControl.gameObject.transform.localScale = new Vector3(width, floorHeight, length);
			
			remoteControl.gameObject.AddComponent<PresetsConveyor>();
		}
	}
	
	public override void CopyFromRemoteControl(RemoteControl rc) {
		base.CopyFromRemoteControl(rc);
		
		CopyParentingFromRemoteControl(rc);
		
		PresetsConveyor original = rc.gameObject.GetComponent<PresetsConveyor>();
		PresetsConveyor target = remoteControl.gameObject.GetComponent<PresetsConveyor>();
		
		// Init runs on the duplicate's presets before speed is copied from the original.
		target.Init();
		target.speed = original.speed;
	}
	
	private void SetParenting() {
		for(int i = transform.childCount; i > 0; i = transform.childCount) {
			transform.GetChild(0).parent = transform.parent;
		}
	}

	private void SetNames() {
		conveyor.name = "Conveyor";
		marginEnd.name = "Conveyor End Bump";
	}

	public void SetupUVs() {
		
		// MeshFilter.mesh gives this renderer its own mesh instance, so rewriting the UVs does not
		// touch the shared asset.
		Mesh m= conveyor.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = m.vertices;		
		Vector2[] uv = m.uv;
		Vector3[] norms = m.normals;
		
		float x;
		float y;
		
		// Each vertex is classed by its normal, and the Sign tests assume a mesh centred on its
		// origin; faces pointing down match no branch and keep their UVs.
		for(int i = 0; i < norms.Length; i++) {
			
			// y faces
			if( norms[i].y > 0.1f) {
				x = 0.125f;
				// Top UVs scale with size and flip with speed: width 3, length 10 and positive
				// speed give u = 0.5 ± 0.375 and v = 0.5 ± 1.25, so the texture repeats along the
				// length; a negative speed reverses v.
				y = 0.125f * Mathf.Sign(speed);
		
				uv[i].x = 0.5f + Mathf.Sign(vertices[i].x) * width  * x;
				uv[i].y = 0.5f + Mathf.Sign(vertices[i].z) * length * y;
				continue;
			}
			
			// z faces
			if( norms[i].z > 0.1f) { //  |_|III|_|_| upper
				x = 0.25f;
				y = 0.5f;
				
				uv[i].x = 0.5f + Mathf.Sign(vertices[i].x) * width * x;
				// Side faces span the full V range, 0 for lower vertices and 1 for upper ones,
				// while U follows width or length.
				if(vertices[i].y > 0.1f) {
					uv[i].y = 0.5f + y;
				} else {
					uv[i].y = 0.5f - y;
				}
				
				continue;
			}
			
			if( norms[i].z < -0.1f) {  //  |_|III|_|_| upper
				x = 0.25f;
				y = 0.5f;
				
				uv[i].x = 0.5f - Mathf.Sign(vertices[i].x) * width * x;
				
				if(vertices[i].y > 0.1f) {
					uv[i].y = 0.5f + y;
				} else {
					uv[i].y = 0.5f - y;
				}
				continue;
			}
						
			// x faces
			if( norms[i].x < -0.1f) {  //  |_|III|_|_| LEFT
				x = 0.25f;
				y = 0.5f;
				
	            uv[i].x = 0.5f - Mathf.Sign(vertices[i].z) * length * x;
				
				if(vertices[i].y > 0.1f) {
					uv[i].y = 0.5f + y;
				} else {
					uv[i].y = 0.5f - y;
				}
				continue;
			}
			
			if( norms[i].x > 0.1f) {  //  |_|III|_|_| RIGHT
				x = 0.25f;
				y = 0.5f;
				
	            uv[i].x = 0.5f - Mathf.Sign(vertices[i].z) * length * x;
				
				if(vertices[i].y > 0.1f) {
					uv[i].y = 0.5f + y;
				} else {
					uv[i].y = 0.5f - y;
				}
				continue;
			}
		}
				
		m.uv = uv;	
	}
	
}
