/*
 * Edits a box wall in the editor and removes the editing wrapper once the level is placed.
 * Edit-mode Update copies the remote control's pose and scale onto this object while the remote
 * control is active and keeps height, width and depth at 0.0001 or more. It then rewrites the
 * cube's UVs so the texture repeats by the wall's size instead of stretching. PrepareForGame
 * renames the cube, moves the children out and destroys this controller object.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class ControllerWall : ControllerGeneric
{
	public GameObject cube;

	public float height = 1.0f;
	public float width = 1.0f;
	public float depth = 1.0f;
	
	private bool staticState;
	
	public override void OnLevelInPlace (Transform levelTransform)
	{
		base.OnLevelInPlace (levelTransform);
		
		if (levelTransform == transform.root) 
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
	
	void Update()
	{
		if ( !Application.isEditor || Application.isPlaying )
		{
			return;
		}
		
		SetupRemoteControl();
		
		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position; 
			transform.rotation = remoteControl.transform.rotation; 
			// The scale goes onto this transform itself, and the same three values become the
			// sizes used for UV tiling.
			transform.localScale = remoteControl.transform.localScale; 
		
			height = remoteControl.transform.localScale.y;
			width = remoteControl.transform.localScale.x;
			depth = remoteControl.transform.localScale.z;
		}
		
		// The 0.0001 floor keeps each size above zero, so a face never collapses to a zero UV
		// span.
		if (height < 0.0001f)
			height = 0.0001f;
		if (width < 0.0001f)
			width = 0.0001f;
		if (depth < 0.0001f)
			depth = 0.0001f;

		if (remoteControl != null)
		{
			if (remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y, remoteControl.scale.z);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(width, height, depth);
			}
		}
		
		Setup();
		SetupUVs();
	}

	private void Setup()
	{
		AssureParenting();
	}
	
	private void SetStatic(bool newStaticState = true)
	{
		// The cube's isStatic is changed only when the request differs from the cached
		// staticState.
		if (newStaticState != staticState)
		{
			staticState = newStaticState;
			cube.isStatic = staticState;
		}
	}
	
	private void SetParenting()
	{
		// Child 0 is taken on each pass, since reparenting shifts the rest down, until no child
		// remains.
		while (transform.childCount > 0) 
		{
			transform.GetChild(0).parent = transform.parent;
		}
	}
	
	private void SetNames()
	{
		cube.name = "Wall";
	}
	
	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, depth);
		}
	}
	
	public override void CopyFromRemoteControl (RemoteControl rc)
	{
		base.CopyFromRemoteControl (rc);
		CopyParentingFromRemoteControl(rc);
	}

	public void SetupUVs()
	{
		// MeshFilter.mesh gives this renderer its own copy of the mesh, so the UV edits do not
		// reach the shared asset.
		Mesh mesh = cube.GetComponent<MeshFilter>().mesh;
		Vector2[] uvs = mesh.uv;
		Vector3[] Normales = mesh.normals;
		Vector3[] Vertices = mesh.vertices;
		
		float MultiFactor = 2.5f;
		float MultiFactor2 = 2.5f;
		
		float Multiplier;
		float Multiplier2 = 1.0f;
		// Each vertex is placed at a face corner by the signs of its two in-face coordinates. Its
		// UV lies 2.5 × size / 2 from 0.5, which gives 2.5 texture repeats per unit. On a front
		// face of width 2 and height 1, a vertex with x > 0 and y < 0 gets U 3.0 and V −0.75.
		for (int i=0; i < Vertices.Length; i++)
		{
			// Normals are compared exactly with the six axis directions, and a vertex that matches
			// none keeps its UV. Mathf.Sign returns 1 for 0, so a coordinate of 0 counts as
			// positive.
			Vector3 normnormale = Normales[i].normalized;
			Vector3 VerticePozitie = Vertices[i];
			
			if (normnormale == Vector3.left || normnormale == Vector3.right)
			{
				Multiplier = Mathf.Sign(VerticePozitie.z);
				Multiplier2 = Mathf.Sign(VerticePozitie.y);
				uvs[i].x = 0.5f + Multiplier * MultiFactor * depth/2;
				uvs[i].y = 0.5f + Multiplier2 * MultiFactor2 * height/2;
			}
			else if (normnormale == Vector3.forward || normnormale == Vector3.back)
			{
				Multiplier = Mathf.Sign(VerticePozitie.x);
				Multiplier2 = Mathf.Sign(VerticePozitie.y);
				uvs[i].x = 0.5f + Multiplier * MultiFactor * width/2;
				uvs[i].y = 0.5f + Multiplier2 * MultiFactor2 * height/2;
			}
			else if (normnormale == Vector3.up || normnormale == Vector3.down)
			{
				Multiplier = Mathf.Sign(VerticePozitie.x);
				Multiplier2 = Mathf.Sign(VerticePozitie.z);
				uvs[i].x = 0.5f + Multiplier * MultiFactor * width/2;
				uvs[i].y = 0.5f + Multiplier2 * MultiFactor2 * depth/2;
			}
		}
		
		mesh.uv = uvs;
	}
}
