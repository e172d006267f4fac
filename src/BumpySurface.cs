/*
 * In the editor outside play mode, lays a staggered grid of bump prefab instances over the top
 * face of this object's scaled box. Refresh runs from Update every editor frame, compares current
 * sizes and settings with cached copies, and calls SetBumps only on a change, or when OnEnable
 * forces it. Instances live under a separate bumpsParent object and in a slot pool: SetBumps frees
 * every slot, reclaims slots through NewBump while placing bumps, then destroys whatever stayed
 * free. After FreezeBumps, nothing here runs and existing bumps stay as they are.
 */
using UnityEngine;
using System.Collections.Generic;

//*****************************************************************

[ExecuteInEditMode]
public class BumpySurface : MonoBehaviour {
	public GameObject	bumpPrefab;
	public float		bumpHeight;

	/// <summary>
	/// These computed sizes are private, so they are not saved with the scene and restart at 1
	/// after a reload; OnEnable forces a rebuild regardless of them.
	/// </summary>
	private float		surfaceHeight = 1f;
	private float		surfaceWidth = 1f;
	private float		surfaceLenght = 1f;
	public float		bumpSize = 1f;
	public float		bumpDistace = 1f;
	public Vector3		scaleFactor = Vector3.one;

	/// <summary>
	/// bumps and bumpsUsedState are parallel lists of equal length, index i of one describing index
	/// i of the other; they are public but hidden so the pool is saved with the scene.
	/// </summary>
	[HideInInspector]
	public List<GameObject>	bumps;
	[HideInInspector]
	public List<bool>		bumpsUsedState;
	[HideInInspector]
	public GameObject		bumpsParent;
	
	private float		surfaceHeightOld = 1f;
	private float		surfaceWidthOld = 1f;
	private float		surfaceLenghtOld = 1f;
	private float		bumpSizeOld = 1f;
	private float		bumpDistaceOld = 1f;
	private float		bumpHeightOld;
	private bool		freeze;

	//*************************************************************

	void Start() {
	}
	
	//*************************************************************

	public void FreezeBumps() {
		freeze = true;
	}

	//*************************************************************

	void OnEnable() {
		if (freeze)
			return;
		if (Application.isEditor && !Application.isPlaying)
			Refresh(true);
	}

	//*************************************************************

	void OnDisable() {
		if (freeze)
			return;
		// Disabling in the editor frees every slot and then destroys all pooled bumps, leaving the
		// pool empty.
		if (Application.isEditor && !Application.isPlaying) {
			UnuseAllBumps();
			ClearBumpPool();
		}
	}

	//*************************************************************

	void Update() {
		if (freeze)
			return;
		if (Application.isEditor && !Application.isPlaying) {
			Refresh();
		}
	}
	
	//*************************************************************

	void Refresh(bool forced = false) {
		if (freeze)
			return;
		if (bumpPrefab == null) {
			Debug.Log("!!! BumpySurface: bump prefab not found");
			return;
		}
		
		bool needSetBumps = forced;
		
		surfaceWidth = transform.localScale.x * scaleFactor.x;
		surfaceHeight = transform.localScale.y * scaleFactor.y;
		surfaceLenght = transform.localScale.z * scaleFactor.z;

		if (bumpsParent == null) {
			needSetBumps = true;
		}
		
		// bumpsParent is made a sibling of the surface and aligned to its position and rotation,
		// not a child, so bump positions are measured from the surface centre while bump scales
		// are not stretched by the surface scale.
		if (surfaceWidth >= bumpSize && surfaceLenght >= bumpSize) {
			SetBumpsParent();
			bumpsParent.transform.parent = transform.parent;
			bumpsParent.transform.position = transform.position;
			bumpsParent.transform.rotation = transform.rotation;
		}
		
		// Exact float comparisons, so any change to a size or setting, however small, triggers a
		// full rebuild.
		if (surfaceWidth != surfaceWidthOld)
			needSetBumps = true;
		if (surfaceHeight != surfaceHeightOld)
			needSetBumps = true;
		if (surfaceLenght != surfaceLenghtOld)
			needSetBumps = true;
		if (bumpDistace != bumpDistaceOld)
			needSetBumps = true;
		if (bumpSize != bumpSizeOld)
			needSetBumps = true;
		if (bumpHeight != bumpHeightOld)
			needSetBumps = true;
		
		surfaceWidthOld = surfaceWidth;
		surfaceHeightOld = surfaceHeight;
		surfaceLenghtOld = surfaceLenght;
		bumpDistaceOld = bumpDistace;
		bumpSizeOld = bumpSize;
		bumpHeightOld = bumpHeight;
		
		if (needSetBumps)
			SetBumps();
	}
	
	//*************************************************************

	void SetBumpsParent() {
		if (bumpsParent == null) {
			bumpsParent = new GameObject(name + " - BUMPS");
			bumpsParent.AddComponent<DestroyIfNoChildren>();
		}
	}

	//*************************************************************

	void InitBumps() {
		if (bumps == null) {
			bumps = new List<GameObject>();
			bumpsUsedState = new List<bool>();
		}
	}
	
	//*************************************************************

	GameObject NewBump() {
		InitBumps();
		
		// Reuses the first free slot, recreating its object if it has been destroyed; only when
		// every slot is in use is a new one appended, which is why the last index is returned.
		for (int i = 0; i < bumpsUsedState.Count; i++) {
			if (!bumpsUsedState[i]) {
				bumpsUsedState[i] = true;
				if (bumps[i] == null)
					bumps[i] = CreateBump();
					
				return bumps[i];
			}
		}
		
		// nie znaleziono
		
		bumps.Add(CreateBump());
		bumpsUsedState.Add(true);
		
		return bumps[bumpsUsedState.Count - 1];
	}
	
	//*************************************************************

	GameObject CreateBump() {
		if (bumpPrefab == null)
			return null;
		
		SetBumpsParent();

		GameObject	g = Instantiate(bumpPrefab);
		g.name = "bump";
		g.transform.parent = bumpsParent.transform;
		// Tips the prefab by -90 degrees on X and gives it a random yaw in 6 degree steps from 0
		// to 354, as the integer Random.Range excludes 60.
		g.transform.localEulerAngles = new Vector3(-90, Random.Range(0, 60) * 6, 0);
		
		return g;
	}

	//*************************************************************

	void ClearBumpPool() {
		if (bumps == null)
			return;
			
		// 999 only makes the loop start; each pass removes the first free slot, and the loop ends
		// when a pass finds none, so every free slot is destroyed while used ones keep their
		// order.
		int i = 999;
		while (i >= 0) {
			i = -1;
			for (int a = 0; a < bumpsUsedState.Count; a++) {
				if (!bumpsUsedState[a]) {
					i = a;
					break;
				}
			}

			if (i >= 0) {
				DestroyImmediate(bumps[i]);
				bumps.RemoveAt(i);
				bumpsUsedState.RemoveAt(i);
			}
		}
	} 
	
	//*************************************************************

	void UnuseAllBumps() {
		if (bumps == null)
			return;
			
		for (int i = 0; i < bumpsUsedState.Count; i++)
			bumpsUsedState[i] = false;
	}
	
	//*************************************************************

	void SetBumps() {
		UnuseAllBumps();

		if (surfaceWidth >= bumpSize && surfaceLenght >= bumpSize) {
			// Rows are bumpDistace * cos 30 apart, about 0.866 of the spacing, and odd rows shift
			// by half the spacing, forming a triangular lattice. With width 5, length 4, bumpSize
			// 1, bumpDistace 1: x = 2, xEven = int(1.5) + 1 = 2, y = int(1.5 / 0.866) = 1, so row
			// 0 holds 5 bumps at X 0, ±1, ±2 and row 1 holds 4 at X ±0.5, ±1.5 on each of Z
			// ±0.866, 13 in all.
			float	yStep = bumpDistace * Mathf.Cos(30.0f * Mathf.Deg2Rad);
			int		x = (int)((surfaceWidth / 2 - bumpSize / 2) / bumpDistace);
			int		xEven = (int)((surfaceWidth / 2 - bumpDistace / 2 - bumpSize / 2) / bumpDistace) + 1;
			int     y = (int)((surfaceLenght / 2 - bumpSize / 2) / yStep);
			
			GameObject	g;
			
			// Row 0 is placed once on the centre line; every other row j is mirrored at Z = ±j *
			// yStep, and each bump sits at surfaceHeight / 2 + bumpHeight, the top face plus the
			// chosen offset.
			for (int j = 0; j <= y; j++) {
				if ((j % 2) == 0) {
					// parzyste rzedy
					g = NewBump();
					g.transform.localScale = Vector3.one * bumpSize;
					g.transform.localPosition = new Vector3(0, surfaceHeight / 2 + bumpHeight, j * yStep);
					if (j > 0) {
						g = NewBump();
						g.transform.localScale = Vector3.one * bumpSize;
						g.transform.localPosition = new Vector3(0, surfaceHeight / 2 + bumpHeight, -j * yStep);
					}
					for (int i = 1; i <= x; i++) {
						g = NewBump();
						g.transform.localScale = Vector3.one * bumpSize;
						g.transform.localPosition = new Vector3(i * bumpDistace, surfaceHeight / 2 + bumpHeight, j * yStep);

						g = NewBump();
						g.transform.localScale = Vector3.one * bumpSize;
						g.transform.localPosition = new Vector3(-i * bumpDistace, surfaceHeight / 2 + bumpHeight, j * yStep);
						
						if (j > 0) {
							g = NewBump();
							g.transform.localScale = Vector3.one * bumpSize;
							g.transform.localPosition = new Vector3(i * bumpDistace, surfaceHeight / 2 + bumpHeight, -j * yStep);

							g = NewBump();
							g.transform.localScale = Vector3.one * bumpSize;
							g.transform.localPosition = new Vector3(-i * bumpDistace, surfaceHeight / 2 + bumpHeight, -j * yStep);
							
						}
						
					}
				} else {
					// nieparzyste rzedy
					for (int i = 0; i < xEven; i++) {
						g = NewBump();
						g.transform.localScale = Vector3.one * bumpSize;
						g.transform.localPosition = new Vector3(bumpDistace / 2 + i * bumpDistace, surfaceHeight / 2 + bumpHeight, j * yStep);
		
						g = NewBump();
						g.transform.localScale = Vector3.one * bumpSize;
						g.transform.localPosition = new Vector3(-bumpDistace / 2 - i * bumpDistace, surfaceHeight / 2 + bumpHeight, j * yStep);

						g = NewBump();
						g.transform.localScale = Vector3.one * bumpSize;
						g.transform.localPosition = new Vector3(bumpDistace / 2 + i * bumpDistace, surfaceHeight / 2 + bumpHeight, -j * yStep);
		
						g = NewBump();
						g.transform.localScale = Vector3.one * bumpSize;
						g.transform.localPosition = new Vector3(-bumpDistace / 2 - i * bumpDistace, surfaceHeight / 2 + bumpHeight, -j * yStep);

					}
				}
			}
		}
		
		// Destroys bumps that were not reclaimed, so a shrinking surface, or one narrower than a
		// bump where none are placed, loses its extra instances.
		ClearBumpPool();
	}

	//*************************************************************
}
