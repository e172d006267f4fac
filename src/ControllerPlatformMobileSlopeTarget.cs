/*
 * Draws an edit-mode copy of the sloped platform's shape that follows another platform's handle
 * (platformRC) in rotation and size but keeps its own position. Update passes those values through
 * this object's own handle. Setup then lays out the slab and four prisms with the same formulas
 * and shared thickness as ControllerPlatformMobileSlope, recomputing every frame with no size
 * cache.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerPlatformMobileSlopeTarget : ControllerGeneric
{
	public GameObject prisma1;
	public GameObject prisma2;
	public GameObject cub;
	public GameObject prisma3;
	public GameObject prisma4;
	
	private static float unit = 0.25f;
	
	public float length=10; //lungimea cubului
	public float height=6; //inaltimea cubului
	public float width=1; //latimea cubului
	public float unghiRampa;

	public RemoteControl platformRC;

	void Update()
	{
		if (!Application.isEditor || Application.isPlaying)
		{
			return;
		}
		
		// When the platform handle is missing, the target is removed at once and nothing else
		// runs. DestroyImmediate is used because this code runs only in edit mode.
		if (platformRC == null)
		{
			DestroyImmediate(gameObject);
			
			return;
		}
		
		SetupRemoteControl();

		if (IsRemoteControlActive())
		{
			// Rotation and scale are forced from the platform handle each frame, so dragging only
			// moves this target. Its sizes are then read from the scale, as in the platform
			// controller, but without the minimum clamps.
			remoteControl.transform.rotation = platformRC.transform.rotation;
			remoteControl.transform.localScale = platformRC.transform.localScale;
			transform.position = remoteControl.transform.position;
	        transform.rotation = remoteControl.transform.rotation;
			length = remoteControl.transform.localScale.z;
			height = remoteControl.transform.localScale.y;
			width = remoteControl.transform.localScale.x;
		}
		
		Setup();
	}
	
	void Setup()
	{
		AssureParenting();

		// Reads the platform controller's static thickness, so both controllers build the same
		// profile from the same sizes.
		float platformMobileSlopeHeight = ControllerPlatformMobileSlope.platformMobileSlopeHeight;
		
		Vector3 positionCube = Vector3.zero;
		Vector3 scaleCube = Vector3.one;
		Vector3 rotationCube = new Vector3(0,0,0);
		
		float lungimeDiagonala = Mathf.Sqrt(length*length + (height-2*platformMobileSlopeHeight)*(height-2*platformMobileSlopeHeight));//Pitagora
		float lungimeCub = Mathf.Sqrt(lungimeDiagonala*lungimeDiagonala-platformMobileSlopeHeight*platformMobileSlopeHeight);//Inca o teorema a lui Pitagora
		float unghiInaltime = Mathf.Acos(length/lungimeDiagonala)*Mathf.Rad2Deg;
		float unghiLungime = Mathf.Acos(lungimeCub/lungimeDiagonala)*Mathf.Rad2Deg;
		float unghiRampa = unghiInaltime+unghiLungime;
		
		positionCube = new Vector3(0, height*0.5f, length*0.5f);
		scaleCube.z = lungimeCub/unit;
		scaleCube.y = platformMobileSlopeHeight/unit;
		scaleCube.x = width/unit;
		rotationCube.x = -unghiRampa;
		
		float lungimePrisma = (height-platformMobileSlopeHeight)/Mathf.Sin(unghiRampa*Mathf.Deg2Rad);//Sinusr
		float inaltimeLibera = lungimePrisma-lungimeCub;
		float inaltimeConstructieLibera = inaltimeLibera*Mathf.Sin(unghiRampa*Mathf.Deg2Rad);

		float rampaOffsetX = platformMobileSlopeHeight*Mathf.Cos((90-unghiRampa)*Mathf.Deg2Rad);
		
		Vector3 scalePrisma2 = Vector3.one;
		scalePrisma2.y = inaltimeLibera/unit;
		scalePrisma2.z = platformMobileSlopeHeight/unit;
		scalePrisma2.x = width/unit;
		
		
		if (cub != null)
		{
			cub.transform.localPosition = positionCube - new Vector3(0, height/2, length/2);
			cub.transform.localEulerAngles = rotationCube;
			cub.transform.localScale = scaleCube;
		}
		
		if (prisma1 != null)
		{
			prisma1.transform.localPosition = Vector3.zero - new Vector3(0, height/2, length/2);
			prisma1.transform.localEulerAngles = new Vector3(90, 0, 0);
			prisma1.transform.localScale = scalePrisma2;
		}
		
		if (prisma2 != null)
		{
			prisma2.transform.localPosition = new Vector3(0 , inaltimeConstructieLibera, rampaOffsetX) - new Vector3(0, height/2, length/2);
			prisma2.transform.localEulerAngles = new Vector3(90+unghiRampa, 180, 0);
			prisma2.transform.localScale = scalePrisma2;
		}
		
		if (prisma3 != null)
		{
			prisma3.transform.localPosition = new Vector3(0 , height-inaltimeConstructieLibera, length-rampaOffsetX) - new Vector3(0, height/2, length/2);
			prisma3.transform.localEulerAngles = new Vector3(-90+unghiRampa, 180, 0);
			prisma3.transform.localScale = scalePrisma2;
		}
		
		if (prisma4 != null)
		{
			prisma4.transform.localPosition = new Vector3(0 , height , length) - new Vector3(0, height/2, length/2);
			prisma4.transform.localEulerAngles = new Vector3(-90, 0, 0);
			prisma4.transform.localScale = scalePrisma2;
		}
	}
		
	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();

			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
	        remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);

			// Unlike the platform's handle, this one gets no presets or start/finish handles and
			// is flagged as neither destroyable nor duplicable.
			remoteControl.destroyable = false;
			remoteControl.duplicable = false;
		}
	}
	
	public void SetupUVs()
	{

	}
}
