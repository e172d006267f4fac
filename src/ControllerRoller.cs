/*
 * Edits a roller obstacle in the editor and turns it into its runtime form once the level is
 * placed. In edit mode, Update follows the linked remote control's pose and size while it is
 * active and keeps length, width and height at 0.5 or more. It then lays out the roller, nuts and
 * pivot centers and rewrites the roller mesh's V coordinates to match. When OnLevelInPlace
 * receives this object's root, PrepareForGame names the parts, moves the children out, attaches a
 * Roller with the chosen motion settings and destroys this controller object.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class ControllerRoller : ControllerGeneric
{
	public GameObject roller;
	
	/// <summary>
	/// Divisor for every roller scale axis; at 1 each scale equals the size in world units.
	/// </summary>
	private float unit = 1f;
	
	public GameObject centerFront; //pivot knot front		
	public GameObject nutFront;
	public GameObject centerBack; //pivot knot back	
	public GameObject nutBack;
	
	public bool includeNuts;
    public bool isElliptical;

    private float nutOffset;
	
	//Size
	public float length = 10.0f;
	public float width = 3.0f;
	public float height = 3.0f;
	
	private float nutLength = 0.1f;

	//Properties
	public float maxAngle = 15f;
	public bool yoyoLoop;
	
	public float rotationSpeed = 10f;
	public float startDelay = 0;
	
	public override void OnLevelInPlace (Transform levelTransform)
	{
		base.OnLevelInPlace (levelTransform);
		
		// Only a call for this object's own root prepares it for the game; calls for other
		// transforms run just the base handling.
		if (levelTransform == transform.root) 
		{
			PrepareForGame();
		}
	}
	
	public void PrepareForGame()
	{
		SetNames();
		// The children must leave this object before it is destroyed below, or they would be
		// destroyed with it.
		SetParenting();
		
		// Copies the editor settings onto a Roller on the roller part, so they are kept after this
		// controller is gone.
		Roller roll = roller.AddComponent<Roller>();
		roll.angleLimit = maxAngle;
		roll.yoyoLoop = yoyoLoop;
		roll.rotationSpeed = rotationSpeed;
		roll.startDelay = startDelay;
		
		// In play mode Destroy only takes effect at the end of the frame, so the prefix marks the
		// object until then; edit mode needs DestroyImmediate because Destroy is not allowed
		// there.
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
		// ExecuteInEditMode makes Update fire while editing; this check limits the work to the
		// editor outside play mode.
		if ( !Application.isEditor || Application.isPlaying )
		{
			return;
		}

		if (needsRefresh)
		{
			// Clearing uvsOriginal makes SetupUVs capture the mesh UVs again later in this frame.
			uvsOriginal = null;
			needsRefresh = false;
		}


		SetupRemoteControl();
		
		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position; 
			transform.rotation = remoteControl.transform.rotation;

			length = remoteControl.transform.localScale.z;
			width = remoteControl.transform.localScale.x;
			height = remoteControl.transform.localScale.y;

            // A round roller ties height to width, so only an elliptical one keeps a separate
            // height.
            if (!isElliptical)
            {
                height = width;
            }
		}
		
		// Lower bound of 0.5 for each size; a length of 0.2 taken from the remote control becomes
		// 0.5.
		if (length < 0.5f)
		{
			length = 0.5f;
		}
		
		if (width < 0.5f)
		{
			width = 0.5f;
		}
		
		if (height < 0.5f)
		{
			height = 0.5f;
		}

		if (remoteControl != null)
		{
			if (remoteControl.manualScale)
			{
				// We lock some of the scale sizes, keeping y locked since it's its own logic and base size component
                remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.transform.localScale.y, remoteControl.scale.z);
			}
			else
			{
				// We scale using the base size component
                remoteControl.transform.localScale = new Vector3(width, height, length);
			}
		}
		
		Setup();
		SetupUVs();
	}

	private void Setup()
	{
		AssureParenting();

		roller.transform.localPosition = Vector3.zero;
		// With nuts, the pivots sit nutLength inside each end: length 10 and nutLength 0.1 put
		// them at z = ±4.9. Without nuts they sit at the ends, ±5.
		if (includeNuts)
		{
			// The roller's local Y axis takes the length and its Z axis the height, while nuts and
			// centers are placed along Z. With nuts, the body is shortened by twice (nutLength −
			// nutOffset).
			roller.transform.localScale = new Vector3(width/unit, (length - 2 * (nutLength - nutOffset))/unit, height/unit);
				
			nutFront.transform.localPosition = - Vector3.forward * (length * 0.5f - nutLength);
			nutBack.transform.localPosition = Vector3.forward * (length * 0.5f - nutLength);

			centerFront.transform.localPosition = - Vector3.forward * (length * 0.5f - nutLength);
			centerBack.transform.localPosition = Vector3.forward * (length * 0.5f - nutLength);
		}
		else
		{
			roller.transform.localScale = new Vector3(width/unit, length/unit, height/unit);
				
			nutFront.transform.localPosition = - Vector3.forward * (length * 0.5f - nutOffset);
			nutBack.transform.localPosition = Vector3.forward * (length * 0.5f - nutOffset);

			centerFront.transform.localPosition = - Vector3.forward * (length * 0.5f);
			centerBack.transform.localPosition = Vector3.forward * (length * 0.5f);
		}
	}
	
	public void SetupRemoteControl()
	{
		// Creates the remote control only once, copies this controller's pose and size onto it and
		// attaches the PresetsRoller that holds its editable settings.
		if (remoteControl == null)
		{
			InitRemoteControl();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);

            remoteControl.gameObject.AddComponent<PresetsRoller>();
		}
	}
	
	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);

        // Settings are read from the source remote control's PresetsRoller and written into this
        // controller's own. Init runs before the writes, so the copied values are the last ones
        // set.
        PresetsRoller controllerValues = rc.gameObject.GetComponent<PresetsRoller>();
        PresetsRoller rcValues = remoteControl.gameObject.GetComponent<PresetsRoller>();
        rcValues.Init();

        rcValues.includeNuts = controllerValues.includeNuts;
        rcValues.maxAngle = controllerValues.maxAngle;
        rcValues.yoyoLoop = controllerValues.yoyoLoop;
        rcValues.rotationSpeed = controllerValues.rotationSpeed;
        rcValues.startDelay = controllerValues.startDelay;
        rcValues.isElliptical = controllerValues.isElliptical;
    }

	private void SetParenting()
	{
		// Takes child 0 on each pass, because reparenting it shifts the rest down, until no child
		// remains.
		while (transform.childCount > 0) 
		{
			transform.GetChild(0).parent = transform.parent;
		}
		
		// The pivot centers then follow the roller's rotation.
		centerFront.transform.SetParent(roller.transform);
		centerBack.transform.SetParent(roller.transform);
	}

	private void SetNames()
	{
		roller.name = "Roller";
		centerFront.name = "Roller Center Front";
		centerBack.name = "Roller Center Back";
		nutFront.name = "Roller Nut Front";
		nutBack.name = "Roller Nut Back";
	}
	
	/// <summary>
	/// Mesh UVs captured when this is null or empty; Update clears it on needsRefresh to force a
	/// new capture.
	/// </summary>
	public Vector2[] uvsOriginal;

	public void SetupUVs()
	{
		// MeshFilter.mesh gives this renderer its own copy of the mesh, so the UV edits do not
		// reach the shared asset.
		Mesh mesh = roller.GetComponent<MeshFilter>().mesh;
		Vector2[] uvs = mesh.uv;
		Vector3[] Vertices = mesh.vertices;
		
		if (uvsOriginal == null)
		{
			uvsOriginal = mesh.uv;
		}

		if (uvsOriginal.Length == 0)
		{
			uvsOriginal = mesh.uv;
		}
		
		float perimeter;
		float q1Height;
		
		// perimeter approximates the ellipse as π(w+h)/2, and q1Height reduces to π/perimeter.
		// Width 3 and height 3 give a perimeter of about 9.42 and a q1Height of about 0.333.
		perimeter = Mathf.PI * (width + height) / 2f;
		q1Height = (4 * Mathf.PI) / perimeter * 0.25f;
		
		int[] tris = mesh.GetTriangles (0);  // Mash triangles by material, 0 should be the default one
		
		float tiledLength = length;
		if (includeNuts)
		{
			tiledLength = length - 2*(nutLength - nutOffset);
		}

		// Only V changes. Vertices above y 0 get 0.5 − tiledLength·q1Height/2 and the rest get 0.5
		// plus the same amount, so tiledLength 10 gives V from about −1.17 to 2.17. A vertex
		// shared by several triangles is written more than once with the same value.
		for (int i=0; i < tris.Length; i++)
		{
			int iv = tris[i];
			
			Vector3 uvVertice = Vertices[iv];
			
			if (uvVertice.y > 0f)
			{
				uvs[iv].y = 0.5f - tiledLength * q1Height/2;
			}
			else
			{
				uvs[iv].y = 0.5f + tiledLength * q1Height/2;
			}
		}

		mesh.uv = uvs;
	}
}
