/*
 * Builds a ramp that can be resized in the editor, made of one sloped slab and four thin prisms
 * placed at its two ends. In edit mode Update reads pose and size from a remote-control cube and
 * clamps length, height and width. It writes the clamped size back to the remote, then Setup
 * recomputes each piece's position, rotation and scale, and SetupUVs rewrites texture coordinates
 * from those scales. Setup skips its work unless a size changed or needsRefresh is set, while
 * SetupUVs runs every frame using the scales last stored. As with the flat floor, PrepareForGame
 * moves the pieces out and destroys the controller once the level is in place.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerFloorSlope : ControllerGeneric
{
	//keep this objects forever
	public GameObject prisma1, prisma2, cub, prisma3, prisma4;
	/// <summary>
	/// Angle copied between controllers in CopyFromRemoteControl; Setup derives the slab pitch from
	/// the sizes and does not read this field.
	/// </summary>
	public float unghiRampa;
	
	//cache some stuff to avoid calling Setup every frame in editor
	//check against the old values to see if something changed
	private float widthOld = 0f;
	private float heightOld = 0f;
	private float lengthOld = 0f;

	private bool staticState = false;

	/// <summary>
	/// Defaults to 10 long and 6 high; Update keeps length at least floorHeight and height at least
	/// twice floorHeight.
	/// </summary>
	public float length = 10f;
	public float height = 6f;
	public float width = 1f;

	public override void OnLevelInPlace(Transform levelTransform)
	{
		base.OnLevelInPlace(levelTransform);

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
	
	//do remote control scaling and positioning calls here inside Update instead of OnDrawGizmos
	//fixed a bug related to the reset rig call
	//some calls were trying to run before the rc object had finished its Start routine
	//if called from OnDrawGizmos.
	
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
			length = remoteControl.transform.localScale.z;
			height = remoteControl.transform.localScale.y;
			width = remoteControl.transform.localScale.x;
		}


		// With length at least floorHeight, laturi in Setup is never shorter than the thickness,
		// so the square root for lug2 never gets a negative argument; height at least twice
		// floorHeight keeps the rise at zero or above.
		if (length < floorHeight)
		{
			length = floorHeight;
		}
		
		if (height < 2 * floorHeight)
		{
			height = 2 * floorHeight;
		}
		if (width < 0.0001f)
		{
			width = 0.0001f;
		}
		
		if (remoteControl != null)
		{
			// Unlike the flat floor, the remote keeps the full height, because height is one of
			// the ramp's dimensions.
			remoteControl.transform.localScale = new Vector3(width, height, length);
		}
		Setup();
		SetupUVs();
		
		
	}
	
	private void Setup()
	{
		//children should always be kept as ground did
		AssureParenting();
		
		SetNames();

		//let's see if anything changed
		if (!needsRefresh
		    && widthOld == width
		    && heightOld == height
		    && lengthOld == length)
		{
			return;
		}
		
		// Stored sizes are updated first, so later frames skip the rebuild until a size or
		// needsRefresh changes again; exact float compares suffice because a value only differs
		// after something writes a new size.
		needsRefresh = false;
		widthOld = width;
		heightOld = height;
		lengthOld = length;


		Vector3 posCub = Vector3.zero;
		Vector3 scCub = Vector3.one;
		Vector3 rotCub = Vector3.zero;
		
		//most scales depend on the mesh file (0.25 base)
		float cathete = floorHeight; //0.5
		// laturi is the straight distance from the bottom level to the top level: the run is
		// length and the rise is height minus two thicknesses. Example: length 10, height 6 and
		// floorHeight 0.5 give a rise of 5 and laturi = √125 ≈ 11.18.
		float laturi = Mathf.Sqrt(length * length + (height - 2 * cathete) * (height - 2 * cathete));
		// lug2 is the long leg of a right triangle with hypotenuse laturi and short leg one
		// thickness: √(125 − 0.25) ≈ 11.17 in the example. It becomes the slab's length.
		float lug2 = Mathf.Sqrt(laturi * laturi - cathete * cathete);
		// unghi1 is the slope of the straight run (≈26.57° in the example) and unghi2 the extra
		// tilt from the thickness (≈2.56°); their sum, ≈29.13°, is the slab pitch. Both Acos
		// arguments stay within 0..1 because neither length nor lug2 can exceed laturi.
		float unghi1 = Mathf.Acos(length / laturi) * Mathf.Rad2Deg;
		float unghi2 = Mathf.Acos(lug2 / laturi) * Mathf.Rad2Deg;
		float unghiAux = unghi1 + unghi2;
		
		posCub = new Vector3(0, height * 0.5f, length * 0.5f);
		// Sizes are divided by unit because the meshes are 0.25 across; in the example with width
		// 1 the slab scale is (4, 2, ≈44.68).
		scCub.z = lug2 / unit;
		scCub.y = cathete / unit;
		scCub.x = width / unit;

		// A negative x rotation raises the slab toward +z.
		rotCub.x = -unghiAux;
		
		//position height offsets
		float deltaH = (height - cathete) / Mathf.Sin(unghiAux * Mathf.Deg2Rad);
		// deltaH is the slant distance, at the slab pitch, that covers the height minus one
		// thickness. What exceeds the slab length is h2, about 11.30 − 11.17 ≈ 0.13 in the
		// example, and it sets the prism height. h3 ≈ 0.06 and lung3 ≈ 0.24 offset the two inner
		// prisms from the ends.
		float h2 = deltaH - lug2;
		float h3 = h2 * Mathf.Sin(unghiAux * Mathf.Deg2Rad);
		float lung3 = cathete * Mathf.Cos((90 - unghiAux) * Mathf.Deg2Rad);
		
		// All four prisms share one scale: h2 tall, one thickness deep and the full width.
		Vector3 sclPrisma3 = Vector3.one;
		sclPrisma3.y = h2 / unit;
		sclPrisma3.z = cathete / unit;
		sclPrisma3.x = width / unit;
		
		
		if (cub != null)
		{
			// Every piece subtracts half the height and half the length so the ramp is centred on
			// the controller; this puts the slab's centre exactly at the origin.
			cub.transform.localPosition = posCub - new Vector3(0f, height / 2, length / 2);
			cub.transform.localEulerAngles = rotCub;
			cub.transform.localScale = scCub;
		}
		
		if (prisma1 != null)
		{
			// prisma1 and prisma4 sit at the bottom-back and top-front corners; prisma2 and
			// prisma3 are placed symmetrically about the centre and turned by the slab pitch.
			prisma1.transform.localPosition = Vector3.zero - new Vector3(0f, height / 2, length / 2);
			prisma1.transform.localEulerAngles = new Vector3(90, 0, 0);
			prisma1.transform.localScale = sclPrisma3;
		}
		
		if (prisma2 != null)
		{
			prisma2.transform.localPosition = new Vector3(0f, h3, lung3) - new Vector3(0f, height / 2, length / 2);
			prisma2.transform.localEulerAngles = new Vector3(90 + unghiAux, 180, 0);
			prisma2.transform.localScale = sclPrisma3;
		}
		
		if (prisma3 != null)
		{
			prisma3.transform.localPosition = new Vector3(0, height - h3, length - lung3) -
				new Vector3(0f, height / 2, length / 2);
			prisma3.transform.localEulerAngles = new Vector3(-90 + unghiAux, 180, 0);
			prisma3.transform.localScale = sclPrisma3;
		}
		
		if (prisma4 != null)
		{
			prisma4.transform.localPosition = new Vector3(0, height, length) - new Vector3(0f, height / 2, length / 2);
			prisma4.transform.localEulerAngles = new Vector3(-90, 0, 0);
			prisma4.transform.localScale = sclPrisma3;
		}
		
	}

	/// <summary>
	/// Writes isStatic only when the requested value differs from the last one applied, and needs
	/// all five piece references set.
	/// </summary>
	private void SetStatic(bool newStaticState = true)
	{
		if (newStaticState != staticState)
		{
			staticState = newStaticState;
			cub.isStatic = staticState;
			prisma1.isStatic = staticState;
			prisma2.isStatic = staticState;
			prisma3.isStatic = staticState;
			prisma4.isStatic = staticState;
		}
	}

	/// <summary>
	/// Index 0 is always the next child, because each move removes one from the list.
	/// </summary>
	private void SetParenting()
	{
		int i = transform.childCount;
		while (i > 0)
		{
			Transform child = transform.GetChild(0);
			child.parent = transform.parent; //move child to parent container
			i = transform.childCount; //update count
		}
	}
	
	/// <summary>
	/// Names are reset on every call, so the "Slippery" suffix is added at most once.
	/// </summary>
	private void SetNames()
	{
		//for debugging purposes keep things neat
		cub.name = "FloorSlope";
		prisma1.name = "FloorSlopePrism1";
		prisma2.name = "FloorSlopePrism2";
		prisma3.name = "FloorSlopePrism3";
		prisma4.name = "FloorSlopePrism4";
		
		//for game concept purposes
		if (gameObject.tag == "slippery")
		{
			cub.name += "Slippery";
			prisma1.name += "Slippery";
			prisma2.name += "Slippery";
			prisma3.name += "Slippery";
			prisma4.name += "Slippery";
		}
	}
	
	/// <summary>
	/// Private, but the base class reaches it by name through SendMessage. It also adds the presets
	/// component that CopyFromRemoteControl later copies between remotes.
	/// </summary>
	private void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();
			remoteControl.gameObject.name += name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);

			remoteControl.gameObject.AddComponent<PresetsFloorSlope>();
		}
	}
	
	public override void CopyFromRemoteControl(RemoteControl rc)
	{
		base.CopyFromRemoteControl(rc);
		CopyParentingFromRemoteControl(rc);

		// The source remote must belong to a slope controller and carry PresetsFloorSlope; this
		// remote received its own presets in SetupRemoteControl.
		ControllerFloorSlope cfs = rc.controller.GetComponent<ControllerFloorSlope>();
		unghiRampa = cfs.unghiRampa;

		PresetsFloorSlope pfsRC = rc.gameObject.GetComponent<PresetsFloorSlope>();
		PresetsFloorSlope pfsTarget = remoteControl.GetComponent<PresetsFloorSlope>();
		pfsTarget.lockHeight = pfsRC.lockHeight;
		pfsTarget.lockLenght = pfsRC.lockLenght;
		pfsTarget.angle = pfsRC.angle;
	}
	
	/// <summary>
	/// Writes UVs at fixed vertex indices, so it depends on the vertex order in the prism and cube
	/// mesh files. It reads the local scales Setup stored, so those must be current. Each u is
	/// centred at 0.5 and widened by the piece's scale times a density factor, and values outside
	/// 0..1 are allowed.
	/// </summary>
	public void SetupUVs()
	{
		float horizScale, vertScale, uvVertValue;

		Mesh mesh = prisma1.GetComponent<MeshFilter>().mesh;
		Vector2[] uvs = mesh.uv;
		//texture contains both uv and wall textures
		//prism top
		horizScale = 2.0f/64.0f;
		vertScale = 1f;
		
		// The spread of the prism ends follows the prism height scale; with h2 / unit ≈ 0.52 from
		// the example it is about ±0.016.
		uvs[17].x = 0.5f - prisma1.transform.localScale.y * horizScale;
		uvs[17].y = 1f * vertScale;
		
		uvs[18].x = 0.5f + prisma1.transform.localScale.y * horizScale;
		uvs[18].y = 0f * vertScale;
		
		uvs[19].x = 0.5f - prisma1.transform.localScale.y * horizScale;
		uvs[19].y = 0f * vertScale;

		//prism bottom
		uvs[14].x = 0.5f - prisma1.transform.localScale.y * horizScale;
		uvs[14].y = 0f * vertScale;
		
		uvs[15].x = 0.5f + prisma1.transform.localScale.y * horizScale;
		uvs[15].y = 0f * vertScale;
		
		uvs[16].x = 0.5f - prisma1.transform.localScale.y * horizScale;
		uvs[16].y = 1f * vertScale;

		// Outer side: a width scale of 4 gives u = 0.5 ± 0.25, and a depth scale of 2 gives v =
		// 0.5 ± 0.5.
		horizScale = 4f / 64f;
		vertScale = 1f / 4f;
		
		//prism outer side
		uvs[0].x = 0.5f - prisma1.transform.localScale.x * horizScale;
		uvs[0].y = 0.5f + prisma1.transform.localScale.z * vertScale;
		
		uvs[1].x = 0.5f + prisma1.transform.localScale.x * horizScale;
		uvs[1].y = 0.5f - prisma1.transform.localScale.z * vertScale;
		
		uvs[2].x = 0.5f - prisma1.transform.localScale.x * horizScale;
		uvs[2].y = 0.5f - prisma1.transform.localScale.z * vertScale;
		
		uvs[3].x = 0.5f + prisma1.transform.localScale.x * horizScale;
		uvs[3].y = 0.5f + prisma1.transform.localScale.z * vertScale;

		mesh.uv = uvs;
		//prisma2, front
		mesh = prisma2.GetComponent<MeshFilter>().mesh;
		uvs = mesh.uv;
		
		horizScale = 2.0f/64.0f;
		vertScale = 1f;
		
		//right
		uvs[14].x = 0.5f - prisma2.transform.localScale.y * horizScale;
		uvs[14].y = 0f * vertScale;
		
		uvs[15].x = 0.5f + prisma2.transform.localScale.y * horizScale;
		uvs[15].y = 0f * vertScale;
		
		uvs[16].x = 0.5f - prisma2.transform.localScale.y * horizScale;
		uvs[16].y = 1f * vertScale;
		
		//top
		uvs[17].x = 0.5f - prisma2.transform.localScale.y * horizScale;
		uvs[17].y = 1f * vertScale;
		
		uvs[18].x = 0.5f + prisma2.transform.localScale.y * horizScale;
		uvs[18].y = 0f * vertScale;
		
		uvs[19].x = 0.5f - prisma2.transform.localScale.y * horizScale;
		uvs[19].y = 0f * vertScale;
		
		mesh.uv = uvs;
		//prisma3, back
		mesh = prisma3.GetComponent<MeshFilter>().mesh;
		uvs = mesh.uv;
		
		horizScale = 2.0f/64.0f;
		vertScale = 1f;

		//top
		uvs[17].x = 0.5f - prisma3.transform.localScale.y * horizScale;
		uvs[17].y = 0f * vertScale;
		
		uvs[18].x = 0.5f + prisma3.transform.localScale.y * horizScale;
		uvs[18].y = 1f * vertScale;
		
		uvs[19].x = 0.5f - prisma3.transform.localScale.y * horizScale;
		uvs[19].y = 1f * vertScale;
		
		//right
		uvs[14].x = 0.5f - prisma3.transform.localScale.y * horizScale;
		uvs[14].y = 1f * vertScale;
		
		uvs[15].x = 0.5f + prisma3.transform.localScale.y * horizScale;
		uvs[15].y = 1f * vertScale;
		
		uvs[16].x = 0.5f - prisma3.transform.localScale.y * horizScale;
		uvs[16].y = 0f * vertScale;
		
		horizScale = 2.0f/64.0f;
		vertScale = 4f/64.0f;
		// The vertical strip begins below the slab's strip: with a slab scale z of ≈44.68 it
		// starts at 0.5 − 1.40 ≈ −0.90.
		uvVertValue = 0.5f - cub.transform.localScale.z * (1f/32f);
		
		uvs[8].x = 0.5f - prisma3.transform.localScale.x * horizScale;
		uvs[8].y = uvVertValue - prisma3.transform.localScale.y * vertScale;
		
		uvs[9].x = 0.5f + prisma3.transform.localScale.x * horizScale;
		uvs[9].y = uvVertValue;
		
		uvs[10].x = 0.5f + prisma3.transform.localScale.x * horizScale;
		uvs[10].y = uvVertValue - prisma3.transform.localScale.y * vertScale;
		
		uvs[11].x = 0.5f + prisma3.transform.localScale.x * horizScale;
		uvs[11].y = uvVertValue;
		
		uvs[12].x = 0.5f - prisma3.transform.localScale.x * horizScale;
		uvs[12].y = uvVertValue - prisma3.transform.localScale.y * vertScale;
		
		uvs[13].x = 0.5f - prisma3.transform.localScale.x * horizScale;
		uvs[13].y = uvVertValue;

		mesh.uv = uvs;
		//prism bottom
		mesh = prisma4.GetComponent<MeshFilter>().mesh;
		uvs = mesh.uv;
		//prism bottom
		horizScale = 2.0f/64.0f;
		vertScale = 1f;
		
		uvs[14].x = 0.5f - prisma4.transform.localScale.y * horizScale;
		uvs[14].y = 1f * vertScale;
		
		uvs[15].x = 0.5f + prisma4.transform.localScale.y * horizScale;
		uvs[15].y = 1f * vertScale;
		
		uvs[16].x = 0.5f - prisma4.transform.localScale.y * horizScale;
		uvs[16].y = 0f * vertScale;
		
		uvs[17].x = 0.5f - prisma4.transform.localScale.y * horizScale;
		uvs[17].y = 0f * vertScale;
		
		uvs[18].x = 0.5f + prisma4.transform.localScale.y * horizScale;
		uvs[18].y = 1f * vertScale;
		
		uvs[19].x = 0.5f - prisma4.transform.localScale.y * horizScale;
		uvs[19].y = 1f * vertScale;
		//vertical
		horizScale = 2.0f/64.0f;
		vertScale = 4f/64.0f;
		// prisma4's strip starts where prisma3's ended, one prisma3 height further down, so the
		// two strips meet in v.
		uvVertValue = 0.5f - cub.transform.localScale.z * (1f/32f) - prisma3.transform.localScale.y * vertScale;
		
		uvs[8].x = 0.5f + prisma4.transform.localScale.x * horizScale;
		uvs[8].y = uvVertValue;
		
		uvs[9].x = 0.5f - prisma4.transform.localScale.x * horizScale;
		uvs[9].y = uvVertValue - prisma4.transform.localScale.y * vertScale;
		
		uvs[10].x = 0.5f - prisma4.transform.localScale.x * horizScale;
		uvs[10].y = uvVertValue;
		
		uvs[11].x = 0.5f - prisma4.transform.localScale.x * horizScale;
		uvs[11].y = uvVertValue - prisma4.transform.localScale.y * vertScale;
		
		uvs[12].x = 0.5f + prisma4.transform.localScale.x * horizScale;
		uvs[12].y = uvVertValue;
		
		uvs[13].x = 0.5f + prisma4.transform.localScale.x * horizScale;
		uvs[13].y = uvVertValue - prisma4.transform.localScale.y * vertScale;
		//horizontal
		horizScale = 4f / 64f;
		vertScale = 1f / 4f;
		//there are 24 vertices, some are repeated for 24 normals
		//assigning the repeated ones too will prevent the mesh from beeing triangulated correctly
		//prism outer side
		uvs[0].x = 0.5f - prisma4.transform.localScale.x * horizScale;
		uvs[0].y = 0.5f - prisma4.transform.localScale.z * vertScale;

		uvs[1].x = 0.5f + prisma4.transform.localScale.x * horizScale;
		uvs[1].y = 0.5f + prisma4.transform.localScale.z * vertScale;

		uvs[2].x = 0.5f - prisma4.transform.localScale.x * horizScale;
		uvs[2].y = 0.5f + prisma4.transform.localScale.z * vertScale;

		uvs[3].x = 0.5f + prisma4.transform.localScale.x * horizScale;
		uvs[3].y = 0.5f - prisma4.transform.localScale.z * vertScale;

		mesh.uv = uvs;
		//cube
		//optimized code, assumes that all the sides have textures with the same density
		mesh = cub.GetComponent<MeshFilter>().mesh;
		uvs = mesh.uv;
		
		horizScale = 2f / 64f;
		vertScale = 2.0f / 64.0f;

		// Top face: with slab scale (4, 2, 44.68) this gives u = 0.5 ± 0.125 and v = 0.5 ± 1.40.
		uvs[4].x = 0.5f + cub.transform.localScale.x * horizScale;
		uvs[6].x = 0.5f - cub.transform.localScale.x * horizScale;
		uvs[5].x = 0.5f - cub.transform.localScale.x * horizScale;
		uvs[7].x = 0.5f + cub.transform.localScale.x * horizScale;

		uvs[4].y = 0.5f + cub.transform.localScale.z * vertScale;
		uvs[6].y = 0.5f + cub.transform.localScale.z * vertScale;
		uvs[5].y = 0.5f - cub.transform.localScale.z * vertScale;
		uvs[7].y = 0.5f - cub.transform.localScale.z * vertScale;

		horizScale = 4f / 64f;

		uvVertValue = 0.5f;
		
		// The long sides run along the slab length in u (±2.79 in the example) and span the full
		// 0..1 in v.
		uvs[16].x = 0.5f + cub.transform.localScale.z * horizScale;
		uvs[18].x = 0.5f - cub.transform.localScale.z * horizScale;
		uvs[17].x = 0.5f - cub.transform.localScale.z * horizScale;
		uvs[19].x = 0.5f + cub.transform.localScale.z * horizScale;

		uvs[16].y = 0.5f + uvVertValue;
		uvs[18].y = 0.5f + uvVertValue;
		uvs[17].y = 0.5f - uvVertValue;
		uvs[19].y = 0.5f - uvVertValue;

		uvs[20].x = 0.5f - cub.transform.localScale.z * horizScale;
		uvs[22].x = 0.5f + cub.transform.localScale.z * horizScale;
		uvs[21].x = 0.5f + cub.transform.localScale.z * horizScale;
		uvs[23].x = 0.5f - cub.transform.localScale.z * horizScale;

		uvs[20].y = 0.5f + uvVertValue;
		uvs[22].y = 0.5f + uvVertValue;
		uvs[21].y = 0.5f - uvVertValue;
		uvs[23].y = 0.5f - uvVertValue;
		
		mesh.uv = uvs;
	}

	/// <summary>
	/// Side length of the mesh files; a scale of 1 means 0.25 units, which is why sizes are divided
	/// by it.
	/// </summary>
	private static float unit = 0.25f;
}
