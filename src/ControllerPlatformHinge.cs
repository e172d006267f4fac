/*
 * Sizes the parts of a hinged platform in the editor and hands them over to a runtime
 * PlatformHinge once the level is in place. While not playing, Update creates the RemoteControl
 * handle if needed and reads position, rotation and width from it. It then clamps width and
 * platformLenght, and Setup scales and places the platform, hinge, Balama parts and base before
 * the platform UVs are rewritten. PrepareForGame renames parts, moves platform, platformBase and
 * hinge to the parent, puts both Balama parts under platform, adds PlatformHinge and destroys this
 * controller.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerPlatformHinge : ControllerGeneric 
{	
	public GameObject hinge;
	public GameObject platformPivot;
	public GameObject platform;
	public GameObject platformBalama1;
	public GameObject platformBalama2;
	public GameObject platformBase;
	
	public float width = 1f;
	public float platformAngle;
	/// <summary>
	/// height fills both the y and z of the handle scale, and half of it becomes the platform's z
	/// thickness.
	/// </summary>
	private float height = 0.5f;

	public float platformLenght = 1f;
		
	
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
		
		PlatformHinge p = platform.AddComponent<PlatformHinge>();
		p.width = width;
		p.height = height;
		p.platformLenght = platformLenght;

		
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
			// Only the handle's x scale is read back; platformLenght comes from the field itself.
			width = remoteControl.transform.localScale.x;
		}		

		// A minimum of 0.1 keeps every derived scale positive.
		if (width < 0.1f)
		{
			width = 0.1f;
		}
		
		if (platformLenght < 0.1f)
		{
			platformLenght = 0.1f;
		}
		
		if (remoteControl != null)
		{
			if (remoteControl.manualScale)
			{
				remoteControl.scale = new Vector3(remoteControl.scale.x, height, height);
			}
			else
			{
				remoteControl.transform.localScale = new Vector3(width, height, height);
			}
		}
		
		
		Setup();
		SetupUVs();
	}
	
	void Setup()
	{
		AssureParenting();
		platform.transform.localScale = new Vector3(width, platformLenght, height * 0.5f);
		// The platform is raised by half of height plus platformLenght. With height 0.5 and length
		// 1 its centre sits at 0.75 and its lower end at 0.25.
		platform.transform.localPosition = new Vector3(0,(height+platformLenght) / 2f, 0);
		platformPivot.transform.localEulerAngles = new Vector3(platformAngle, 0, 0);
		// The hinge's y scale is (width + 0.4) / 2, so width 1 gives 0.7.
		hinge.transform.localScale = new Vector3(height, (width + 0.4f)/ 2f, height);
		
		// Each Balama part moves out by (width - 1) / 2: width 1 keeps both at the centre, while
		// width 3 puts them at ±1.
		platformBalama1.transform.localPosition = Vector3.left * (width-1) * 0.5f;
		platformBalama2.transform.localPosition = Vector3.right * (width-1) * 0.5f;
		// The base x scale is (width - 0.3) / 0.7, which is 1 at width 1 and about 2.43 at width
		// 2.
		platformBase.transform.localScale = new Vector3((width - 0.3f) / 0.7f, 1f, 1f);
		
		
	}
	
	private void SetParenting()
	{
		platform.transform.parent = transform.parent;
		platformBase.transform.parent = transform.parent;
		hinge.transform.parent =transform.parent;
		// The Balama parts are parented to platform rather than to this object's parent, so they
		// follow the platform.
		platformBalama1.transform.parent = platform.transform;
		platformBalama2.transform.parent = platform.transform;
	}
	
	private void SetNames()
	{
		platform.name = "Platform Hinge";
		hinge.name = "Platform Hinge Base Collider";
		platformBase.name = "Platform Hinge Base";		
	}
	
	private void SetupRemoteControl()
	{
		// Daca nu avem un RemoteControl trebuie sa il setam
		if (remoteControl == null)
		{			
			InitRemoteControl();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			
			remoteControl.gameObject.transform.localScale = new Vector3(width, height,height);
			remoteControl.gameObject.AddComponent<PresetsPlatformHinge>();
		}
	}
	
	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl (rc);		
		CopyParentingFromRemoteControl(rc);
		
		
		// The source controller's values are copied here and also written into this handle's
		// PresetsPlatformHinge, which SetupRemoteControl added.
		ControllerPlatformHinge c = rc.controller.GetComponent<ControllerPlatformHinge>();
		platformLenght = c.platformLenght;
		platformAngle = c.platformAngle;

		
		PresetsPlatformHinge p = remoteControl.gameObject.GetComponent<PresetsPlatformHinge>();
		p.platformLenght = c.platformLenght;
		p.platformAngle = c.platformAngle;

	}


	#endregion
	
	public void SetupUVs()
	{
		Mesh mesh = platform.GetComponent<MeshFilter>().mesh;
		
		Vector3[] vert = mesh.vertices;
		Vector2[] uv = mesh.uv;
		Vector3[] normals = mesh.normals;
		
		float xMult = 0.5f;
		float yMult = 0.5f;
		
		// Only faces whose normal z lies beyond ±0.1 are remapped, and the other vertices keep
		// their UVs. u = 0.5 ± width * 0.5 by the sign of x, and v = 0.5 ± platformLenght * 0.5 by
		// the sign of y. For width 2 and length 1 that gives u 1.5 or -0.5 and v 1 or 0.
		// Mathf.Sign treats 0 as positive.
		for (int i = 0; i < normals.Length; i++)
		{
			// Fata 
			if (normals[i].z > 0.1f) 
			{
				uv[i].x = 0.5f + Mathf.Sign(vert[i].x) * width * xMult;
				uv[i].y = 0.5f + Mathf.Sign(vert[i].y) * platformLenght * yMult;

			}			
			// Spate
			else if (normals[i].z < -0.1f)
			{
				uv[i].x = 0.5f + Mathf.Sign(vert[i].x) * width * xMult;
				uv[i].y = 0.5f + Mathf.Sign(vert[i].y) * platformLenght* yMult;
			}

		}
		
		mesh.uv = uv;
	}
	
	/// <summary>
	/// Writes the same ±width/2 and ±platformLenght/2 UVs, but by fixed indices 0 to 7, relying on
	/// the mesh's vertex order.
	/// </summary>
	public void SetupUVs_old()
	{
		Mesh mesh = platform.GetComponent<MeshFilter>().mesh;
		
		Vector2[] uv = mesh.uv;
		
		float distX = 0.5f;
		float distY = 0.5f;
		
		// Fata
		
		uv[4].x = 0.5f + width * distX;
		uv[4].y = 0.5f + platformLenght * distY;
		
		uv[5].x = 0.5f - width * distX;
		uv[5].y = 0.5f - platformLenght * distY;
		
		uv[6].x = 0.5f - width * distX;
		uv[6].y = 0.5f + platformLenght * distY;
		
		uv[7].x = 0.5f + width * distX;
		uv[7].y = 0.5f - platformLenght * distY;
		
		// Spate
		uv[0].x = 0.5f - width * distX;
		uv[0].y = 0.5f + platformLenght * distY;
		
		uv[1].x = 0.5f + width * distX;
		uv[1].y = 0.5f - platformLenght * distY;
		
		uv[2].x = 0.5f - width * distX;
		uv[2].y = 0.5f - platformLenght * distY;
		
		uv[3].x = 0.5f + width * distX;
		uv[3].y = 0.5f + platformLenght * distY;
		
		mesh.uv = uv;
	}
}
