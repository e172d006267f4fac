/*
 * Keeps a balance platform's parts sized in the editor and turns them into a runtime
 * PlatformBalance once the level is in place. While the editor is not playing, Update first makes
 * sure a RemoteControl handle exists. It then copies position, rotation, lungime and latime from
 * the handle, clamps them, and rescales cub and the nuts in Setup before rewriting cub's UVs. On
 * level placement, PrepareForGame renames the parts, moves them to this object's parent, adds a
 * configured PlatformBalance to cub and destroys this controller object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerPlatformBalance : ControllerGeneric 
{	
	public GameObject cub;
	public GameObject nutRight;
	public GameObject nutLeft;
	
	public bool includeNuts;	
	public bool autoMovement;
	public float startDelay;
	
	private float unit = 1f;
	public float lungime = 10f;
	public float latime = 1f;
	private float grosime = 0.5f;	
	/// <summary>
	/// With includeNuts set, nutWidth is taken off each side of cub. For latime 2, cub's x scale
	/// becomes 2 - 0.262 = 1.738 and the nuts sit at ±(1 - 0.131) = ±0.869.
	/// </summary>
	private float nutWidth = 0.131f;
	public float unghiMaxim = 15f;
	
	public float autoMovementSpeed = 10f;
	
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
	
		// By this point SetParenting has moved cub out from under this object, so cub and the
		// added component outlive the destroy below.
		PlatformBalance p = cub.AddComponent<PlatformBalance>();
		p.angleLimit = unghiMaxim;
		p.autoMovement = autoMovement;
		p.autoMovementSpeed = autoMovementSpeed;
		p.autoMovementStartDelay = startDelay;
		
		
		// Destroy only takes effect at the end of the frame in play mode, while edit mode requires
		// DestroyImmediate.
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
#endregion


#region RemoteControl
	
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
			// The handle's z scale drives lungime and its x scale drives latime. Its y scale is
			// reset to grosime * unit further down.
			lungime = remoteControl.transform.localScale.z;
			latime = remoteControl.transform.localScale.x;
		}		
		
		// Both sizes are clamped to at least 1, so lungime - 0.25 and latime - 2 * nutWidth stay
		// positive.
		if (lungime < 1f)
		{
			lungime = 1f;
		}
		
		if (latime < 1f)
		{
			latime = 1f;
		}
		
		if (remoteControl != null)
		{
			// With manualScale only the height in remoteControl.scale is overwritten. Otherwise
			// the handle's whole scale is rebuilt, which also pushes the clamped sizes back onto
			// it.
			if (remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(remoteControl.scale.x, grosime * unit, remoteControl.scale.z);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(latime, grosime * unit  , lungime);
			}
		}		
		
		
		Setup();
		SetupUVs();
		
	}
	
	void Setup()
	{
		AssureParenting();
		if (cub != null)
		{
			cub.transform.localPosition = Vector3.zero;
			// The -90° turn about x lays cub's local y along the parent's z and its local z
			// upward. That is why lungime goes into scale y and grosime into scale z, matching the
			// handle's (latime, grosime, lungime) layout. For lungime 10, scale y is 9.75.
			cub.transform.localEulerAngles = Vector3.right * -90;
			if (includeNuts)
			{
				cub.transform.localScale = new Vector3((latime - 2 * nutWidth )/ unit, (lungime - 0.25f )/unit , grosime / unit);
			}
			else
			{
				cub.transform.localScale = new Vector3(latime / unit, (lungime - 0.25f) / unit ,grosime / unit );
			}
		}
		
		if (nutLeft != null)
		{
			if (includeNuts)
			{
				nutLeft.transform.localPosition = Vector3.left * (latime * 0.5f - nutWidth);
			}
			else
			{
				nutLeft.transform.localPosition = Vector3.left * (latime * 0.5f);				
			}
		}
		
		if (nutRight != null)
		{
			if (includeNuts)
			{
				nutRight.transform.localPosition = Vector3.right * (latime * 0.5f - nutWidth);
			}
			else
			{
				nutRight.transform.localPosition = Vector3.right * (latime* 0.5f);				
			}
		}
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
			
			remoteControl.gameObject.transform.localScale = new Vector3(latime, grosime * unit, lungime);
			remoteControl.gameObject.AddComponent<PresetsPlatformBalance>();
		}
	}
	
	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl (rc);		
		CopyParentingFromRemoteControl(rc);
	}
#endregion

//- - - - - - - - - - - - - - - - - - -
//       P R I V A T E   F U N C T I O N S
//- - - - - - - - - - - - - - - - - - -
	
	private void SetParenting()
	{
		int numberOfChildrens = transform.childCount;
		while (numberOfChildrens > 0)
		{
			// Reparenting removes the child from this transform, so index 0 always holds the next
			// remaining child until childCount reaches 0.
			transform.GetChild(0).parent = transform.parent;
			numberOfChildrens = transform.childCount;
		}
	}
	
	private void SetNames()
	{
		cub.name = "Platform Balance";
		if( nutLeft != null)
		{
			nutLeft.name = "Platform Balance Nut Left";
		}
		if (nutRight != null)
		{
			nutRight.name = "Platform Balance Nut Right";			
		}
	}
	
	public void SetupUVs()
	{
		Mesh mesh = cub.GetComponent<MeshFilter>().mesh;
		Vector2[] uv = mesh.uv;
		Vector3[] vert = mesh.vertices;
		Vector3[] normals = mesh.normals;
		
		
		
		float distX = 0.125f;
		float distY = 0.25f;
		
		// Vertices whose normal exactly equals forward or back get u = 0.5 ± latime * 0.125 by the
		// sign of x. Their v is 0 where y == 0 and -lungime * 0.25 otherwise. For latime 1 and
		// lungime 10 that gives u 0.375 or 0.625 and v 0 or -2.5.
		for (int i = 0; i < vert.Length; i++)
		{
			// Daca suntem fata sau spate
			
			if (normals[i] == Vector3.forward || normals[i] == Vector3.back)
			{
				if (vert[i].y == 0f)
				{
					if (vert[i].x < 0)
					{
						uv[i].x = 0.5f - latime * distX;
						uv[i].y = 0f;
					}
					else
					{
						uv[i].x = 0.5f + latime * distX;
						uv[i].y = 0f;
					}
				}
				else
				{
					if (vert[i].x < 0)
					{
						uv[i].x = 0.5f - latime * distX;
						uv[i].y = -lungime * distY;
					}
					else
					{
						uv[i].x = 0.5f + latime * distX;
						uv[i].y = -lungime * distY;
						
					}
				}
			}
		}
		
		// Indices 8 to 27 are then overwritten directly, which relies on the mesh having at least
		// 28 vertices in this order. For latime 2, indices 8 to 15 get u 0 or 1.
		distX = 0.25f;
		distY = 1f;
		// fata
		uv[8].x = 0.5f -distX * latime;
		uv[8].y = 0f;
		uv[9].x = 0.5f + distX * latime;
		uv[9].y = distY;
		uv[10].x = 0.5f + distX * latime;
		uv[10].y = 0f;
		uv[11].x = 0.5f - distX * latime;
		uv[11].y = distY;
		
		// spate
		uv[12].x = 0.5f -distX * latime;
		uv[12].y = 0f;
		uv[13].x = 0.5f + distX * latime;
		uv[13].y = distY;
		uv[14].x = 0.5f + distX * latime;
		uv[14].y = 0f;
		uv[15].x = 0.5f - distX * latime;
		uv[15].y = distY;
		
		// From index 16 on, u scales with lungime instead of latime. For lungime 10, u is 0 or
		// ±2.5 and v is 0 or 1.
		distX = 0.25f;
		// sus
		uv[16].x = 0f;
		uv[16].y = 0f;
		uv[17].x = distX * lungime;
		uv[17].y = distY;
		uv[18].x = distX * lungime;
		uv[18].y = 0f;
		uv[19].x = -distX * lungime;
		uv[19].y = 0f;
		
		// jos
		uv[20].x = 0f;
		uv[20].y = distY;
		uv[21].x = -distX * lungime;
		uv[21].y = distY;
		uv[22].x = 0f;
		uv[22].y = 0f;
		uv[23].x = distX* lungime;
		uv[23].y = distY;
		
		// stanga
		uv[24].x = distX* lungime;
		uv[24].y = 0f;
		uv[25].x = -distX* lungime;
		uv[25].y = 0f;
		uv[26].x = 0f;
		uv[26].y = distY;
		uv[27].x = -distX* lungime;
		uv[27].y = distY;
		
		// mesh.uv returns a copy of the array, so the edits apply only once assigned back.
		mesh.uv = uv;
	}
}
