/*
 * Builds a flat temporary platform from a cube and keeps it in step with a remote-control handle.
 * Update does work only in the editor outside play mode. There it reads pose and size from the
 * handle while the handle is active, clamps width and length, and writes the size back to the
 * handle. It then rewrites the cube's UVs so the texture scale follows the size, while the height
 * stays fixed at 0.5. When the level is placed under its root, PrepareForGame passes the fade time
 * to the cube, moves the children out and destroys the controller, so only the cube remains.
 */
using UnityEngine;

[ExecuteInEditMode]

public class ControllerPlatformTemporary : ControllerGeneric 
{

	public GameObject cub; // the cube that will be the platform

	/// <summary>
	/// Last static flag applied to the cube; SetStatic writes cub.isStatic only when the requested
	/// value differs from this one.
	/// </summary>
	private bool staticState;

	public float length = 1f;
	public float width = 1f;
	/// <summary>
	/// Private, so the Inspector cannot change it; Update forces it into the handle's Y scale and
	/// SetupRemoteControl uses it as the handle's starting height.
	/// </summary>
	private float height = 0.5f;

	/// <summary>
	/// Copied into the cube's PlatformTemporary in PrepareForGame, and into the handle's presets in
	/// CopyFromRemoteControl.
	/// </summary>
	public float fadeTime = 2f;

	public override void OnLevelInPlace (Transform levelTransform) 
	{
		base.OnLevelInPlace(levelTransform);
	
		// Only a controller under the placed level's root prepares itself; controllers under other
		// roots are left as they are.
		if (levelTransform == this.transform.root)
		{
			PrepareForGame();
		}
		
	}
	
	public void PrepareForGame()
	{
		PlatformTemporary pT = cub.GetComponent<PlatformTemporary>();
		// If the cube has no PlatformTemporary, the fade time is not applied and preparation goes
		// on.
		if ( pT )
		{
			pT.SetFadeTime(fadeTime);
		}
	
		SetNames();
	
		// Children must leave this object before it is destroyed, otherwise the cube would be
		// destroyed with it.
		SetParenting();

		// Renaming first means code looking objects up by name during the rest of this frame sees
		// the prefix, since Destroy in play mode only takes effect at the end of the frame.
		name = "will_destroy_" + name;
  
		// In edit mode the deferred Destroy cannot be used, so DestroyImmediate removes the object
		// at once.
		if (Application.isPlaying) 
		{
			Destroy(gameObject);
		} 
		else 
		{
			DestroyImmediate(gameObject);
		}
	}


// -------------------------------------------------------------------------------------------
// FRAME CYCLE METHODS -----------------------------------------------------------------------
// -------------------------------------------------------------------------------------------

	
	void Update() 
	{
		
		// Builds and play sessions return here, so everything below is editor-time authoring only.
		if (!Application.isEditor || Application.isPlaying) 
		{
			return;
		}

		// Creates the handle on first use, so the reads of remoteControl below have a handle to
		// work with.
		SetupRemoteControl();
		if (IsRemoteControlActive())
		{
			// While the handle is active it is the source of truth: X scale becomes width, Z
			// becomes length, and this object's Y scale is kept at 1.
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
		
			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
			transform.localScale = new Vector3(width, 1f, length);
		}

		
		// A tiny positive floor keeps the UV math below from collapsing, or flipping through
		// Mathf.Sign, when the handle is scaled to zero or below.
		if (length < 0.0001f)
		{
			length = 0.0001f;
		}

		if (width < 0.0001f)
		{
			width = 0.0001f;
		}


		if (remoteControl != null)
		{
			// With manual scale, the handle's stored scale keeps its X and Z but gets the fixed
			// height as Y; otherwise the handle's transform is resized to width, height and
			// length.
			if (remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(remoteControl.scale.x, height, remoteControl.scale.z);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(width, height, length);
			}
		}

		

		// UVs are rebuilt every editor frame, so the texture follows a size change at once.
		Setup();
		SetupUVs();
	}
	
	void Setup ()
	{
		AssureParenting();
	}

	void SetStatic (bool newStaticState= true)
	{
		if (newStaticState != staticState)
		{
			staticState = newStaticState;
			cub.isStatic = staticState;
		}
	}
	
	/// <summary>
	/// Always taking child 0 works because each move out lowers childCount by one until none are
	/// left.
	/// </summary>
	void SetParenting ()
	{
		while (transform.childCount > 0)
		{
			transform.GetChild(0).parent = transform.parent;
		}
	}
	
	void SetNames ()
	{
		cub.name = "Platform Temporary";
	}
	
	/// <summary>
	/// Runs its body only once, while there is no handle; it appends this object's name to the
	/// handle, copies the pose, sets the scale to width, fixed height and length, then adds
	/// PresetsPlatformTemporary.
	/// </summary>
	public void SetupRemoteControl() 
	{
		
		if (remoteControl == null) 
		{
			InitRemoteControl();
			
			remoteControl.gameObject.name += name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);
			remoteControl.gameObject.AddComponent<PresetsPlatformTemporary>();
		}
	}

	/// <summary>
	/// After the base and parenting copies, takes fadeTime from the source handle's controller and
	/// mirrors it into this handle's presets; it assumes both components exist.
	/// </summary>
	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);
		ControllerPlatformTemporary cpt = rc.controller.GetComponent<ControllerPlatformTemporary>();
		fadeTime = cpt.fadeTime;

		PresetsPlatformTemporary pt = remoteControl.gameObject.GetComponent<PresetsPlatformTemporary>();
		pt.fadeTime = cpt.fadeTime;
	}

	/// <summary>
	/// Sets each vertex's UV from its face normal, centred on 0.5. The top uses 1/8 per unit of
	/// width and length. The front, back and two sides use 1/4 per unit along their width or
	/// length, and V is 0 or 1. Example: width 2 puts a top vertex with positive x at u = 0.5 + 2/8
	/// = 0.75, and one with negative x at 0.25.
	/// </summary>
	public void SetupUVs ()
	{
		// 		(1 unit == 1m)
		//	4 - 5
		//     |   |
		//    6 - 7
		// i
		// 1m x 1m -> 0.125m x 0.125m on texture
		
		//	12 - 13
		//     |    |
		//	14 - 15
		// w
		// 1m x 0.5m -> 0.25m x 0.5m on texture
		
		//	16 - 17
		//     |    |
		//	18 - 19
		// l
		// 1m x 0.5m -> 0.25m x 0.5m on texture
		
		//	20 - 21
		//     |    |
		//	22 - 23
		// l
		// 1m x 0.5m -> 0.25m x 0.5m on texture
		
		//	8 - 9
		//     |   |
		//	10 - 11
		// w
		// 1m x 0.5m -> 0.25m x 0.5m on texture
		
		
		Mesh mesh = cub.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		Vector2[] uvs = mesh.uv;
		Vector3[] normals = mesh.normals;
		
		for (int i = 0; i < normals.Length; i++)
		{
			// The 0.1 thresholds pick the dominant axis of each normal; bottom-face vertices, with
			// negative y normals, match no branch and keep their UVs.
			if (normals[i].y > 0.1f)
			{
				float wSizeFactor = 1f/8f;
				float lSizeFactor = 1f/8f;
				
				uvs[i].x = 0.5f+(Mathf.Sign(vertices[i].x)*width*wSizeFactor);
				uvs[i].y = 0.5f+(Mathf.Sign(vertices[i].z)*length*lSizeFactor);
			}
			else if (normals[i].z > 0.1f)
			{
				float wSizeFactor = 1/4f;
				float hSizeFactor = 1/2f;
				
				uvs[i].x = 0.5f+(Mathf.Sign(vertices[i].x)*width*wSizeFactor);
				// V depends only on whether the vertex lies above 0.1 in local y, giving 1 or 0,
				// because the height never changes.
				if (vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f+(1f*hSizeFactor);
				}
				else
				{
					uvs[i].y = 0.5f-(1f*hSizeFactor);
				}
			}
			else if (normals[i].z < -0.1f)
			{
				float wSizeFactor = 1/4f;
				float hSizeFactor = 1/2f;
				
				// The back face uses the opposite sign to the front, so U runs the other way along
				// x.
				uvs[i].x = 0.5f-(Mathf.Sign(vertices[i].x)*width*wSizeFactor);
				if (vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f+(1f*hSizeFactor);
				}
				else
				{
					uvs[i].y = 0.5f-(1f*hSizeFactor);
				}
			}
			else if (normals[i].x < -0.1f)
			{
				float lSizeFactor = 1/4f;
				float hSizeFactor = 1/2f;
				
				// The two x-facing sides lay U along length using the vertex's z, with the same
				// 1/4 per unit.
				uvs[i].x = 0.5f-(Mathf.Sign(vertices[i].z)*length*lSizeFactor);
				if (vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f+(1f*hSizeFactor);
				}
				else
				{
					uvs[i].y = 0.5f-(1f*hSizeFactor);
				}
			}
			else if (normals[i].x > 0.1f)
			{
				float lSizeFactor = 1/4f;
				float hSizeFactor = 1/2f;
				
				uvs[i].x = 0.5f-(Mathf.Sign(vertices[i].z)*length*lSizeFactor);
				if (vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f+(1f*hSizeFactor);
				}
				else
				{
					uvs[i].y = 0.5f-(1f*hSizeFactor);
				}
			}
		}
		
		mesh.uv = uvs;
	}

	/// <summary>
	/// Sets UVs by fixed vertex indices instead of normals, so it relies on the cube mesh having at
	/// least 24 vertices in that face order. Indices 4–7 get the top mapping at 1/8 per unit.
	/// Indices 8–15 use width at 1/4, and 16–23 use length at 1/8, since lSizeFactor is never
	/// reassigned.
	/// </summary>
	public void SetupUVs_old()
	{
		// 		(1 unit == 1m)
		//	4 - 5
		//     |   |
		//    6 - 7
		// i
		// 1m x 1m -> 0.125m x 0.125m on texture
		
		//	12 - 13
		//     |    |
		//	14 - 15
		// w
		// 1m x 0.5m -> 0.25m x 0.5m on texture
		
		//	16 - 17
		//     |    |
		//	18 - 19
		// l
		// 1m x 0.5m -> 0.25m x 0.5m on texture
		
		//	20 - 21
		//     |    |
		//	22 - 23
		// l
		// 1m x 0.5m -> 0.25m x 0.5m on texture
		
		//	8 - 9
		//     |   |
		//	10 - 11
		// w
		// 1m x 0.5m -> 0.25m x 0.5m on texture
		
		
		Mesh mesh = cub.GetComponent<MeshFilter>().mesh;
		Vector2[] uvs = mesh.uv;
		float wSizeFactor = 1/8f;
		float lSizeFactor = 1/8f;
		
		uvs[4].x = 0.5f+(width*wSizeFactor);
		uvs[6].x = 0.5f-(width*wSizeFactor);
		uvs[5].x = 0.5f-(width*wSizeFactor);
		uvs[7].x = 0.5f+(width*wSizeFactor);
		uvs[4].y = 0.5f+(length*lSizeFactor);
		uvs[6].y = 0.5f+(length*lSizeFactor);
		uvs[5].y = 0.5f-(length*lSizeFactor);
		uvs[7].y = 0.5f-(length*lSizeFactor);
		
		wSizeFactor = 1/4f;
		float hSizeFactor = 1/2f;
		
		uvs[12].x = 0.5f-(width*wSizeFactor);
		uvs[14].x = 0.5f+(width*wSizeFactor);
		uvs[13].x = 0.5f+(width*wSizeFactor);
		uvs[15].x = 0.5f-(width*wSizeFactor);
		uvs[12].y = 0.5f-hSizeFactor;
		uvs[14].y = 0.5f-hSizeFactor;
		uvs[13].y = 0.5f+hSizeFactor;
		uvs[15].y = 0.5f+hSizeFactor;
		
		uvs[8].x = 0.5f+(width*wSizeFactor);
		uvs[10].x = 0.5f-(width*wSizeFactor);
		uvs[9].x = 0.5f-(width*wSizeFactor);
		uvs[11].x = 0.5f+(width*wSizeFactor);
		uvs[8].y = 0.5f-hSizeFactor;
		uvs[10].y = 0.5f-hSizeFactor;
		uvs[9].y = 0.5f+hSizeFactor;
		uvs[11].y = 0.5f+hSizeFactor;
		
		
		uvs[16].x = 0.5f+(length*lSizeFactor);
		uvs[18].x = 0.5f-(length*lSizeFactor);
		uvs[17].x = 0.5f-(length*lSizeFactor);
		uvs[19].x = 0.5f+(length*lSizeFactor);
		uvs[16].y = 0.5f-hSizeFactor;
		uvs[18].y = 0.5f-hSizeFactor;
		uvs[17].y = 0.5f+hSizeFactor;
		uvs[19].y = 0.5f+hSizeFactor;
		
		uvs[20].x = 0.5f-(length*lSizeFactor);
		uvs[22].x = 0.5f+(length*lSizeFactor);
		uvs[21].x = 0.5f+(length*lSizeFactor);
		uvs[23].x = 0.5f-(length*lSizeFactor);
		uvs[20].y = 0.5f-hSizeFactor;
		uvs[22].y = 0.5f-hSizeFactor;
		uvs[21].y = 0.5f+hSizeFactor;
		uvs[23].y = 0.5f+hSizeFactor;

		
		mesh.uv = uvs;
	}
}
