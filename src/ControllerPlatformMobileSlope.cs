/*
 * Builds a sloped moving platform in the editor from one slab (cub) and four prisms, and turns it
 * into a game object when the level loads. While editing, Update reads position, rotation and the
 * width/height/length scale from a remote control handle and clamps the sizes. Setup then places
 * the five pieces, and SetupUVs rescales their texture coordinates. SetupRemoteControl creates the
 * handle once, along with start and finish handles it is aligned to, and CopyFromRemoteControl
 * rebuilds that alignment for a copy. PrepareForGame hands the pieces to a PlatformMobile
 * component on the slab and deletes the controller and its start and finish markers.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ControllerPlatformMobileSlope : ControllerGeneric
{
	/// <summary>
	/// Setup puts prisma1 at the near bottom corner of the box, local (0, -height/2, -length/2),
	/// and prisma4 at the far top corner; prisma2 and prisma3 are offset inward from those two
	/// corners by the same small amount.
	/// </summary>
	public GameObject prisma1;
	public GameObject prisma2;
	public GameObject cub;
	public GameObject prisma3;
	public GameObject prisma4;
	
	/// <summary>
	/// Each world size is divided by this to get a local scale, so a thickness of 0.5 becomes a
	/// scale of 2 and a width of 1 becomes 4.
	/// </summary>
	private static float unit = 0.25f;
	
	public float length=10; //lungimea cubului
	public float height=6; //inaltimea cubului
	public float width=1; //latimea cubului
	/// <summary>
	/// Static, so every instance shares one slab thickness; ControllerPlatformMobileSlopeTarget
	/// reads it too, and the clamps in Update keep length at least this value and height at least
	/// twice it.
	/// </summary>
	public static float platformMobileSlopeHeight=0.5f; //inaltimea rampei mobile
	public float speed=1; //viteza de miscare
	/// <summary>
	/// This is an output of Setup, not an input: the slab's tilt in degrees, recomputed whenever a
	/// size changes and copied as is by CopyFromRemoteControl.
	/// </summary>
	public float unghiRampa;
	
	/// <summary>
	/// These hold the sizes seen by the last full Setup. They start at zero, and Update clamps
	/// width to at least 0.0001, so the first Setup always rebuilds.
	/// </summary>
	private float widthOld;
	private float heightOld;
	private float lengthOld;
	
	/// <summary>
	/// Handed to PresetsPlatformMobileSlope when the handle is first built, to create the start and
	/// finish controllers.
	/// </summary>
	public Object controllerStartPrefab;
	public Object controllerFinishPrefab;
	
	/// <summary>
	/// Their world positions minus this controller's become the PlatformMobile start and finish
	/// offsets, and CopyFromRemoteControl reads them from the source platform.
	/// </summary>
	public GameObject start;
	public GameObject finish;
	
	/// <summary>
	/// PrepareForGame copies these into PlatformMobile.delay and PlatformMobile.pause.
	/// </summary>
	public float startDelay = 0;
	public float pause = 0;
	
	/// <summary>
	/// Comparing with transform.root means the work is done only when the level passed in is this
	/// object's own top-level transform; in that case the controller deletes itself at the end.
	/// </summary>
	public override void OnLevelInPlace(Transform levelTransform)
	{
		base.OnLevelInPlace(levelTransform);
		
		// This will be triggered only for levelblocks
		if (levelTransform == transform.root)
			PrepareForGame();
	}
	
	/// <summary>
	/// Converts the editor setup into runtime objects. Naming and reparenting come first so the
	/// pieces survive when this object is destroyed at the end. Offsets are taken in world space at
	/// this moment, so the layout left by the last edit-mode Setup is what gets frozen in.
	/// </summary>
	public void PrepareForGame()
	{
		SetNames();
		SetParenting();
		
		// The slab carries the movement, and its start and finish are stored relative to the
		// controller's position rather than the slab's.
		PlatformMobile platformComponent = cub.AddComponent<PlatformMobile>();
		platformComponent.startPositionOffset = start.transform.position - transform.position;
		platformComponent.finishPositionOffset = finish.transform.position - transform.position;
		platformComponent.delay = startDelay;
		platformComponent.pause = pause;
		platformComponent.speed = speed;
		// dependencies and dependenciesOffsets are parallel lists: entry i pairs a prism's
		// Rigidbody with its world offset from the slab, in order prisma1 to prisma4, so both
		// lists must be appended together.
		platformComponent.dependencies = new List<Rigidbody>();
		platformComponent.dependenciesOffsets = new List<Vector3>();
		
		platformComponent.dependencies.Add(prisma1.GetComponent<Rigidbody>());
		platformComponent.dependenciesOffsets.Add(prisma1.transform.position - cub.transform.position);
		
		platformComponent.dependencies.Add(prisma2.GetComponent<Rigidbody>());
		platformComponent.dependenciesOffsets.Add(prisma2.transform.position - cub.transform.position);
		
		platformComponent.dependencies.Add(prisma3.GetComponent<Rigidbody>());
		platformComponent.dependenciesOffsets.Add(prisma3.transform.position - cub.transform.position);
		
		platformComponent.dependencies.Add(prisma4.GetComponent<Rigidbody>());
		platformComponent.dependenciesOffsets.Add(prisma4.transform.position - cub.transform.position);
		
		// In play mode Destroy takes effect only at the end of the frame, so until then the object
		// can still be found under the will_destroy_ prefix.
		name = "will_destroy_" + name;
		
		// Destroy cannot be used in edit mode, so the editor path uses DestroyImmediate. Start and
		// finish go first, then the controller, whose children SetParenting has already moved out.
		if (Application.isPlaying)
		{
			Destroy(start);
			Destroy(finish);
	
			Destroy(gameObject);
		}
		else
		{
			DestroyImmediate(start);
			DestroyImmediate(finish);
			
			DestroyImmediate(gameObject);
		}
	}

	/// <summary>
	/// Edit-mode driver: copies the handle into this controller, clamps the sizes, pushes them back
	/// to the handle, then rebuilds geometry and UVs.
	/// </summary>
	void Update()
	{
        // [ExecuteInEditMode] makes Update run in the editor too; this guard stops the rest from
        // running in play mode or in a build.
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }
		
		SetupRemoteControl();

		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position;
	        transform.rotation = remoteControl.transform.rotation;
			// The handle's scale axes carry the sizes: x is width, y is height and z is length,
			// matching the scale SetupRemoteControl gives it.
			length = remoteControl.transform.localScale.z;
			height = remoteControl.transform.localScale.y;
			width = remoteControl.transform.localScale.x;
		}
		
		// These floors keep Setup's geometry defined. With length >= 0.5 and height >= 1, the
		// value under the second square root, length² + (height-1)² - 0.25, cannot go negative. At
		// the minimum, length 0.5 and height 1, the slab length is 0 and the slope is 90 degrees.
		if (length<platformMobileSlopeHeight)
			length = platformMobileSlopeHeight;
		
		if (height < 2*platformMobileSlopeHeight)
			height = 2*platformMobileSlopeHeight;
		
		if (width<0.0001f) // daca width == 0 atunci prisma1 va dispare in unity
			width = 0.0001f;
		
		// Writing the clamped sizes back keeps the handle from showing a smaller box than the one
		// that was built.
		if (remoteControl!=null)
			remoteControl.transform.localScale = new Vector3(width, height, length);
		
		// SetupUVs reads the local scales that Setup has just written, so it must run after it.
		Setup();
		SetupUVs();
	}
	
	//pune toti copii acestui controller in parintele sau
	//sterge ierarhia controllerului
	void SetParenting()
	{
		int childCount = transform.childCount;
		
		// Reparenting child 0 removes it from this transform, so the count is read again on each
		// pass and index 0 always names the next remaining child; the loop ends when none are
		// left.
		while(childCount > 0)
		{
			transform.GetChild(0).parent = transform.parent;
			
			childCount = transform.childCount;
		}
	}
	
	void SetNames()
	{
		cub.name = "Platform Mobile Slope";
		prisma1.name = "Platform Mobile Slope Prisma 1";
		prisma2.name = "Platform Mobile Slope Prisma 2";
		prisma3.name = "Platform Mobile Slope Prisma 3";
		prisma4.name = "Platform Mobile Slope Prisma 4";
	}
	
	/// <summary>
	/// Derives the slope from the box size and places the five pieces inside the box, centred on
	/// the controller's origin. All work is skipped when width, height and length equal the cached
	/// values, so piece transforms changed elsewhere are not reset until a size changes.
	/// </summary>
	void Setup()
	{
		AssureParenting();
        
		// The comparison is exact, so any change to a size, however small, triggers a full
		// rebuild.
		if (widthOld==width && heightOld==height && lengthOld==length)
			return;
		widthOld = width;
		heightOld = height;
		lengthOld = length;
		
		Vector3 positionCube = Vector3.zero;
		Vector3 scaleCube = Vector3.one;
		Vector3 rotationCube = new Vector3(0,0,0);
		
		// Worked example with length 10, height 6 and thickness 0.5: the diagonal is sqrt(100 +
		// 25) ≈ 11.18 and the slab length is sqrt(125 - 0.25) ≈ 11.17. The two angles are about
		// 26.57 and 2.56 degrees, so unghiRampa ≈ 29.13.
		float lungimeDiagonala = Mathf.Sqrt(length*length + (height-2*platformMobileSlopeHeight)*(height-2*platformMobileSlopeHeight));//Pitagora
		float lungimeCub = Mathf.Sqrt(lungimeDiagonala*lungimeDiagonala-platformMobileSlopeHeight*platformMobileSlopeHeight);//Inca o teorema a lui Pitagora
		float unghiInaltime = Mathf.Acos(length/lungimeDiagonala)*Mathf.Rad2Deg;
		float unghiLungime = Mathf.Acos(lungimeCub/lungimeDiagonala)*Mathf.Rad2Deg;
		// The slope is the diagonal's angle plus the small angle that the slab's thickness adds,
		// so a thicker slab tilts more in the same box.
		unghiRampa = unghiInaltime+unghiLungime;
		
		// positionCube is the box centre. Subtracting (0, height/2, length/2) below puts the slab
		// at local zero, and the prisms use the box's corners shifted the same way.
		positionCube = new Vector3(0, height*0.5f, length*0.5f);
		// With the example numbers, the slab's scale is (4, 2, about 44.7) and it is rotated about
		// -29.13 degrees around x.
		scaleCube.z = lungimeCub/unit;
		scaleCube.y = platformMobileSlopeHeight/unit;
		scaleCube.x = width/unit;
		rotationCube.x = -unghiRampa;
		
		
		//mecanica 2
		
		float lungimePrisma = (height-platformMobileSlopeHeight)/Mathf.Sin(unghiRampa*Mathf.Deg2Rad);//Sinusr
		// The prism height is whatever the slope still needs beyond the slab: about 5.5 / 0.487 ≈
		// 11.30 minus 11.17, so roughly 0.13. inaltimeConstructieLibera, about 0.063, is its
		// vertical rise.
		float inaltimeLibera = lungimePrisma-lungimeCub;
		float inaltimeConstructieLibera = inaltimeLibera*Mathf.Sin(unghiRampa*Mathf.Deg2Rad);
		
		// This is the horizontal shift of prisma2 from prisma1, and of prisma3 from prisma4. It
		// equals 0.5 × sin(unghiRampa), about 0.24 in the example.
		float rampaOffsetX = platformMobileSlopeHeight*Mathf.Cos((90-unghiRampa)*Mathf.Deg2Rad);
		
		// All four prisms share this scale; in the example its y is about 0.52, z is 2 and x is 4.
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
			// prisma2 is tilted by the slope plus 90 degrees and turned 180 around y; prisma3 uses
			// the slope minus 90 at the far end.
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
		
	/// <summary>
	/// Builds the handles only once, when none exists yet. The main handle takes this controller's
	/// transform and sizes, and a start handle is put length units behind it. Both the main and
	/// finish handles are aligned to the start handle, the finish handle with a z offset of length.
	/// </summary>
	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();

			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
	        remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);
			
			// PresetsPlatformMobileSlope on the handle owns the start and finish controllers, and
			// they must exist before the lines below reach their remote controls.
			PresetsPlatformMobileSlope presetsPlatformComponent = remoteControl.gameObject.AddComponent<PresetsPlatformMobileSlope>();
			presetsPlatformComponent.SetupControllerStart(controllerStartPrefab);
			presetsPlatformComponent.SetupControllerFinish(controllerFinishPrefab);
			
			presetsPlatformComponent.controllerStart.remoteControl.transform.position = transform.position + Vector3.back*length;
			remoteControl.SetPlacementParent(presetsPlatformComponent.controllerStart.remoteControl);
			remoteControl.alignX = BoxAlignment.Center;
			remoteControl.alignY = BoxAlignment.RightIn;
			remoteControl.alignZ = BoxAlignment.RightOut;
			
			presetsPlatformComponent.controllerFinish.remoteControl.SetPlacementParent(presetsPlatformComponent.controllerStart.remoteControl);
			presetsPlatformComponent.controllerFinish.remoteControl.alignX = BoxAlignment.Center;
			presetsPlatformComponent.controllerFinish.remoteControl.alignY = BoxAlignment.RightIn;
			presetsPlatformComponent.controllerFinish.remoteControl.alignZ = BoxAlignment.RightOut;
			presetsPlatformComponent.controllerFinish.remoteControl.alignZOffset = length;
		}
	}
	
	/// <summary>
	/// Makes this platform match another one, where rc is the source's handle. Alignments are
	/// switched off first, then positions are copied, then the source's alignment is reproduced. A
	/// link that pointed at the source's own start handle is redirected to this copy's start
	/// handle, so the copy is not tied to the original's start; any other placement parent is
	/// shared as is.
	/// </summary>
	override public void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		
		ControllerPlatformMobileSlope controllerParent = rc.controller.GetComponent<ControllerPlatformMobileSlope>();
		PresetsPlatformMobileSlope presetsLocal = remoteControl.gameObject.GetComponent<PresetsPlatformMobileSlope>();
		PresetsPlatformMobileSlope presetsParent = rc.gameObject.GetComponent<PresetsPlatformMobileSlope>();
		
		//dezactivam aliness-urile cat copiem din parinte
		//astfel incat placement-ul sa nu fie invalidat
		remoteControl.alignX = BoxAlignment.None;
		remoteControl.alignY = BoxAlignment.None;
		remoteControl.alignZ = BoxAlignment.None;
		
		presetsLocal.controllerFinish.remoteControl.alignX = BoxAlignment.None;
		presetsLocal.controllerFinish.remoteControl.alignY = BoxAlignment.None;
		presetsLocal.controllerFinish.remoteControl.alignZ = BoxAlignment.None;
		
		presetsLocal.SetPositionControllerStart(controllerParent.start.transform.position);
		presetsLocal.SetPositionControllerFinish(controllerParent.finish.transform.position);
		
		remoteControl.SetPosition(rc.transform.position);
		
		presetsLocal.controllerStart.remoteControl.SetPlacementParent(presetsParent.controllerStart.remoteControl.placementParent);
		presetsLocal.controllerStart.remoteControl.alignX = presetsParent.controllerStart.remoteControl.alignX;
		presetsLocal.controllerStart.remoteControl.alignY = presetsParent.controllerStart.remoteControl.alignY;
		presetsLocal.controllerStart.remoteControl.alignZ = presetsParent.controllerStart.remoteControl.alignZ;
		presetsLocal.controllerStart.remoteControl.alignXOffset = presetsParent.controllerStart.remoteControl.alignXOffset;
		presetsLocal.controllerStart.remoteControl.alignYOffset = presetsParent.controllerStart.remoteControl.alignYOffset;
		presetsLocal.controllerStart.remoteControl.alignZOffset = presetsParent.controllerStart.remoteControl.alignZOffset;
		
		if (controllerParent.remoteControl.placementParent == presetsParent.controllerStart.remoteControl)
		{
			remoteControl.SetPlacementParent(presetsLocal.controllerStart.remoteControl);
		}
		else
		{
			remoteControl.SetPlacementParent(controllerParent.remoteControl.placementParent);
		}
		
		remoteControl.alignX = controllerParent.remoteControl.alignX;
		remoteControl.alignY = controllerParent.remoteControl.alignY;
		remoteControl.alignZ = controllerParent.remoteControl.alignZ;
		remoteControl.alignXOffset = controllerParent.remoteControl.alignXOffset;
		remoteControl.alignYOffset = controllerParent.remoteControl.alignYOffset;
		remoteControl.alignZOffset = controllerParent.remoteControl.alignZOffset;
		
		
		if (presetsParent.controllerFinish.remoteControl.placementParent == presetsParent.controllerStart.remoteControl)
		{
			presetsLocal.controllerFinish.remoteControl.SetPlacementParent(presetsLocal.controllerStart.remoteControl);
		}
		else
		{
			presetsLocal.controllerFinish.remoteControl.SetPlacementParent(presetsParent.controllerFinish.remoteControl.placementParent);
		}
		
		presetsLocal.controllerFinish.remoteControl.alignX = presetsParent.controllerFinish.remoteControl.alignX;
		presetsLocal.controllerFinish.remoteControl.alignY = presetsParent.controllerFinish.remoteControl.alignY;
		presetsLocal.controllerFinish.remoteControl.alignZ = presetsParent.controllerFinish.remoteControl.alignZ;
		presetsLocal.controllerFinish.remoteControl.alignXOffset = presetsParent.controllerFinish.remoteControl.alignXOffset;
		presetsLocal.controllerFinish.remoteControl.alignYOffset = presetsParent.controllerFinish.remoteControl.alignYOffset;
		presetsLocal.controllerFinish.remoteControl.alignZOffset = presetsParent.controllerFinish.remoteControl.alignZOffset;
		
		// Movement settings and the slope angle are copied as they are; unghiRampa is recomputed
		// by the next Setup that sees a size change.
		startDelay = controllerParent.startDelay;
		speed = controllerParent.speed;
		pause = controllerParent.pause;
		
		unghiRampa = controllerParent.unghiRampa;
		
		presetsLocal.lockHeight = presetsParent.lockHeight;
		presetsLocal.lockLenght = presetsParent.lockLenght;
		presetsLocal.angle = presetsParent.angle;
	}
	
	/// <summary>
	/// Rewrites chosen UV entries of each piece's mesh so that UV spans around the centre 0.5 grow
	/// with the piece's scale. Strips along the slope are stacked one after another in v: each
	/// prism's strip starts after the slab's strip, and for prisma1 and prisma4 also after the
	/// neighbouring prism's strip. The index numbers depend on the vertex layout of the meshes
	/// already on the pieces.
	/// </summary>
	public void SetupUVs()
	{
		MeshFilter meshFilter;
		Vector2[] uv;
		
		float textScale;
		float heightScale;
		float offset;
		
		//Prisma 1
		meshFilter=prisma1.GetComponent<MeshFilter>();
		// Mesh.uv returns a copy of the array, so edits reach the mesh only when the array is
		// assigned back at the end of each section.
		uv=meshFilter.mesh.uv;
		
		// Entries 14 to 19 span v from 0 to 1 and u by the prism's y scale; for a y scale of 0.52,
		// u runs from about 0.468 to 0.532.
		textScale = 0.0625f;
		heightScale = 1;
		uv[17].x = 0.5f - prisma1.transform.localScale.y*textScale;
		uv[17].y = 1*heightScale;
		uv[18].x = 0.5f + prisma1.transform.localScale.y*textScale;
		uv[18].y = 0*heightScale;
		uv[19].x = 0.5f - prisma1.transform.localScale.y*textScale;
		uv[19].y = 0*heightScale;
		uv[14].x = 0.5f - prisma1.transform.localScale.y*textScale;
		uv[14].y = 0*heightScale;
		uv[15].x = 0.5f + prisma1.transform.localScale.y*textScale;
		uv[15].y = 0*heightScale;
		uv[16].x = 0.5f - prisma1.transform.localScale.y*textScale;
		uv[16].y = 1*heightScale;
		
		textScale = 0.03125f;
		heightScale = 0.03125f;
		// This offset stacks the strip after the slab's and prisma2's. With a slab z scale of 44.7
		// and a prisma2 y scale of 0.52, offset ≈ 0.5 + 1.40 + 0.016 ≈ 1.91.
		offset = 0.5f + cub.transform.localScale.z*heightScale + prisma2.transform.localScale.y*heightScale;
		
		uv[8].x = 0.5f + prisma1.transform.localScale.x*textScale;
		uv[8].y = offset;
		uv[9].x = 0.5f - prisma1.transform.localScale.x*textScale;
		uv[9].y = offset + prisma1.transform.localScale.y*heightScale;
		uv[10].x = 0.5f - prisma1.transform.localScale.x*textScale;
		uv[10].y = offset;
		uv[11].x = 0.5f - prisma1.transform.localScale.x*textScale;
		uv[11].y = offset + prisma1.transform.localScale.y*heightScale;
		uv[12].x = 0.5f + prisma1.transform.localScale.x*textScale;
		uv[12].y = offset;
		uv[13].x = 0.5f + prisma1.transform.localScale.x*textScale;
		uv[13].y = offset + prisma1.transform.localScale.y*heightScale;
		
		// Entries 0 to 3 use the x and z scales around the centre; with x scale 4 and z scale 2, u
		// spans 0.375 to 0.625 and v spans 0.4375 to 0.5625.
		uv[0].x = 0.5f - prisma1.transform.localScale.x*textScale;
		uv[0].y = 0.5f + prisma1.transform.localScale.z*heightScale;
		uv[1].x = 0.5f + prisma1.transform.localScale.x*textScale;
		uv[1].y = 0.5f - prisma1.transform.localScale.z*heightScale;
		uv[2].x = 0.5f - prisma1.transform.localScale.x*textScale;
		uv[2].y = 0.5f - prisma1.transform.localScale.z*heightScale;
		uv[3].x = 0.5f + prisma1.transform.localScale.x*textScale;
		uv[3].y = 0.5f + prisma1.transform.localScale.z*heightScale;
		
		meshFilter.mesh.uv = uv;
		
		//Prisma 2
		meshFilter=prisma2.GetComponent<MeshFilter>();
		uv=meshFilter.mesh.uv;
		
		// textScale is still 0.03125 from the section above, so these prisma2 entries get half the
		// u span that prisma1 and prisma4 use for theirs.
		heightScale = 1;
		uv[14].x = 0.5f - prisma2.transform.localScale.y*textScale;
		uv[14].y = 0*heightScale;
		uv[15].x = 0.5f + prisma2.transform.localScale.y*textScale;
		uv[15].y = 0*heightScale;
		uv[16].x = 0.5f - prisma2.transform.localScale.y*textScale;
		uv[16].y = 1*heightScale;
		uv[17].x = 0.5f - prisma2.transform.localScale.y*textScale;
		uv[17].y = 1*heightScale;
		uv[18].x = 0.5f + prisma2.transform.localScale.y*textScale;
		uv[18].y = 0*heightScale;
		uv[19].x = 0.5f - prisma2.transform.localScale.y*textScale;
		uv[19].y = 0*heightScale;
		
		
		textScale = 0.03125f;
		heightScale = 0.03125f;
		// prisma2's strip starts right after the slab's strip; prisma3 below uses the same offset.
		offset = 0.5f + cub.transform.localScale.z*heightScale;

		uv[8].x = 0.5f - prisma2.transform.localScale.x*textScale;
		uv[8].y = offset + prisma2.transform.localScale.y*heightScale;
		uv[9].x = 0.5f + prisma2.transform.localScale.x*textScale;
		uv[9].y = offset;
		uv[10].x = 0.5f + prisma2.transform.localScale.x*textScale;
		uv[10].y = offset + prisma2.transform.localScale.y*heightScale;
		uv[11].x = 0.5f + prisma2.transform.localScale.x*textScale;
		uv[11].y = offset;
		uv[12].x = 0.5f - prisma2.transform.localScale.x*textScale;
		uv[12].y = offset + prisma2.transform.localScale.y*heightScale;
		uv[13].x = 0.5f - prisma2.transform.localScale.x*textScale;
		uv[13].y = offset;

		meshFilter.mesh.uv = uv;
		
		
		//Prisma 3
		meshFilter=prisma3.GetComponent<MeshFilter>();
		uv=meshFilter.mesh.uv;
		
		heightScale = 1;
		// Compared with prisma2, the v values 0 and 1 are swapped on these entries.
		uv[17].x = 0.5f - prisma3.transform.localScale.y*textScale;
		uv[17].y = 0*heightScale;
		uv[18].x = 0.5f + prisma3.transform.localScale.y*textScale;
		uv[18].y = 1*heightScale;
		uv[19].x = 0.5f - prisma3.transform.localScale.y*textScale;
		uv[19].y = 1*heightScale;
		uv[14].x = 0.5f - prisma3.transform.localScale.y*textScale;
		uv[14].y = 1*heightScale;
		uv[15].x = 0.5f + prisma3.transform.localScale.y*textScale;
		uv[15].y = 1*heightScale;
		uv[16].x = 0.5f - prisma3.transform.localScale.y*textScale;
		uv[16].y = 0*heightScale;

		
		textScale = 0.03125f;
		heightScale = 0.03125f;
		offset = 0.5f + cub.transform.localScale.z*heightScale;
		
		uv[8].x = 0.5f - prisma3.transform.localScale.x*textScale;
		uv[8].y = offset + prisma3.transform.localScale.y*heightScale;
		uv[9].x = 0.5f + prisma3.transform.localScale.x*textScale;
		uv[9].y = offset;
		uv[10].x = 0.5f + prisma3.transform.localScale.x*textScale;
		uv[10].y = offset + prisma3.transform.localScale.y*heightScale;
		uv[11].x = 0.5f + prisma3.transform.localScale.x*textScale;
		uv[11].y = offset;
		uv[12].x = 0.5f - prisma3.transform.localScale.x*textScale;
		uv[12].y = offset + prisma3.transform.localScale.y*heightScale;
		uv[13].x = 0.5f - prisma3.transform.localScale.x*textScale;
		uv[13].y = offset;
		
		meshFilter.mesh.uv = uv;
		
		//Prisma 4
		meshFilter=prisma4.GetComponent<MeshFilter>();
		uv=meshFilter.mesh.uv;
		
		textScale = 0.0625f;
		heightScale = 1;
		uv[14].x = 0.5f - prisma4.transform.localScale.y*textScale;
		uv[14].y = 1*heightScale;
		uv[15].x = 0.5f + prisma4.transform.localScale.y*textScale;
		uv[15].y = 1*heightScale;
		uv[16].x = 0.5f - prisma4.transform.localScale.y*textScale;
		uv[16].y = 0*heightScale;
		uv[17].x = 0.5f - prisma4.transform.localScale.y*textScale;
		uv[17].y = 0*heightScale;
		uv[18].x = 0.5f + prisma4.transform.localScale.y*textScale;
		uv[18].y = 1*heightScale;
		uv[19].x = 0.5f - prisma4.transform.localScale.y*textScale;
		uv[19].y = 1*heightScale;
		
		textScale = 0.03125f;
		heightScale = 0.03125f;
		// prisma4 is stacked after the slab's and prisma3's strips, in the same way that prisma1's
		// offset uses prisma2.
		offset = 0.5f + cub.transform.localScale.z*heightScale + prisma3.transform.localScale.y*heightScale;
		
		uv[8].x = 0.5f + prisma4.transform.localScale.x*textScale;
		uv[8].y = offset;
		uv[9].x = 0.5f - prisma4.transform.localScale.x*textScale;
		uv[9].y = offset + prisma4.transform.localScale.y*heightScale;
		uv[10].x = 0.5f - prisma4.transform.localScale.x*textScale;
		uv[10].y = offset;
		uv[11].x = 0.5f - prisma4.transform.localScale.x*textScale;
		uv[11].y = offset + prisma4.transform.localScale.y*heightScale;
		uv[12].x = 0.5f + prisma4.transform.localScale.x*textScale;
		uv[12].y = offset;
		uv[13].x = 0.5f + prisma4.transform.localScale.x*textScale;
		uv[13].y = offset + prisma4.transform.localScale.y*heightScale;
		uv[0].x = 0.5f - prisma4.transform.localScale.x*textScale;
		uv[0].y = 0.5f + prisma4.transform.localScale.z*heightScale;
		uv[1].x = 0.5f + prisma4.transform.localScale.x*textScale;
		uv[1].y = 0.5f - prisma4.transform.localScale.z*heightScale;
		uv[2].x = 0.5f - prisma4.transform.localScale.x*textScale;
		uv[2].y = 0.5f - prisma4.transform.localScale.z*heightScale;
		uv[3].x = 0.5f + prisma4.transform.localScale.x*textScale;
		uv[3].y = 0.5f + prisma4.transform.localScale.z*heightScale;
		
		meshFilter.mesh.uv = uv;
		
		//Cub
		meshFilter=cub.GetComponent<MeshFilter>();
		uv=meshFilter.mesh.uv;
		
		textScale = 0.03125f;
		heightScale = 0.03125f;
		
		// Entries 0 to 7 scale with the slab's x and z. In the example u runs from 0.375 to 0.625
		// and v is about 0.5 ± 1.40, so v goes past both 0 and 1.
		uv[4].x = 0.5f + cub.transform.localScale.x*textScale;
		uv[6].x = 0.5f - cub.transform.localScale.x*textScale;
		uv[5].x = 0.5f - cub.transform.localScale.x*textScale;
		uv[7].x = 0.5f + cub.transform.localScale.x*textScale;

		uv[4].y = 0.5f + cub.transform.localScale.z*heightScale;
		uv[6].y = 0.5f + cub.transform.localScale.z*heightScale;
		uv[5].y = 0.5f - cub.transform.localScale.z*heightScale;
		uv[7].y = 0.5f - cub.transform.localScale.z*heightScale;

		uv[0].x = 0.5f - cub.transform.localScale.x*textScale;
		uv[0].y = 0.5f - cub.transform.localScale.z*heightScale;
		uv[1].x = 0.5f + cub.transform.localScale.x*textScale;
		uv[1].y = 0.5f + cub.transform.localScale.z*heightScale;
		uv[2].x = 0.5f - cub.transform.localScale.x*textScale;
		uv[2].y = 0.5f + cub.transform.localScale.z*heightScale;
		uv[3].x = 0.5f + cub.transform.localScale.x*textScale;
		uv[3].y = 0.5f - cub.transform.localScale.z*heightScale;
		
		// Entries 16 to 23 span u by the slab's length, 44.7 / 16 ≈ 2.79 on either side of 0.5,
		// while v covers the fixed range 0 to 1, independent of any scale.
		textScale = 0.0625f;
		heightScale = 0.5f;
		
		uv[16].x = 0.5f + cub.transform.localScale.z*textScale;
		uv[18].x = 0.5f - cub.transform.localScale.z*textScale;
		uv[17].x = 0.5f - cub.transform.localScale.z*textScale;
		uv[19].x = 0.5f + cub.transform.localScale.z*textScale;
		
		
		uv[16].y = 0.5f + heightScale;
		uv[18].y = 0.5f + heightScale;
		uv[17].y = 0.5f - heightScale;
		uv[19].y = 0.5f - heightScale;



		uv[20].x = 0.5f - cub.transform.localScale.z*textScale;
		uv[22].x = 0.5f + cub.transform.localScale.z*textScale;
		uv[21].x = 0.5f + cub.transform.localScale.z*textScale;
		uv[23].x = 0.5f - cub.transform.localScale.z*textScale;
		
		uv[20].y = 0.5f + heightScale;
		uv[22].y = 0.5f + heightScale;
		uv[21].y = 0.5f - heightScale;
		uv[23].y = 0.5f - heightScale;

		
		
		meshFilter.mesh.uv = uv;

	}
}
