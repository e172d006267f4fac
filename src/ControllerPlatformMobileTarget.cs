/*
 * Keeps a flat, floor-thick box under an edit-mode target that takes its rotation and scale from a
 * platform handle but moves by its own handle; the target deletes itself once platformRC is
 * missing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerPlatformMobileTarget : ControllerGeneric
{
	/// <summary>
	/// This is used only for the handle's initial y scale; Update never reads the handle's y back.
	/// </summary>
	private float unit = 0.5f;
	
	public GameObject cub;
	
	public float lungime=1; //lungimea cubului
	public float latime=1; //latimea cubului
	
	public RemoteControl platformRC;

	void Update()
	{
		if (!Application.isEditor || Application.isPlaying)
		{
			return;
		}
		
		if (platformRC == null)
		{
			DestroyImmediate(gameObject);
			
			return;
		}
		
		SetupRemoteControl();

		if (IsRemoteControlActive())
		{
			remoteControl.transform.rotation = platformRC.transform.rotation;
			remoteControl.transform.localScale = platformRC.transform.localScale;
			transform.position = remoteControl.transform.position;
	        transform.rotation = remoteControl.transform.rotation;
			lungime = remoteControl.transform.localScale.z;
			latime = remoteControl.transform.localScale.x;
		}
		
		Setup();
	}
	
	void Setup()
	{
		AssureParenting();
		
		// The box is centred half of floorHeight below the target's origin. Its y scale,
		// floorHeight / 0.25, ignores the handle's height.
		cub.transform.localPosition = new Vector3(0, -ControllerGeneric.floorHeight*0.5f, 0);
		cub.transform.localEulerAngles = Vector3.zero;
		cub.transform.localScale = new Vector3(latime, floorHeight/0.25f, lungime);
	}

	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();

			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
	        remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(latime, unit, lungime);

			remoteControl.destroyable = false;
			remoteControl.duplicable = false;
		}
	}
	
	public void SetupUVs()
	{
	
	}
}
