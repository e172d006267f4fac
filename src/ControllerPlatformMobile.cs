/*
 * Lets a moving platform be laid out in the editor through a body handle plus start and finish
 * handles, then converts it into a runtime PlatformMobile. On first Update outside play mode, a
 * RemoteControl is created and given a PresetsPlatformMobile built from the start and finish
 * prefabs. The body handle and the finish handle are both placed relative to the start handle.
 * Each editor Update then copies pose, length and width from the handle, clamps them, and sizes
 * cube and its UVs. PrepareForGame adds PlatformMobile to cube with start and finish offsets, then
 * destroys start, finish and this controller. CopyFromRemoteControl rebuilds another controller's
 * handle alignments onto this one's.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerPlatformMobile : ControllerGeneric
{
	public GameObject cube;
	
	public Object controllerStartPrefab;
	public Object controllerFinishPrefab;
	public GameObject start;
	public GameObject finish;
	
	public float startDelay;
	public float pause;
	/// <summary>
	/// unit is the fixed y scale forced onto the handle. The cube's own height instead comes from
	/// floorHeight.
	/// </summary>
	private float unit = 0.5f;
	
	public float length = 1f;
	public float width = 1f;
	public float speed = 1f;

	 #region ControllerGeneric implementation

	public override void OnLevelInPlace (Transform levelTransform)
	{
		base.OnLevelInPlace(levelTransform);
		if (levelTransform == transform.root)
		{
			PrepareForGame();
		}
	}


	#endregion
	
	#region GameplayPreparation
	
	public void PrepareForGame()
	{
		SetNames();
		SetParenting();
		
		

		PlatformMobile p = cube.AddComponent<PlatformMobile>();
		// Offsets are world-space differences from this controller's position. A start at (0, 0,
		// -2) with the controller at the origin gives (0, 0, -2).
		p.startPositionOffset = start.transform.position -transform.position;
		p.finishPositionOffset = finish.transform.position - transform.position ;
		p.delay = startDelay;
		p.pause = pause;
		p.speed = speed;
		
		name = "will_destroy_" + name;
		if (Application.isPlaying)
		{
			// start and finish are removed together with the controller, leaving cube carrying its
			// PlatformMobile.
			Destroy(start);
			Destroy(finish);
			Destroy(gameObject);
		}
		else
		{
			DestroyImmediate(start);
			DestroyImmediate(finish);
			DestroyImmediate(gameObject);
		}
	}
	#endregion
	
	void Update()
	{
		if(!Application.isEditor || Application.isPlaying)
		{
			return;
		}
		
		SetupRemoteControl();
		
		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			// z scale feeds length and x scale feeds width, matching the (width, unit, length)
			// scale written back below.
			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
		}		

		
		// The tiny floor of 0.0001 keeps the cube's scale from reaching zero.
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
			if (remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(remoteControl.scale.x, unit, remoteControl.scale.z);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(width, unit, length);
			}
		}
		
		
		Setup();
	}
	
	void Setup()
	{
		AssureParenting();
		// The cube is lowered by half of floorHeight and made four times floorHeight tall. A
		// floorHeight of 0.25 gives y -0.125 and a height of 1.
		cube.transform.localPosition = new Vector3( 0, -floorHeight* 0.5f, 0);
		cube.transform.localEulerAngles = new Vector3(0, 0, 0);
		cube.transform.localScale = new Vector3(width ,floorHeight * 4f, length);
		// The UVs are refreshed on every Setup, so the texture spacing follows the current width
		// and length.
		SetupUVs();
	}

	
	private void SetParenting()
	{
		int numberOfChildrens = transform.childCount;
		while (numberOfChildrens > 0)
		{
			// Reparenting removes the child from this transform, so index 0 is always the next one
			// until none remain.
			transform.GetChild(0).parent = transform.parent;
			numberOfChildrens = transform.childCount;
		}
	}
	
	private void SetNames()
	{
		cube.name = "Platform Mobile";
	}
	
	public void SetupRemoteControl()
	{
		// Daca nu avem un RemoteControl trebuie sa il setam
		if (remoteControl == null)
		{			
			InitRemoteControl();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			
			remoteControl.gameObject.transform.localScale = new Vector3(width, unit ,length);
			
			PresetsPlatformMobile p = remoteControl.gameObject.AddComponent<PresetsPlatformMobile>();
			
			p.SetupControllerStart(controllerStartPrefab);
			p.SetupControllerFinish(controllerFinishPrefab);

			// The start handle is placed length units behind the controller along world -z.
			p.controllerStart.remoteControl.transform.position = transform.position + Vector3.back * length;
			// The body handle and the finish handle both use the start handle as placement parent
			// with the same X, Y and Z alignments. Only the finish also gets alignZOffset =
			// length, so a length of 3 gives an offset of 3.
			remoteControl.SetPlacementParent(p.controllerStart.remoteControl);
			remoteControl.alignX = BoxAlignment.Center;
			remoteControl.alignY = BoxAlignment.RightIn;
			remoteControl.alignZ = BoxAlignment.RightOut;
			
			
			p.controllerFinish.remoteControl.SetPlacementParent(p.controllerStart.remoteControl);
			p.controllerFinish.remoteControl.alignX = BoxAlignment.Center;
			p.controllerFinish.remoteControl.alignY = BoxAlignment.RightIn;
			p.controllerFinish.remoteControl.alignZ = BoxAlignment.RightOut;
			p.controllerFinish.remoteControl.alignZOffset = length;
		}
	}
	
	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl (rc);		
		

		// rc is the source handle: control is its controller and prc its presets, while pNew
		// belongs to this controller's own handle.
		ControllerPlatformMobile control = rc.controller.GetComponent<ControllerPlatformMobile>();

		PresetsPlatformMobile prc = rc.gameObject.GetComponent<PresetsPlatformMobile>();
		PresetsPlatformMobile pNew = remoteControl.gameObject.GetComponent<PresetsPlatformMobile>();
		
		// The finish offsets and all alignments are cleared before positions are copied from the
		// source. They are then restored from the source afterwards.
		pNew.controllerFinish.remoteControl.alignXOffset = 0f;
		pNew.controllerFinish.remoteControl.alignYOffset = 0f;
		pNew.controllerFinish.remoteControl.alignZOffset = 0f;
		
		remoteControl.alignX = BoxAlignment.None;
		remoteControl.alignY = BoxAlignment.None;
		remoteControl.alignZ = BoxAlignment.None;
		
		
		pNew.controllerFinish.remoteControl.alignX = BoxAlignment.None;
		pNew.controllerFinish.remoteControl.alignY = BoxAlignment.None;
		pNew.controllerFinish.remoteControl.alignZ = BoxAlignment.None;
		
		// Start and finish take the world positions of the source controller's start and finish
		// objects, and the body handle takes the source handle's position.
		pNew.SetPositionControllerStart(control.start.transform.position);
		pNew.SetPositionControllerFinish(control.finish.transform.position);
		
		remoteControl.SetPosition(rc.transform.position);
		
		// The start handle reuses the source start handle's placement parent object as is.
		pNew.controllerStart.remoteControl.SetPlacementParent(prc.controllerStart.remoteControl.placementParent);
		pNew.controllerStart.remoteControl.alignX = prc.controllerStart.remoteControl.alignX;
		pNew.controllerStart.remoteControl.alignY = prc.controllerStart.remoteControl.alignY;
		pNew.controllerStart.remoteControl.alignZ = prc.controllerStart.remoteControl.alignZ;
		pNew.controllerStart.remoteControl.alignXOffset = prc.controllerStart.remoteControl.alignXOffset;
		pNew.controllerStart.remoteControl.alignYOffset = prc.controllerStart.remoteControl.alignYOffset;
		pNew.controllerStart.remoteControl.alignZOffset = prc.controllerStart.remoteControl.alignZOffset;		
		
		
		// A source body handle that was aligned to its own start handle is pointed at this
		// controller's start handle instead. Any other parent object is reused unchanged.
		if (control.remoteControl.placementParent == prc.controllerStart.remoteControl)
		{
			remoteControl.SetPlacementParent(pNew.controllerStart.remoteControl);
		}
		else
		{
			remoteControl.SetPlacementParent(control.remoteControl.placementParent);
		}
		
		remoteControl.alignX = control.remoteControl.alignX;
		remoteControl.alignY = control.remoteControl.alignY;
		remoteControl.alignZ = control.remoteControl.alignZ;
		remoteControl.alignXOffset = control.remoteControl.alignXOffset;
		remoteControl.alignYOffset = control.remoteControl.alignYOffset;
		remoteControl.alignZOffset = control.remoteControl.alignZOffset;		
		
		// The finish handle gets the same remapping as the body handle above.
		if (prc.controllerFinish.remoteControl.placementParent == prc.controllerStart.remoteControl)
		{
			pNew.controllerFinish.remoteControl.SetPlacementParent(pNew.controllerStart.remoteControl);
		}
		else 
		{
			pNew.controllerFinish.remoteControl.SetPlacementParent(prc.controllerFinish.remoteControl.placementParent);
		}
		pNew.controllerFinish.remoteControl.alignX = prc.controllerFinish.remoteControl.alignX;
		pNew.controllerFinish.remoteControl.alignY = prc.controllerFinish.remoteControl.alignY;
		pNew.controllerFinish.remoteControl.alignZ = prc.controllerFinish.remoteControl.alignZ;
		pNew.controllerFinish.remoteControl.alignXOffset = prc.controllerFinish.remoteControl.alignXOffset;
		pNew.controllerFinish.remoteControl.alignYOffset = prc.controllerFinish.remoteControl.alignYOffset;
		pNew.controllerFinish.remoteControl.alignZOffset = prc.controllerFinish.remoteControl.alignZOffset;		
	
		// Timing settings go to the new presets rather than to this controller's fields.
		pNew.startDelay =  control.startDelay;
		pNew.speed = control.speed;
		pNew.pause = control.pause;
	}

// - - - - - - - - - - - - - - - - -
	
	public void SetupUVs()
	{
		Mesh mesh = cube.GetComponent<MeshFilter>().mesh;
		
		Vector3[] vert = mesh.vertices;
		Vector2[] uv = mesh.uv;
		Vector3[] normals = mesh.normals;
		

		for (int i = 0; i < normals.Length; i++)
		{
			// Top side
			if (normals[i].y > 0.1f)
			{
				float distX = 0.125f;
				float distY = 0.125f;
				uv[i].x = 0.5f + Mathf.Sign(vert[i].x) * width * distX;
				uv[i].y = 0.5f + Mathf.Sign(vert[i].z) * length * distY;				
			}
			// Bottom side
			else if (normals[i].y < -0.1f)
			{
				float distX = 0.125f;
				float distY = 0.125f;
				uv[i].x = 0.5f + Mathf.Sign(vert[i].x) * width * distX;
				uv[i].y = 0.5f + Mathf.Sign(vert[i].z) * length * distY;					
			}
			// Front side
			else if (normals[i].z > 0.1f)
			{
				// On the front, u = 0.5 ± width * 0.25 by the sign of x, and v is 1 for vertices
				// above y 0.1 and 0 otherwise. Width 2 gives u 0 or 1.
				float distX = 0.25f;
				float distY = 0.5f;
				uv[i].x = 0.5f + Mathf.Sign(vert[i].x) * width * distX;
				if (vert[i].y > 0.1f)
				{
					uv[i].y = 0.5f + distY;
				}
				else
				{
					uv[i].y = 0.5f - distY;
				}
			}
			// Back side
			else if (normals[i].z < -0.1f)
			{
				float distX = 0.25f;
				float distY = 0.5f;
				// The back flips the sign so that u runs the opposite way along x.
				uv[i].x = 0.5f - Mathf.Sign(vert[i].x) * width * distX;
				if(vert[i].y > 0.1f)
				{
					uv[i].y = 0.5f + distY ;
				}
				else
				{
					uv[i].y = 0.5f - distY;
				}
			}
			// Left side 
			else if (normals[i].x < -0.1f)
			{
				float distX = 0.25f;
				float distY = 0.5f;
				// Both side faces use length along z in place of width, with u flipped by the
				// minus sign. Length 4 gives u -0.5 or 1.5.
				uv[i].x = 0.5f - Mathf.Sign(vert[i].z) * length * distX;
				if(vert[i].y > 0.1f)
				{
					uv[i].y = 0.5f + distY ;
				}
				else
				{
					uv[i].y = 0.5f - distY;
				}
			}
			// Right side
			else if (normals[i].x > 0.1f)
			{
				float distX = 0.25f;
				float distY = 0.5f;
				uv[i].x = 0.5f - Mathf.Sign(vert[i].z) * length * distX;
				if(vert[i].y > 0.1f)
				{
					uv[i].y = 0.5f + distY;
				}
				else
				{
					uv[i].y = 0.5f - distY;
				}
			}
		}
		
		mesh.uv = uv;
	}

	/// <summary>
	/// Sets the same kind of box mapping by fixed indices 0 to 23, relying on the cube mesh's
	/// vertex order. On indices 0 to 3, length runs along u and width along v.
	/// </summary>
	public void SetupUVs_old()
	{
		Mesh mesh = cube.GetComponent<MeshFilter>().mesh;
		
		Vector2[] uv = mesh.uv;
		
		float distX = 0.125f;
		float distY = 0.125f;
		
		// top  - verticals
		uv[4].x = 0.5f + width  * distX;
		uv[6].x = 0.5f - width * distX;
		uv[5].x = 0.5f - width * distX;
		uv[7].x = 0.5f + width * distX;		
		
		//top  - horizontals
		uv[4].y = 0.5f + length * distY;
		uv[6].y = 0.5f + length * distY;
		uv[5].y = 0.5f - length * distY;
		uv[7].y = 0.5f - length * distY;
		
		//bottom
		uv[0].x = 0.5f - length * distX;
		uv[0].y = 0.5f - width * distY;
		uv[1].x = 0.5f + length * distX;
		uv[1].y = 0.5f + width * distY;
		uv[2].x = 0.5f - length * distX;
		uv[2].y = 0.5f + width * distY;
		uv[3].x = 0.5f + length * distX;
		uv[3].y = 0.5f - width * distY;
		
		
		
		distX = 0.25f;
		distY = 0.5f;
		
		// Front --- vertical 
		uv[12].x = 0.5f - width  * distX;
		uv[14].x = 0.5f + width * distX;
		uv[13].x = 0.5f + width * distX;
		uv[15].x = 0.5f - width * distX;
		
		// Front ---  horizontal
		uv[12].y = 0.5f - distY;
		uv[14].y = 0.5f - distY;
		uv[13].y = 0.5f + distY;
		uv[15].y = 0.5f + distY;		
		
		// back - vertical
		uv[8].x = 0.5f + width  * distX;
		uv[10].x = 0.5f - width * distX;
		uv[9].x = 0.5f - width * distX;
		uv[11].x = 0.5f + width * distX;
		
		// back - horizontal
		uv[8].y = 0.5f - distY;
		uv[10].y = 0.5f - distY;
		uv[9].y = 0.5f + distY;
		uv[11].y = 0.5f + distY;	
		
		
		
		//Right - vertical
		uv[16].x = 0.5f + length  * distX;
		uv[18].x = 0.5f - length * distX;
		uv[17].x = 0.5f - length * distX;
		uv[19].x = 0.5f + length * distX;
		
		//Right - horizontal
		uv[16].y = 0.5f - distY;
		uv[18].y = 0.5f - distY;
		uv[17].y = 0.5f + distY;
		uv[19].y = 0.5f + distY;	
		
		//Left - vertical
		uv[20].x = 0.5f - length  * distX;
		uv[22].x = 0.5f + length * distX;
		uv[21].x = 0.5f + length * distX;
		uv[23].x = 0.5f - length * distX;
		
		//Left - horizontal
		uv[20].y = 0.5f - distY;
		uv[22].y = 0.5f - distY;
		uv[21].y = 0.5f + distY;
		uv[23].y = 0.5f + distY;	
		
		mesh.uv = uv;
	}
}
