/*
 * Builds a pushable box whose physical and visual size follow its editing dimensions. Update does
 * work only in the editor outside play mode. There it copies the pose and full scale from a
 * remote-control handle, clamps the three dimensions and rewrites the box's UVs. PrepareForGame
 * turns the dimensions into mass and adds the runtime push behaviour to the box. It then moves the
 * box to this object's parent and destroys the controller.
 */
using UnityEngine;

public class ControllerPushBox : ControllerGeneric 
{

	public GameObject box;
	
	public float length = 1f;
	public float width = 1f;
	public float height = 1f;
	public float density = 3f;
	
	/// <summary>
	/// Only PushObjectType.box gets its UVs rewritten; other types keep the mesh's own UVs.
	/// </summary>
	public PushObjectType objectType = PushObjectType.box;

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
		// Mass is volume times density, so a 1×1×2 box at density 3 weighs 6; this reads the
		// dimensions as last clamped in the editor.
		box.GetComponent<Rigidbody>().mass = (length*height*width*density);
		box.GetComponent<Rigidbody>().maxAngularVelocity = 20f;
		
		// The push behaviour goes on the box itself, which stays in the level after the controller
		// is destroyed.
		PushObject po = box.AddComponent<PushObject>();
		po.fallDistance = 400f;

		SetParenting();
		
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
	

	// -------------------------------------------------------------------------------------------
	// FRAME CYCLE METHODS -----------------------------------------------------------------------
	// -------------------------------------------------------------------------------------------
	
	void Update() 
	{
		if (!Application.isEditor || Application.isPlaying) 
		{
			return;
		}

		SetupRemoteControl();
		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			// The whole handle scale is applied to this object, and each dimension is read from
			// one axis.
			transform.localScale = remoteControl.transform.localScale;
		
			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
			height = remoteControl.transform.localScale.y;
		}
		
		
		// A tiny positive floor keeps the volume and the UV extents above zero.
		if (length < 0.0001f)
		{
			length = 0.0001f;
		}
		
		if (width < 0.0001f)
		{
			width = 0.0001f;
		}
		
		if (height < 0.0001f)
		{
			height = 0.0001f;
		}

		if (remoteControl != null)
		{
			if (remoteControl.manualScale)
			{
				// With manual scale, the stored scale is reassigned unchanged; otherwise the
				// handle is resized to the clamped dimensions.
				remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y, remoteControl.scale.z);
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
	}

	void SetParenting ()
	{
		box.transform.parent = transform.parent;
	}

	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);
	}
	
	public void SetupRemoteControl() 
	{
		
		if (remoteControl == null) 
		{
			InitRemoteControl();
			
			remoteControl.gameObject.name += name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			// The handle starts at unit scale, not at the current dimensions. Later Update calls
			// either read the dimensions from it while it is active, or resize it to them.
			remoteControl.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}


	/// <summary>
	/// Each face maps its two in-plane axes to 0 on the negative side and to the full dimension on
	/// the positive side, so the texture repeats once per unit. Example: width 3 and length 2 give
	/// top corners from (0,0) to (3,2).
	/// </summary>
	public void SetupUVs ()
	{
		if (objectType == PushObjectType.box)
		{
			Mesh mesh = box.GetComponent<MeshFilter>().mesh;
			Vector3[] vertices = mesh.vertices;
			Vector2[] uvs = mesh.uv;
			Vector3[] normals = mesh.normals;
			
			float wSizeFactor = 1f;
			float lSizeFactor = 1f;
			

			for (int i = 0; i < normals.Length; i++)
			{
				if (normals[i].y > 0.1f)
				{
					float xFactor;
					if (vertices[i].x < 0f)
					{
						xFactor = 0f;
					}
					else
					{
						xFactor = width;
					}
					
					
					float zFactor;
					if (vertices[i].z < 0f)
					{
						zFactor = 0f;
					}
					else
					{
						zFactor = length;
					}
					uvs[i].x = xFactor*wSizeFactor;
					uvs[i].y = zFactor*lSizeFactor;
				}
				else if (normals[i].y < -0.1f)
				{
					float xFactor;
					if (vertices[i].x < 0f)
					{
						xFactor = 0f;
					}
					else
					{
						xFactor = width;
					}
					
					
					float zFactor;
					if (vertices[i].z < 0f)
					{
						zFactor = 0f;
					}
					else
					{
						zFactor = length;
					}
					uvs[i].x = xFactor*wSizeFactor;
					uvs[i].y = zFactor*lSizeFactor;
				}
				else if (normals[i].z > 0.1f)
				{
					float xFactor;
					if (vertices[i].x < 0f)
					{
						xFactor = 0f;
					}
					else
					{
						xFactor = width;
					}
					
					
					float yFactor;
					if (vertices[i].y < 0f)
					{
						yFactor = 0f;
					}
					else
					{
						yFactor = height;
					}
					uvs[i].x = xFactor*wSizeFactor;
					uvs[i].y = yFactor*lSizeFactor;
				}
				else if (normals[i].z < -0.1f)
				{
					float xFactor;
					if (vertices[i].x < 0f)
					{
						xFactor = 0f;
					}
					else
					{
						xFactor = width;
					}
					
					
					float yFactor;
					if (vertices[i].y < 0f)
					{
						yFactor = 0f;
					}
					else
					{
						yFactor = height;
					}
					uvs[i].x = xFactor*wSizeFactor;
					uvs[i].y = yFactor*lSizeFactor;
				}
				else if (normals[i].x < -0.1f)
				{
					// Faces along x use length for U and height for V.
					float zFactor;
					if (vertices[i].z < 0f)
					{
						zFactor = 0f;
					}
					else
					{
						zFactor = length;
					}
					
					
					float yFactor;
					if (vertices[i].y < 0f)
					{
						yFactor = 0f;
					}
					else
					{
						yFactor = height;
					}
					uvs[i].x = zFactor*wSizeFactor;
					uvs[i].y = yFactor*lSizeFactor;
				}
				else if (normals[i].x > 0.1f)
				{
					float zFactor;
					if (vertices[i].z < 0f)
					{
						zFactor = 0f;
					}
					else
					{
						zFactor = length;
					}
					
					
					float yFactor;
					if (vertices[i].y < 0f)
					{
						yFactor = 0f;
					}
					else
					{
						yFactor = height;
					}
					uvs[i].x = zFactor*wSizeFactor;
					uvs[i].y = yFactor*lSizeFactor;
				}
			}
			
			mesh.uv = uvs;
		}
	}

	/// <summary>
	/// Sets the same style of mapping by fixed indices 0–23, so it depends on the mesh's vertex
	/// order and needs at least 24 vertices.
	/// </summary>
	public void SetupUVs_old()
	{
		if (objectType == PushObjectType.box)
		{
			Mesh mesh = box.GetComponent<MeshFilter>().mesh;
			Vector2[] uvs = mesh.uv;
			float wSizeFactor = 1f;
			float lSizeFactor = 1f;
			
			
			uvs[4].x = 0f;
			uvs[4].y = 0f;
			uvs[5].x = width*wSizeFactor;
			uvs[5].y = height*lSizeFactor;
			uvs[6].x = width*wSizeFactor;
			uvs[6].y = 0f;
			uvs[7].x = 0f;
			uvs[7].y = height*lSizeFactor;
			
			uvs[0].x = 0f;
			uvs[0].y = 0f;
			uvs[1].x = width*wSizeFactor;
			uvs[1].y = height*lSizeFactor;
			uvs[2].x = 0f;
			uvs[2].y = height*lSizeFactor;
			uvs[3].x = width*wSizeFactor;
			uvs[3].y = 0f;
			
			uvs[12].x = 0f;
			uvs[12].y = 0f;
			uvs[13].x = height*wSizeFactor;
			uvs[13].y = length*lSizeFactor;
			uvs[14].x = height*wSizeFactor;
			uvs[14].y = 0f;
			uvs[15].x = 0f;
			uvs[15].y = length*lSizeFactor;
			
			uvs[20].x = 0f;
			uvs[20].y = 0f;
			uvs[21].x = height*wSizeFactor;
			uvs[21].y = length*lSizeFactor;
			uvs[22].x = height*wSizeFactor;
			uvs[22].y = 0f;
			uvs[23].x = 0f;
			uvs[23].y = length*lSizeFactor;
			
			uvs[8].x = width*wSizeFactor;
			uvs[8].y = 0f;
			uvs[9].x = 0f;
			uvs[9].y = length*lSizeFactor;
			uvs[10].x = 0f;
			uvs[10].y = 0f;
			uvs[11].x = width*wSizeFactor;
			uvs[11].y = length*lSizeFactor;
			
			uvs[16].x = width*wSizeFactor;
			uvs[16].y = 0f;
			uvs[17].x = 0f;
			uvs[17].y = length*lSizeFactor;
			uvs[18].x = 0f;
			uvs[18].y = 0f;
			uvs[19].x = width*wSizeFactor;
			uvs[19].y = length*lSizeFactor;
			
			
			mesh.uv = uvs;
		}
	}
}
