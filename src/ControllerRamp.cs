/*
 * Builds a ramp piece of a chosen type. Update does work only in the editor outside play mode.
 * There it copies pose and scale from a remote-control handle, clamps width, height and length,
 * and keeps the ramp named for its type. It also spreads the U range of the ramp's slanted faces
 * with its width. PrepareForGame names the ramp, moves it to this object's parent and destroys the
 * controller.
 */
using UnityEngine;

public class ControllerRamp : ControllerGeneric 
{

	public GameObject ramp;

	/// <summary>
	/// Last static flag applied to the ramp; SetStatic changes ramp.isStatic only when the
	/// requested value differs.
	/// </summary>
	private bool staticState;

	public float length = 1f;
	public float width = 1f;
	public float height = 1f;
	public JumpRampType rampType = JumpRampType.Flat;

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
			width = remoteControl.transform.localScale.x;
			height = remoteControl.transform.localScale.y;
			length = remoteControl.transform.localScale.z;
			// The whole handle scale is applied to this object, and each dimension is read from
			// one axis.
			transform.localScale = remoteControl.transform.localScale;
		}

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
		
		// Names are applied again each frame, so a change of rampType shows at once.
		SetNames();
	}
	
	void SetStatic (bool newStaticState= true)
	{
		if (newStaticState != staticState)
		{
			staticState = newStaticState;
			ramp.isStatic = staticState;
		}
	}
	
	void SetParenting ()
	{
		ramp.transform.parent = transform.parent;
	}
	
	/// <summary>
	/// The name is "Ramp" followed by the type, such as RampCurved; a type not listed keeps just
	/// "Ramp".
	/// </summary>
	void SetNames ()
	{
		ramp.name = "Ramp";
		if (rampType == JumpRampType.Curved)
		{
			ramp.name += "Curved";
		}
		else if (rampType == JumpRampType.Flat)
		{
			ramp.name += "Flat";
		}
		else if (rampType == JumpRampType.Circular)
		{
			ramp.name += "Circular";
		}
	}
	
	public void SetupRemoteControl() 
	{
		
		if (remoteControl == null) 
		{
			InitRemoteControl();
			
			remoteControl.gameObject.name += name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);
			remoteControl.gameObject.AddComponent<PresetsRamp>();
		}
	}

	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);
	}

	/// <summary>
	/// Only vertices whose normal is not along a single axis get a new U. It is centred on 0.5 and
	/// extends a third of half the width on each side. Example: width 3 gives u = 0.5 ± 0.5, that
	/// is 0 or 1. V is not changed.
	/// </summary>
	public void SetupUVs()
	{
		float curvedWidth = 1/3f;
		
		Mesh mesh = ramp.GetComponent<MeshFilter>().mesh;
		Vector2[] uvs = mesh.uv;
		Vector3[] normals = mesh.normals;
		Vector3[] vertices = mesh.vertices;
		
		for (int i = 0; i < vertices.Length; i++)
		{
			if (!isAxisAligned(normals[i]))
			{
				float xFactor = Mathf.Sign(vertices[i].x);
				uvs[i].x = 0.5f+(xFactor*curvedWidth*(width/2f));
			}
		}
		
		mesh.uv = uvs;
	}
	
	bool isAxisAligned (Vector3 n)
	{
		// Uses exact zero comparisons, so a normal counts as axis-aligned only when two components
		// are exactly 0; a slightly tilted normal takes the slanted path.
		if ((n.x == 0f && n.y == 0f)
		    || (n.x == 0f && n.z == 0f)
		    || (n.y == 0f && n.z == 0f))
		{
			return true;
		}
		return false;
	}
}
