/*
 * Builds a rotating propeller from a hub, a hub renderer and a set of blades. Update does work
 * only in the editor outside play mode. There it reads pose and size from a remote-control handle
 * and clamps the blade count, hub size and blade width. It rebuilds the blade objects when their
 * count changes, spaces them evenly around the hub's Z axis and rewrites the blade and hub UVs.
 * All blades share the first blade's mesh, so blade UVs are computed once per frame.
 * PrepareForGame renames the parts, moves the hub to this object's parent, adds a configured
 * Propeller to the hub and destroys the controller.
 */
using UnityEngine;

[SelectionBase]
[ExecuteInEditMode]
public class ControllerPropeller : ControllerGeneric 
{

	public GameObject propellerHub;
	public GameObject propellerHubRenderer;
	public GameObject[] propellerBlades;

	public float startAngle;
	public bool yoyoLoop;
	public float startDelay;
	public float length = 10f;
	public float width = 3f;
	public float height = 3f;
	public int bladesCount = 1;
	public float bladeWidth = 1f;
	public float hubSize = 1f; // may be changed when the user changes our width & length - we need to keep track of that
	public float maxAngle = 15f;
	public float rotationSpeed = 10f;
	

	/// <summary>
	/// Set by OnEnable, so the next Setup rebuilds the blade objects even when their count is
	/// unchanged.
	/// </summary>
	private bool refreshBlades;

	/// <summary>
	/// Filled from the hub renderer's mesh the first time SetupUVs finds it null or empty.
	/// </summary>
	public Vector2[] uvsOriginal;
	
	public override void OnLevelInPlace (Transform levelTransform) 
	{
		base.OnLevelInPlace(levelTransform);
	
		if (levelTransform == this.transform.root)
		{
			PrepareForGame();
		}
		
	}
	
	public void PrepareForGame()
	{
		SetNames();
	
		// SetParenting moves the hub out first, so the Propeller added to it next survives when
		// the controller is destroyed.
		SetParenting();
		
		Propeller p = propellerHub.AddComponent<Propeller>();
		// The runtime Propeller gets the motion settings; maxAngle becomes its angleLimit.
		p.angleLimit = maxAngle;
		p.yoyoLoop = yoyoLoop;
		p.rotationSpeed = rotationSpeed;
		p.startDelay = startDelay;
		
		
		name = "will_destroy_" + name;
  
		if (Application.isPlaying) 
		{
			Destroy(gameObject);
		} 
		else 
		{
			DestroyImmediate(gameObject);
		}
	}
	
	
	void OnEnable ()
	{	
		refreshBlades = true;
	}

	// -------------------------------------------------------------------------------------------
	// FRAME CYCLE METHODS -----------------------------------------------------------------------
	// -------------------------------------------------------------------------------------------

	void Update() 
	{
		if (!Application.isEditor || Application.isPlaying) 
		{
			return;
		}

		if (needsRefresh)
		{
			needsRefresh = false;
		}

		SetupRemoteControl();
		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			
			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
			// Height follows width, so the handle's X scale alone sets the propeller's
			// cross-section.
			height = width;
		}
		
		
		// These minimums keep the blade geometry usable: length at least 0.1, width and height at
		// least 0.5.
		if (length < 0.1f)
		{
			length = 0.1f;
		}
		
		if (width < 0.5f)
		{
			width = 0.5f;
		}
		
		if (height < 0.5f)
		{
			height = 0.5f;
		}
		
		// The order matters: hubSize is capped by height and bladeWidth by hubSize, so bladeWidth
		// never exceeds height and the square root in Setup stays real. Example: height 0.5,
		// hubSize 2 and bladeWidth 1 clamp to 0.5 and 0.5.
		bladesCount = Mathf.Clamp(bladesCount, 1, 36);
		hubSize = Mathf.Clamp(hubSize, 0.05f, height);
		bladeWidth = Mathf.Clamp(bladeWidth, 0.05f, hubSize);

		
		if (remoteControl != null)
		{
			if (remoteControl.manualScale)
			{
				// With manual scale, the stored scale takes its Y from the handle's current
				// transform; otherwise the handle is resized to width, height and length.
				remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.transform.localScale.y, remoteControl.scale.z);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(width, height, length);
			}
		}

		Setup();
		SetupUVs();
	}
	
	void Setup ()
	{
		AssureParenting();
		
		// The hub is stretched along Z to the full length, and its renderer 0.02 longer.
		propellerHub.transform.localPosition = Vector3.zero;
		float newZ = length;
		
		
		propellerHub.transform.localScale = new Vector3(hubSize, newZ, hubSize);
		propellerHubRenderer.transform.localScale = new Vector3(hubSize, newZ+0.02f, hubSize);
		
		// Keeps blade 0 and clones it up to bladesCount, with the mesh, layer and parent copied.
		// It then destroys every old blade after index 0. This needs at least one blade in the
		// array.
		if (bladesCount != propellerBlades.Length || refreshBlades)
		{
			//down here if bladesCount is decreased & going up again the blades don't work at the height are are supposed
			// to be, I've added a bool here to always run this code when editor script ON ENABLE msg is called
			refreshBlades = false;
			Mesh mesh = propellerBlades[0].GetComponent<MeshFilter>().sharedMesh;
			GameObject[] newPropellerBlades = new GameObject[bladesCount];
			newPropellerBlades[0] = propellerBlades[0];
			for (int i = 1; i < bladesCount; i++)
			{
				newPropellerBlades[i] = Instantiate(newPropellerBlades[0]);
				newPropellerBlades[i].GetComponent<MeshFilter>().sharedMesh = mesh;
				newPropellerBlades[i].layer = newPropellerBlades[0].layer;
				newPropellerBlades[i].transform.SetParent(newPropellerBlades[0].transform.parent);
				newPropellerBlades[i].name = "blade " + i;
			}
			for (int i = 1; i < propellerBlades.Length; i++)
			{
				DestroyImmediate(propellerBlades[i]);
			}
			propellerBlades = newPropellerBlades;
		}

		
		// Each blade runs the hub's length. Its height is the distance from the axis to where a
		// blade of bladeWidth meets a circle of diameter height. Example: height 3 and bladeWidth
		// 1 give sqrt(1.5² − 0.5²) ≈ 1.41.
		float tempBladeLength = newZ;
		float hypoteneuse = height/2f;
		float orthogonal = Mathf.Sqrt(hypoteneuse*hypoteneuse - bladeWidth/2f*(bladeWidth/2f));
		
		// A temporary pivot at this object's origin turns each blade. The blade is placed straight
		// up at half its height and parented to the pivot. The pivot is rotated about Z, and the
		// blade is reparented back keeping its world pose.
		GameObject tempGO = new GameObject("TMP");	
		tempGO.transform.SetParent(transform);
		
		for (int i = 0; i < propellerBlades.Length; i++)
		{
			tempGO.transform.localPosition = Vector3.zero;
			tempGO.transform.localEulerAngles = Vector3.zero;
			
			propellerBlades[i].transform.localScale = new Vector3(bladeWidth, orthogonal, tempBladeLength);
			propellerBlades[i].transform.localPosition = Vector3.up*orthogonal/2f;
			propellerBlades[i].transform.localEulerAngles = Vector3.zero;
			
			propellerBlades[i].transform.SetParent(tempGO.transform);
			// Angles are spaced evenly and offset by startAngle; 4 blades with startAngle 10 land
			// at 10, 100, 190 and 280 degrees.
			tempGO.transform.localEulerAngles = Vector3.forward*(i*(360f/propellerBlades.Length) + startAngle);

			propellerBlades[i].transform.SetParent(transform);
		}
		
		// Destroying the pivot at once keeps a new TMP object from being left in the scene each
		// frame.
		DestroyImmediate(tempGO);
	}	

	/// <summary>
	/// Runs its body only once, while there is no handle; it names the handle after this object,
	/// copies pose and size, and adds PresetsPropeller.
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
			remoteControl.gameObject.AddComponent<PresetsPropeller>();
		}
	}
	

	/// <summary>
	/// Init runs on this handle's presets before the values are copied from the source handle's
	/// PresetsPropeller; both components must exist.
	/// </summary>
	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);

		PresetsPropeller pp1 = rc.gameObject.GetComponent<PresetsPropeller>();
		PresetsPropeller pp2 = remoteControl.gameObject.GetComponent<PresetsPropeller>();
		
		pp2.Init();
		
		pp2.bladesCount = pp1.bladesCount;
		pp2.bladeWidth = pp1.bladeWidth;
		pp2.hubSize = pp1.hubSize;

		pp2.maxAngle = pp1.maxAngle;
		pp2.yoyoLoop = pp1.yoyoLoop;
		pp2.rotationSpeed = pp1.rotationSpeed;
		pp2.startDelay = pp1.startDelay;
		
	}
	
	
	void SetParenting ()
	{
		// Renderer and blades go under the hub, so the whole propeller turns as one and survives
		// the controller's destruction.
		propellerHub.transform.parent = transform.parent;
		propellerHubRenderer.transform.parent = propellerHub.transform;

		for (int i = 0; i < propellerBlades.Length; i++)
		{
			propellerBlades[i].transform.parent = propellerHub.transform;
		}
	}
	
	void SetNames ()
	{
		propellerHub.name = "Propeller Hub";
		propellerHubRenderer.name = "Propeller Hub Renderer";
		for (int i = 0; i < propellerBlades.Length; i++)
		{
			propellerBlades[i].name = "Propeller Blade " + i;
		}
	}
	
	public void SetupUVs ()
	{

		
		// Only blade 0's mesh instance is edited; the loop after it gives the same mesh to every
		// other blade as its shared mesh.
		GameObject singleBlade = propellerBlades[0];
		
		Mesh mesh = singleBlade.GetComponent<MeshFilter>().mesh;
		Vector2[] uvs = mesh.uv;
		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;
		
		
		
		float wSizeFactor = 0.5f;
		float lSizeFactor = 0.5f;
		float hSizeFactor = 0.5f;

		
		
		for (int i = 0; i < vertices.Length; i++)
		{
			// Top faces, with normal y above 0.5, map from a fixed offset at 0.08 per unit of
			// local position. Faces whose normal y is negative or any other non-zero value keep
			// their UVs.
			if (normals[i].y > 0.5f)
			{
				uvs[i].x = 0.33f + vertices[i].x * 0.08f;
				uvs[i].y = 0.9f + vertices[i].z * 0.08f;
				continue;
			}
			else if (normals[i].y == 0f)
			{
				// Faces with an X normal run U across z, from 0 to half the blade's Z scale, with
				// the two sides reversed; faces with a Z normal do the same across x with the
				// blade's X scale.
				if (normals[i].z == 0f)
				{
					if (normals[i].x > 0f) // right hand side
					{
						if (vertices[i].z > 0f)
						{
							uvs[i].x = 0f;
						}
						else
						{
							uvs[i].x = singleBlade.transform.localScale.z*lSizeFactor;
						}
					}
					else
					{
						if (vertices[i].z > 0f)
						{
							uvs[i].x = singleBlade.transform.localScale.z*lSizeFactor;
						}
						else
						{
							uvs[i].x = 0f;
						}
					}
					
					// Upper vertices get V 0. Lower ones get minus half the blade's Y scale, so a
					// blade height of 1.41 gives about −0.71.
					if (vertices[i].y > 0f)
					{
						uvs[i].y = 0f;
					}
					else
					{
						uvs[i].y = Mathf.Sign(vertices[i].y)*singleBlade.transform.localScale.y*hSizeFactor;
					}
				}
				else
				{
					if (normals[i].z < 0f)
					{
						if (vertices[i].x > 0f)
						{
							uvs[i].x = 0f;
						}
						else
						{
							uvs[i].x = singleBlade.transform.localScale.x*wSizeFactor;
						}
					}
					else
					{
						if (vertices[i].x > 0f)
						{
							uvs[i].x = singleBlade.transform.localScale.x*wSizeFactor;
						}
						else
						{
							uvs[i].x = 0f;
						}
					}
					
					if (vertices[i].y > 0f)
					{
						uvs[i].y = 0f;
					}
					else
					{
						uvs[i].y = Mathf.Sign(vertices[i].y)*singleBlade.transform.localScale.y*hSizeFactor;
					}
				}
				continue;
			}
		}

		mesh.uv = uvs;
		
		// set all other meshes with same UVs, saves uv calcs each frame
		for (int i = 1; i < propellerBlades.Length; i++)
		{
			propellerBlades[i].GetComponent<MeshFilter>().sharedMesh = mesh;
		}
		
		// SETUP THE HUB UVs
		
		mesh = propellerHubRenderer.GetComponent<MeshFilter>().mesh;
		uvs = mesh.uv;
		vertices = mesh.vertices;
		
		if (uvsOriginal == null)
		{
			uvsOriginal = mesh.uv;
		}
		
		if (uvsOriginal.Length == 0)
		{
			uvsOriginal = mesh.uv;
		}
		
		{
			// V spans lSizeFactor times length, centred on 0.5. lSizeFactor is a fixed constant
			// over the hub circumference, divided by 4, so doubling hubSize halves the span. Upper
			// vertices get the lower V.
			float circumference = Mathf.PI*hubSize;
			float tempLength = 12.566371f;
			
			lSizeFactor = (tempLength/circumference)/4f;
			int[] tris = mesh.GetTriangles(0);
			// Walking the triangle index list visits shared vertices more than once, but each
			// visit writes the same value.
			foreach (int i in tris)
			{
				Vector3 curVector = vertices[i];
				if (curVector.y > 0f)
				{
					uvs[i].y = 0.5f-((lSizeFactor*length)/2f);
				}
				else
				{
					uvs[i].y = 0.5f+((lSizeFactor*length)/2f);
					
				}
			}
		}
		
		mesh.uv = uvs;
	}
}
