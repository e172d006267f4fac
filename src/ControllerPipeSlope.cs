/*
 * Edit-mode builder for a sloped pipe: a middle box (cub) joined by four prisms that share one
 * scale, two at the low end and two at the high end. In the editor it follows the remote control's
 * pose and scale and clamps the sizes. It lays out the parts only when width, height or length
 * change, and it rewrites the UVs of all five meshes every frame. At level placement it names the
 * parts, hands them to its parent and destroys itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerPipeSlope : ControllerGeneric
{
	
	public GameObject prisma1;
	public GameObject prisma2;
	public GameObject cub;
	public GameObject prisma3;
	public GameObject prisma4;

	
	public float length = 10f;
	public float height = 6f;
	public float width = 1f;
	public float unghiRampa;
	
	#region private variable		

	float widthOld;
	float heightOld;
	float lengthOld;
	bool staticState = false;
	
	static float unit = 1f;

	#endregion	

	public override void OnLevelInPlace (Transform levelTransform)
	{
		base.OnLevelInPlace (levelTransform);
		if (levelTransform == transform.root)
			PrepareForGame ();
	}

	public void PrepareForGame ()
	{
		SetNames ();
		SetParenting ();
		name = "will_destroy_" + name;
		if (Application.isPlaying) {
			Destroy (gameObject);
		} else {
			DestroyImmediate (gameObject);
		}
	}

	void Update ()
	{
		if (!Application.isEditor || Application.isPlaying) {
			return;
		}
		SetupRemoteControl ();
		
		if (IsRemoteControlActive ()) { // editor build mode
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
			length = remoteControl.transform.localScale.z;
			height = remoteControl.transform.localScale.y;
			width = remoteControl.transform.localScale.x;
		}
		
		if (width < 0.01f) {
			width = 0.01f;
		}
		
		if (length < width) {
			length = width;
		}
		
		// A height of at least twice width leaves room for the end prisms; height − 2·width is the
		// vertical run used for latura.
		if (height < 2 * width) {
			height = 2 * width;
		}
		
		if (remoteControl != null) { 
			remoteControl.transform.localScale = new Vector3 (width, height, length);
		}

		Setup ();
		SetupUVs ();
	}

	void Setup ()
	{
		
		AssureParenting ();
		SetNames ();

		// The cached sizes start at 0 and width is at least 0.01, so the first call always lays
		// out the parts.
		if (widthOld == width && heightOld == height && lengthOld == length) {
			return;
		} else {
			
			widthOld = width;
			heightOld = height;
			lengthOld = length;	
		}
		
		Vector3 pipePos = Vector3.zero;
		Vector3 pipeScale = Vector3.one;
		Vector3 pipeRot = Vector3.zero;
		
		// With the defaults 10, 6 and 1: latura = √(10² + 4²) ≈ 10.77, ip1 = √(latura² − 1) ≈
		// 10.72, unghi ≈ 21.8° and unghi2 ≈ 5.3°, so ang ≈ 27.1°.
		float latura = Mathf.Sqrt (length * length + (height - 2 * width) * (height - 2 * width));   
		// Because length ≥ width ≥ 0.01, latura is at least width. The square root here is
		// therefore real, and latura is never zero in the divisions below.
		float ip1 = Mathf.Sqrt (latura * latura - width * width);
		
		//calculam unghi
		float unghi = Mathf.Acos (length / latura) * Mathf.Rad2Deg;
		float unghi2 = Mathf.Acos (ip1 / latura) * Mathf.Rad2Deg;
		
		float ang = unghi + unghi2;
		
		//cub
		pipePos = new Vector3 (0, height * 0.5f, length * 0.5f);
		pipeScale.y = ip1 / unit;
		pipeScale.z = width / unit;
		pipeScale.x = width / unit;
		pipeRot.x = -ang;
		
		// ang is above 0 because width > 0 makes ip1 smaller than latura, so the sine is positive.
		// With the defaults, ip2 = 5 / sin 27.1° ≈ 10.97 and catheta ≈ 0.24.
		float ip2 = (height - width) / Mathf.Sin ((ang) * Mathf.Deg2Rad);

		float catheta = ip2 - ip1;
		// With the defaults unghiRampaMica ≈ 0.24 · 0.456 ≈ 0.11 and unghiPatrat = width ·
		// sin(ang) ≈ 0.46; prisma2 and prisma3 use them as mirrored offsets from the low and high
		// ends.
		float unghiRampaMica = catheta * Mathf.Sin (ang * Mathf.Deg2Rad);
		float unghiPatrat = width * Mathf.Cos ((90 - ang) * Mathf.Deg2Rad);
		
		// All four prisms use this scale, with catheta along z.
		Vector3 scale = Vector3.one;
		scale.z = catheta / unit;
		scale.y = width / unit;
		scale.x = width / unit;
		
		if (cub != null) {
			// Subtracting half of height and length recentres positions measured from the low end
			// onto this object.
			cub.transform.localPosition = pipePos - new Vector3 (0, height / 2, length / 2);
			cub.transform.localEulerAngles = new Vector3 (0, -90, -90 + ang);
			cub.transform.localScale = pipeScale;
		}
		
		if (prisma1 != null) { 
			prisma1.transform.localPosition = Vector3.zero - new Vector3 (0, height / 2, length / 2);
			prisma1.transform.localEulerAngles = new Vector3 (0, 0, -90);
			prisma1.transform.localScale = scale;
		}
		
		if (prisma2 != null) {
			prisma2.transform.localPosition = new Vector3 (0, unghiRampaMica, unghiPatrat) - new Vector3 (0, height / 2, length / 2);
			prisma2.transform.localEulerAngles = new Vector3 (ang, -180, -90);
			prisma2.transform.localScale = scale;
		}
		
		if (prisma3 != null) {
			prisma3.transform.localPosition = new Vector3 (0, height - unghiRampaMica, length - unghiPatrat) - new Vector3 (0, height / 2, length / 2);
			prisma3.transform.localEulerAngles = new Vector3 (-ang, 0, 90);
			prisma3.transform.localScale = scale;
		}
		
		if (prisma4 != null) {
			prisma4.transform.localPosition = new Vector3 (0, height, length) - new Vector3 (0, height / 2, length / 2);
			prisma4.transform.localEulerAngles = new Vector3 (0, 180, 90);
			prisma4.transform.localScale = scale;
		}
	

	}
	
	void SetStatic (bool newStaticState = true)
	{
		if (newStaticState != staticState) {
			
			staticState = newStaticState;
			cub.isStatic = staticState;
			prisma1.isStatic = staticState;
			prisma2.isStatic = staticState;
			prisma3.isStatic = staticState;
			prisma4.isStatic = staticState;
		}
	}
	
	void SetParenting ()
	{
		while (transform.childCount > 0) {
			transform.GetChild (0).parent = transform.parent;
			
		}
	}
	
	void SetNames ()
	{
		cub.name = "PipeSlopeMiddle";
		prisma1.name = "PipeSlopePrism1";
		prisma2.name = "PipeSlopePrism2";
		prisma3.name = "PipeSlopePrism3";
		prisma4.name = "PipeSlopePrism4";
	}
	
	void SetupRemoteControl ()
	{
		if (remoteControl == null) {
			InitRemoteControl ();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3 (width, height, length);
			remoteControl.gameObject.AddComponent<PresetsPipeSlope>();
		}
	}
	
	public override void CopyFromRemoteControl (RemoteControl rc)
	{
		base.CopyFromRemoteControl (rc);
		CopyParentingFromRemoteControl (rc);
		
		// Needs rc's controller to hold a ControllerPipeSlope and both remote controls to carry a
		// PresetsPipeSlope. The local one is added by SetupRemoteControl when it first creates
		// remoteControl.
		ControllerPipeSlope cont = rc.controller.GetComponent<ControllerPipeSlope> ();
		unghiRampa = cont.unghiRampa;

		PresetsPipeSlope p1 = rc.gameObject.GetComponent<PresetsPipeSlope>();
		PresetsPipeSlope p2 = remoteControl.GetComponent<PresetsPipeSlope>();
		p2.lockHeight = p1.lockHeight;
		p2.lockLenght = p1.lockLenght;
		p2.angle = p1.angle;


    }

	public void SetupUVs ()
	{
		SetupUVs_MainPipe ();
		SetupUVs_Prism (prisma1);
		SetupUVs_Prism (prisma2);
		SetupUVs_Prism (prisma3);
		SetupUVs_Prism (prisma4);
		
	}
	
	void SetupUVs_MainPipe ()
	{
		float step = 1 / 16f;
		
		Mesh ms = cub.GetComponent<MeshFilter> ().mesh;
		Vector2[] us = ms.uv;
		
		Vector3[] normals = ms.normals;
		Vector3[] verts = ms.vertices;
		
		for (int i=0; i<verts.Length; i++) {
			Vector3 norm = normals [i];
			Vector3 vert = verts [i];
			
			if (norm.x != 0 || norm.z != 0) {
				float my = Mathf.Sign (vert.y);
				// Side vertices of the middle piece get v = ±ip1/(16·width) through its y scale;
				// the defaults give about ±0.67.
				us [i].y = my * (step * cub.transform.localScale.y / width);
				
			}
			
		}
		ms.uv = us;
	}
	
	void SetupUVs_Prism (GameObject go)
	{
		float step = 1 / 8f;
		
		Mesh ms = go.GetComponent<MeshFilter> ().mesh;
		Vector2[] us = ms.uv;
		
		Vector3[] normals = ms.normals;
		Vector3[] verts = ms.vertices;
		for (int i=0; i<verts.Length; i++) {
			Vector3 norm = normals [i];
			Vector3 vert = verts [i];
			
			if (norm.x != 0 || norm.y != 0) {
				// Since every prism's z scale is catheta, side faces get v = vertex z · catheta ·
				// (1/8) / width.
				us [i].y = step * vert.z * go.transform.localScale.z / width;
				
			}
			
		}
		ms.uv = us;
	}
}
