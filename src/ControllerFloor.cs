/*
 * Builds a flat floor block that can be resized in the editor. While the editor is not in play
 * mode, Update reads pose and size from a remote-control cube and clamps the size. Setup then
 * sizes the central block and four optional margin strips, and SetupUVs rewrites the block's
 * texture coordinates to match. Sizes pass through the length and width fields, so the clamps must
 * run before Setup and SetupUVs read them. Once the level reports it is in place, PrepareForGame
 * freezes bumpy surfaces, moves every child up to this object's parent and destroys this
 * controller object, leaving only the built pieces.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerFloor : ControllerGeneric
{
	//keep this objects forever
	public GameObject cub;
	
	/// <summary>
	/// Size along local z, taken from the remote's z scale; Update keeps it at least 0.0001, and
	/// width gets the same floor.
	/// </summary>
	public float length = 1f;
	public float width = 1f;
	/// <summary>
	/// Thickness of the left and right margin strips; Setup raises it to at least 0.01, and width
	/// minus twice this is what remains for the central block.
	/// </summary>
	private float marginLateralWidth = 0.1f;
	/// <summary>
	/// Thickness of the forward and back strips, clamped to at least 0.01 like the lateral one;
	/// length minus twice this is left for the block.
	/// </summary>
	private float marginForwardWidth = 0.1f;

	//margins as children
	[HideInInspector]
	public GameObject cubMarginLeft, cubMarginRight, cubMarginForward, cubMarginBack;
	[HideInInspector]
	public GameObject theCollider;

	/// <summary>
	/// Last value pushed to cub.isStatic, so SetStatic writes only when the requested value
	/// differs.
	/// </summary>
	private bool staticState = false;
	
	public override void OnLevelInPlace(Transform levelTransform)
	{
		base.OnLevelInPlace(levelTransform);
		
		// Acts only when the level now in place is the root of this object's hierarchy, so
		// controllers under other roots ignore the event.
		if (levelTransform == transform.root)
		{
			PrepareForGame();
		}
	}
	
	public void PrepareForGame()
	{
		BumpySurface[] bs = GetComponentsInChildren<BumpySurface>();
		foreach (BumpySurface b in bs)
		{
			b.FreezeBumps();
		}

		// Names are set before the children are moved out, since the pieces keep these names after
		// this object is gone.
		SetNames();
		SetParenting();

		// The prefix marks the object as doomed, because Destroy in play mode only takes effect at
		// the end of the frame; edit mode needs DestroyImmediate instead.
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
	
	//do remote control scaling and positioning calls here inside Update instead of OnDrawGizmos
	//fixed a bug related to the reset rig call
	//some calls were trying to run before the rc object had finished its Start routine
	//if called from OnDrawGizmos.
	void Update()
	{
		// Runs only in the editor outside play mode; in a player build or in play mode nothing
		// below runs.
		if (!Application.isEditor || Application.isPlaying)
		{
			return;
		}
		
		SetupRemoteControl();
		
		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
			// The controller's own scale stays 1, so the size lives only in length and width and
			// in the child scales that Setup computes.
			transform.localScale = Vector3.one;
		}

		if (length < 0.0001f)
		{
			length = 0.0001f;
		}
		if (width < 0.0001f)
		{
			width = 0.0001f;
		}

		//display the thin floor
		if (remoteControl != null)
		{
			// Thickness is forced back to floorHeight every frame, so dragging the remote's y
			// scale has no lasting effect; with manualScale the value goes into the remote's scale
			// field rather than its transform.
			if (remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(remoteControl.scale.x, floorHeight, remoteControl.scale.z);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(width, floorHeight, length);
			}
		}

		// Setup and SetupUVs both read width and length, so they must run after the clamps above.
		Setup();
		SetupUVs();
	}
	
	private void Setup()
	{
		//children should always be kept as ground did
		AssureParenting();
		
		SetNames();

		if (marginLateralWidth < 0.01f)
		{
			marginLateralWidth = 0.01f;
		}
		if (marginForwardWidth < 0.01f)
		{
			marginForwardWidth = 0.01f;
		}

		// Margins are used only when all four references are set; if any one is missing, the block
		// alone covers the full width and length.
		bool hasMargins = false;
		if (cubMarginBack != null && cubMarginForward != null
				&& cubMarginLeft != null && cubMarginRight != null)
		{
			hasMargins = true;
		}

		// The block is lowered by half the floor thickness, so a centred mesh has its top at the
		// controller's origin.
		cub.transform.localPosition = new Vector3(0, -floorHeight * 0.5f, 0);
		if (!hasMargins)
		{
			//scale for mesh with side margins (0.25 base)
			cub.transform.localScale = new Vector3(width, floorHeight / 0.25f, length);
		}
		else
		{
			// Example with width 2, length 4, floorHeight 0.5 and both margins 0.1: the block
			// scale becomes (1.8, 2, 3.8), the forward strip sits at z = 2 − 0.05 = 1.95 with
			// scale (1.8, 0.5, 0.1) / 0.25 = (7.2, 2, 0.4), and the side strips sit at x = ±0.95.
			cub.transform.localScale = new Vector3(width - 2 * marginLateralWidth, floorHeight / 0.25f,
				length - 2 * marginForwardWidth);

			//margin meshes are built on a 0.25 base
			cubMarginForward.transform.localPosition = Vector3.forward * ((length * 0.5f) - (marginForwardWidth * 0.5f));
			cubMarginForward.transform.localScale = new Vector3(width - 2 * marginLateralWidth, floorHeight, marginForwardWidth) / 0.25f;

			cubMarginBack.transform.localPosition = Vector3.back * ((length * 0.5f) - (marginForwardWidth * 0.5f));
			cubMarginBack.transform.localScale = new Vector3(width - 2 * marginLateralWidth, floorHeight, marginForwardWidth) / 0.25f;

			cubMarginRight.transform.localPosition = Vector3.right * ((width * 0.5f) - (marginLateralWidth * 0.5f));
			cubMarginRight.transform.localScale = new Vector3(marginLateralWidth, floorHeight, length) / 0.25f;

			cubMarginLeft.transform.localPosition = Vector3.left * ((width * 0.5f) - (marginLateralWidth * 0.5f));
			cubMarginLeft.transform.localScale = new Vector3(marginLateralWidth, floorHeight, length) / 0.25f;

			//if built
			if (theCollider != null)
			{
				// The collider covers the full outer footprint, margins included, at one floor
				// thickness.
				theCollider.transform.localScale = new Vector3(width, floorHeight, length);
			}
		}
	}
	
	private void SetStatic(bool newStaticState = true)
	{
		if (newStaticState != staticState)
		{
			staticState = newStaticState;
			cub.isStatic = staticState;
		}
	}
	
	private void SetParenting()
	{
		// Moving a child away shrinks the list, so index 0 is always the next child; the loop ends
		// when none remain.
		int i = transform.childCount;
		while (i > 0)
		{
			transform.GetChild(0).parent = transform.parent; //move child to parent container
			i = transform.childCount; //update count
		}
	}
	
	/// <summary>
	/// The block name is reset on every call before the suffix is appended, so repeated calls never
	/// stack up "Slippery".
	/// </summary>
	private void SetNames()
	{
		//for debugging purposes keep things neat
		cub.name = "FloorBlock";
		
		//for game concept purposes
		if (gameObject.tag == "slippery")
		{
			cub.name += "Slippery";
			//don't name the margin pieces, let them use their own tag the ugly way
			//but it's less resource intensive than all the components the other way
		}
	}

	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();
			// Appends this controller's name to the generated remote name; the new remote starts
			// at this object's pose, with thickness floorHeight.
			remoteControl.gameObject.name += name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			//display the thin floor
			remoteControl.gameObject.transform.localScale = new Vector3(width, floorHeight, length);
		}
	}
	
	/// <summary>
	/// The base copies the other remote's transform; this adds its placement parent and alignment
	/// settings.
	/// </summary>
	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);
	}
	
	public void SetupUVs()
	{
		// Reading MeshFilter.mesh gives this object its own mesh instance, so the shared mesh
		// asset is left unchanged.
		Mesh mesh = cub.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		Vector2[] uvs = mesh.uv;
		Vector3[] normals = mesh.normals;
		float horizScale;
		float vertScale;
// ReSharper disable once ForCanBeConvertedToForeach
		for (int i = 0; i < normals.Length; i++)
		{
			// Faces are told apart by vertex normal; bottom-facing vertices match no branch and
			// keep their UVs. Mathf.Sign returns 1 for 0, so a vertex at x = 0 maps like a
			// positive one.
			if (normals[i].y > 0.1f)
			{
				horizScale = 0.125f;
				vertScale = 0.125f;

				// Example: width 2 gives u = 0.5 ± 0.25, so the texture spreads with the floor
				// size instead of stretching.
				uvs[i].x = 0.5f + Mathf.Sign(vertices[i].x) * width * horizScale;
				uvs[i].y = 0.5f + Mathf.Sign(vertices[i].z) * length * vertScale;
			}
			else if (normals[i].z > 0.1f)
			{
				horizScale = 0.25f;
				vertScale = 0.5f;

				uvs[i].x = 0.5f + Mathf.Sign(vertices[i].x) * width * horizScale;
				// Side faces span the full texture height: upper vertices get v = 1 and lower ones
				// get v = 0.
				if (vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f + vertScale;
				}
				else
				{
					uvs[i].y = 0.5f - vertScale;
				}
			}
			else if (normals[i].z < -0.1f)
			{
				horizScale = 0.25f;
				vertScale = 0.5f;

				// The back face negates the sign, so u runs the opposite way from the front face.
				uvs[i].x = 0.5f - Mathf.Sign(vertices[i].x) * width * horizScale;
				if (vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f + vertScale;
				}
				else
				{
					uvs[i].y = 0.5f - vertScale;
				}
			}
			else if (normals[i].x < -0.1f)
			{
				horizScale = 0.25f;
				vertScale = 0.5f;

				// Left and right faces measure along z, using length instead of width.
				uvs[i].x = 0.5f - Mathf.Sign(vertices[i].z) * length * horizScale;
				if (vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f + vertScale;
				}
				else
				{
					uvs[i].y = 0.5f - vertScale;
				}
			}
			else if (normals[i].x > 0.1f)
			{
				horizScale = 0.25f;
				vertScale = 0.5f;

				uvs[i].x = 0.5f - Mathf.Sign(vertices[i].z) * length * horizScale;
				if (vertices[i].y > 0.1f)
				{
					uvs[i].y = 0.5f + vertScale;
				}
				else
				{
					uvs[i].y = 0.5f - vertScale;
				}
			}
		}

		// The arrays read from the mesh are copies, so the changes apply only once they are
		// assigned back.
		mesh.uv = uvs;
		
	}

}
