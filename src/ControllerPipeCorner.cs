/*
 * Edit-mode builder for a pipe corner made of a middle box (cub) and four prisms. In the editor it
 * takes width, height and length from the remote control's scale and clamps them. Only when these
 * change does it recompute each part's local position, rotation and scale so that the middle piece
 * runs on a diagonal between the two ends. The UVs of all five meshes are rewritten every frame.
 * At level placement the parts are named, moved to this object's parent, and this object is
 * destroyed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerPipeCorner : ControllerGeneric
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
	
	/// <summary>
	/// Sizes the last layout was built for. They start at 0 and width is clamped to at least 0.01,
	/// so the first Setup always lays out the parts.
	/// </summary>
	float widthOld;
	float heightOld;
	float lengthOld;
	bool staticState = false;
	
	static float unit = 1f;
	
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
		
		// Keeping length and height at least width makes both differences in Setup non-negative,
		// so unghi stays between 0 and 90 degrees.
		if (length < width) {
			length = width;
		}
		
		if (height < width) {
			height = width;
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
		
		// With the defaults 10, 6 and 1: latura = √(9² + 5²) ≈ 10.30, unghi ≈ 29.1°, ip1 ≈ 10.34
		// and unghi2 ≈ 5.5°. Since ip1 is at least width, latura / ip1 below is defined.
		float latura = Mathf.Sqrt ((length - width) * (length - width) + (height - width) * (height - width));
		// When length and height both equal width, latura is 0 and the Acos argument would be 0/0,
		// so unghi is set to 0 instead.
		float unghi = latura == 0 ? 0 : Mathf.Acos ((length - width) / latura) * Mathf.Rad2Deg;
		float ip1 = Mathf.Sqrt (latura * latura + width * width);
		float unghi2 = Mathf.Acos (latura / ip1) * Mathf.Rad2Deg;
		
		
		// pozitioneaza pattrat de mijloc
		pipePos.z = width + Mathf.Cos ((unghi + unghi2) * Mathf.Deg2Rad) * (ip1 * 0.5f);
		// With the defaults unghi + unghi2 ≈ 34.6°, which gives z ≈ 1 + 0.823 · 5.17 ≈ 5.26 and y
		// ≈ 0.568 · 5.17 ≈ 2.94 before the half-size offset is subtracted.
		pipePos.y = Mathf.Sin ((unghi + unghi2) * Mathf.Deg2Rad) * (ip1 * 0.5f);
		pipeScale.y = latura / unit;
		pipeScale.z = width / unit;
		pipeScale.x = width / unit;
		pipeRot.x = -unghi;
		
		// With unghi ≈ 29.1° and width 1, lungimeOpusa ≈ tan 30.5° ≈ 0.59 and raza ≈ tan 14.5° ≈
		// 0.26.
		float unghiUnu = ((90 - unghi)) / 2;
		float lungimeOpusa = width * Mathf.Tan ((unghiUnu) * Mathf.Deg2Rad);
		float inaltimeOpusa = width * Mathf.Sin ((unghiUnu) * 2 * Mathf.Deg2Rad);
		float cateta = lungimeOpusa * Mathf.Sin (((180f - (90 - unghiUnu) * 2)) * Mathf.Deg2Rad);
		
		
		
		float unghiDoi = unghi / 2;
		float raza = width * Mathf.Tan ((unghiDoi) * Mathf.Deg2Rad);
		float catetaPatrata = raza * Mathf.Sin ((180f - (90 - unghiDoi) * 2) * Mathf.Deg2Rad);
		
		float catetaMijlocie = raza + raza * Mathf.Cos ((180f - (90 - unghiDoi) * 2) * Mathf.Deg2Rad);
		
		if (cub != null) {
			// Subtracting (0, height/2, length/2) recentres positions measured from the low end
			// onto this object.
			cub.transform.localPosition = pipePos - new Vector3 (0, height / 2, length / 2);
			cub.transform.localEulerAngles = new Vector3 (0, -90, -90 + unghi);
			cub.transform.localScale = pipeScale;
		}
		
		if (prisma1 != null) {
			// A zero lungimeOpusa would scale the prism to nothing along z, so the prism is
			// deactivated instead and reactivated once the size allows.
			if (lungimeOpusa == 0) {
				prisma1.SetActive (false);
			} else {
				prisma1.SetActive (true);
				prisma1.transform.localPosition = Vector3.zero - new Vector3 (0, height / 2, length / 2);
				
				prisma1.transform.localEulerAngles = new Vector3 (-90, 90, 0);
				prisma1.transform.localScale = new Vector3 (width / unit, width / unit, lungimeOpusa / unit);  
				
			}
		}
		
		if (prisma2 != null) {
			if (lungimeOpusa == 0) {
				prisma2.SetActive (false);
			} else {
				prisma2.SetActive (true);
				prisma2.transform.localPosition = new Vector3 (0, inaltimeOpusa, cateta) - new Vector3 (0, height / 2, length / 2);
				
				prisma2.transform.localEulerAngles = new Vector3 (unghi, 180, 90);
				
				prisma2.transform.localScale = new Vector3 (width / unit, width / unit, lungimeOpusa / unit);  
				
				
			}
		}
		
		if (prisma3 != null) {
			// raza is exactly 0 when latura is 0, because unghi is then 0 and tan 0 = 0, so both
			// far-end prisms are hidden.
			if (raza == 0) {
				prisma3.SetActive (false);
			} else {
				prisma3.SetActive (true);
				prisma3.transform.localPosition = new Vector3 (0, height - catetaPatrata, length - catetaMijlocie) - new Vector3 (0, height / 2, length / 2);
				prisma3.transform.localEulerAngles = new Vector3 (-unghi, 0, 90);
				prisma3.transform.localScale = new Vector3 (width / unit, width / unit, raza / unit); 
				
			}
		}
		
		if (prisma4 != null) {
			if (raza == 0) {
				prisma4.SetActive (false);
			} else {
				prisma4.SetActive (true);
				prisma4.transform.localPosition = new Vector3 (0, height, length) - new Vector3 (0, height / 2, length / 2);
				prisma4.transform.localEulerAngles = new Vector3 (0, 180, 90);
				prisma4.transform.localScale = new Vector3 (width / unit, width / unit, raza / unit); 
			}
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
		cub.name = "PipeCornerMiddle";
		prisma1.name = "PipeCornerPrism1";
		prisma2.name = "PipeCornerPrism2";
		prisma3.name = "PipeCornerPrism3";
		prisma4.name = "PipeCornerPrism4";
	}
	

	void SetupRemoteControl ()
	{
		if (remoteControl == null) {
			InitRemoteControl ();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = new Vector3 (width, height, length);
			remoteControl.gameObject.AddComponent<PresetsPipeCorner>();
		}
	}

	public override void CopyFromRemoteControl (RemoteControl rc)
	{
		base.CopyFromRemoteControl (rc);
		CopyParentingFromRemoteControl (rc);
		
		// Needs rc's controller to hold a ControllerPipeCorner and rc to carry a
		// PresetsPipeCorner. It also needs remoteControl to exist with the PresetsPipeCorner that
		// SetupRemoteControl adds when it creates it.
		ControllerPipeCorner cont = rc.controller.GetComponent<ControllerPipeCorner> ();
		unghiRampa = cont.unghiRampa;

		PresetsPipeCorner p1 = rc.gameObject.GetComponent<PresetsPipeCorner> ();
		PresetsPipeCorner p2 = remoteControl.GetComponent<PresetsPipeCorner> ();
		p2.lockHeight = p1.lockHeight;
		p2.lockLenght = p1.lockLenght;
		p2.angle = p1.angle;


    }
	

	
	/// <summary>
	/// Runs every editor frame even when Setup skipped the layout, and it also runs on deactivated
	/// prisms.
	/// </summary>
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
				// Side vertices get v = ±latura/(16·width) from the middle piece's y scale; the
				// defaults give about ±0.64.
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
			
			// Faces whose normal has an x or y part get v = vertex z · z scale / width at 1/8 per
			// unit, e.g. z 1, scale 0.59 and width 1 give about 0.074. Faces along z keep their
			// UVs.
			if (norm.x != 0 || norm.y != 0) {
				
				us [i].y = step * vert.z * go.transform.localScale.z / width;
				
			}
			
		}
		ms.uv = us;
	}
}
