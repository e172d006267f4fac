/*
 * Runs one level's lifecycle, measures it, bakes its static geometry into a few combined meshes
 * and collider holders, and numbers its checkpoints. StartLevel starts a coroutine that raises
 * LevelInPlace, runs Optimize if the serialized optimized flag is still false, enables the
 * colliders listed in allColliders, and then raises LevelReady. Optimize calls the Combine methods
 * in a fixed order. Each one finds children by exact name or name prefix and packs their meshes
 * through PackGameObjects; several then rebuild or move the originals' colliders under holder
 * objects kept in fields. OrderCheckpoints works on its own, sorting child checkpoints by
 * remote-parent depth and then by distance before numbering them from 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Works by fixed child names throughout: renaming a child in the level hierarchy removes it from
/// lookup, combining or recording.
/// </summary>
public class LevelController : MonoBehaviour 
{	
	#region event
	/// <summary>
	/// Shared by all five level events. The argument is the transform of the level that raised the
	/// event, which lets listeners tell levels apart, because the events are static and so shared
	/// by every LevelController instance.
	/// </summary>
	public delegate void LevelEventHandler(Transform levelTransform);
	/// <summary>
	/// Raised through SetInPlace, which StartRoutine calls first, before any optimization or
	/// collider enabling.
	/// </summary>
	public static event LevelEventHandler LevelInPlaceEvent;
	public static void FireLevelInPlace (Transform levelTransform) 
	{
		// A static event with no subscribers is null, so each Fire method checks before invoking;
		// the same pattern repeats for the other four events.
		if (LevelInPlaceEvent != null) 
		{
			LevelInPlaceEvent (levelTransform);
		}
	}
	/// <summary>
	/// Raised through SetReady at the end of StartRoutine, after the level's colliders have been
	/// enabled.
	/// </summary>
	public static event LevelEventHandler LevelReadyEvent;
	public static void FireLevelReady (Transform levelTransform) 
	{
		if (LevelReadyEvent != null) 
		{
			LevelReadyEvent (levelTransform);
		}
	}
	/// <summary>
	/// Raised by OnAfterWorldReset, so only while this component is subscribed to
	/// EventManager.AfterWorldResetEvent, between Start and OnDestroy.
	/// </summary>
	public static event LevelEventHandler LevelFinishResetEvent;
	public static void FireLevelFinishReset (Transform levelTransform) 
	{
		if (LevelFinishResetEvent != null) 
		{
			LevelFinishResetEvent (levelTransform);
		}
	}
	public static event LevelEventHandler LevelFinishedBeforeEvent;
	public static void FireLevelFinishedBefore (Transform levelTransform) 
	{
		if (LevelFinishedBeforeEvent != null) 
		{
			LevelFinishedBeforeEvent (levelTransform);
		}
	}
	/// <summary>
	/// Raised from OnDestroy with this level's transform, before the world-reset subscription is
	/// removed.
	/// </summary>
	public static event LevelEventHandler LevelDestroyEvent;
	public static void FireLevelDestroy (Transform levelTransform) 
	{
		if (LevelDestroyEvent != null) 
		{
			LevelDestroyEvent (levelTransform);
		}
	}
	#endregion
	#region monobehaviour
	/// <summary>
	/// Transform.Find only checks direct children (or a slash path), so a CameraFly deeper in the
	/// hierarchy is not removed here; Optimize later searches the whole scene for that name.
	/// </summary>
	void Awake()
	{
		Transform cameraFly = transform.Find ("CameraFly");
		if (cameraFly != null) {
			Debug.Log ("TEMPORARY: destroy cameraFly object ... de acolo vin warnigurile de missing reference");
			// Destroy is deferred to the end of the frame, so the child still exists for the rest
			// of this Awake call.
			GameObject.Destroy (cameraFly.gameObject);
		}
	}
	/// <summary>
	/// Subscribes in Start and unsubscribes in OnDestroy; removing a handler that was never added
	/// does nothing for a C# event, so destruction before Start raises no error here.
	/// </summary>
	void Start ()
	{
		EventManager.AfterWorldResetEvent += OnAfterWorldReset;
	}
	/// <summary>
	/// LevelDestroyEvent goes out first, while the transform is still valid for listeners, and then
	/// the reset handler is detached so later world resets no longer reach this level.
	/// </summary>
	void OnDestroy() 
	{
		FireLevelDestroy (transform);
		EventManager.AfterWorldResetEvent -= OnAfterWorldReset;
	}

	/// <summary>
	/// Turns a world reset into LevelFinishResetEvent carrying this level's transform.
	/// </summary>
	void OnAfterWorldReset ()
	{
		FireLevelFinishReset (transform);
	}
	#endregion
	#region StartLevel
	/// <summary>
	/// Work runs in a coroutine so it can wait first; calling StartLevel twice starts two routines,
	/// and each raises both events.
	/// </summary>
	public void StartLevel ()
	{
		StartCoroutine (StartRoutine ());
	}
	
	IEnumerator StartRoutine ()
	{
		// Waits until the end of the current frame, after this frame's Update calls and rendering,
		// before raising any event or optimizing.
		yield return new WaitForEndOfFrame ();
		
		SetInPlace ();
		
		// optimized is serialized, so a level optimized earlier and saved with the flag set skips
		// straight to enabling colliders; otherwise Optimize runs now, at play time, and leaves
		// its colliders disabled for the loop below.
		if (!optimized) 
		{
			Optimize ();
		}
		
		// Optimize disables every collider it gathers and this loop turns them back on; colliders
		// not in allColliders keep whatever state they had.
		foreach (Collider c in allColliders) 
		{
			c.enabled = true;
		}
		
		// LevelReady comes only after the gathered colliders are enabled, so its listeners see a
		// level with collision in place.
		SetReady ();
	}
	
	/// <summary>
	/// Logs a three-step countdown one second apart; each message goes out before its wait, so the
	/// last appears about two seconds after the first and the coroutine ends a second later.
	/// </summary>
	IEnumerator StartCounter (string message)
	{
		Debug.Log (message + " in 3");
		yield return new WaitForSeconds (1);
		Debug.Log (message + " in 2");
		yield return new WaitForSeconds (1);
		Debug.Log (message + " in 1");
		yield return new WaitForSeconds (1);
	}
	#endregion
	#region set stuff
	/// <summary>
	/// Public, so callers can raise LevelInPlace for this level without going through StartLevel.
	/// </summary>
	public void SetInPlace ()
	{
		FireLevelInPlace (transform);
	}
	
	public void SetReady ()
	{
		FireLevelReady (transform);
	}
	#endregion  
	#region get stuff
	/// <summary>
	/// Checks for a direct child named "Level Start" and falls back to "Level Start Old"; returns
	/// null if neither exists.
	/// </summary>
	public GameObject GetStartObject ()
	{
		Transform transformStart = transform.Find ("Level Start");
		
		if (transformStart == null)
			transformStart = transform.Find ("Level Start Old");
		
		if (transformStart != null)
			return transformStart.gameObject;
		
		return null;
	}

    #region GetFinishObject

    /// <summary>
    /// Same direct-child lookup for "Level Finish", with no fallback name.
    /// </summary>
    public GameObject GetFinishObject()
    {
        Transform transformFinish = transform.Find("Level Finish");

        if (transformFinish != null) 
			return transformFinish.gameObject;

        return null;
    }

    #endregion



    /// <summary>
    /// Straight-line distance between start and finish, not a path length, with -1 as a sentinel
    /// when either is missing. Example: start at (0,0,0) and finish at (3,0,4) give 5.
    /// </summary>
    public float GetLength ()
	{
		GameObject startObject = GetStartObject ();
		GameObject finishObject = GetFinishObject ();
		
		if (startObject == null || finishObject == null) 
		{
			return -1;
		}
		
		return Vector3.Distance (startObject.transform.position, finishObject.transform.position);
	}
	#endregion
	#region OPTIMIZE stuff
	/// <summary>
	/// Unity serializes public fields even when they are hidden from the Inspector, so this flag
	/// and the lists below persist if Optimize runs in the editor and the scene or prefab is then
	/// saved.
	/// </summary>
	[HideInInspector]
	public bool optimized;
	/// <summary>
	/// Every collider built or kept by the Combine methods; Optimize disables them all and
	/// StartRoutine enables them.
	/// </summary>
	[HideInInspector]
	public List<Collider> allColliders;
	/// <summary>
	/// Combined render objects made by the Combine methods; CombineFloors and CombineFloorsSlippery
	/// can each add two, one for blocks and slopes and one for prisms.
	/// </summary>
	[HideInInspector]
	public List<GameObject> allCombinedObjects;
	/// <summary>
	/// Collider holders, created lazily by the first Combine method that needs each one and reused
	/// by later ones: walls and floors share the box holder, and roller nuts and bumps share the
	/// sphere holder.
	/// </summary>
	GameObject boxCollidersParent;
	GameObject boxCollidersSlipperyParent;
	GameObject capsuleCollidersParent;
	GameObject sphereCollidersParent;
	/// <summary>
	/// Moving parts matched by exact name in Optimize; this class only records them and does not
	/// change them.
	/// </summary>
	[HideInInspector]
	public List<GameObject> allModifiedObjects;
	/// <summary>
	/// Child transform count taken at the start of Optimize, for the before/after log in
	/// PrintObjectCount.
	/// </summary>
	int cacheObjectCount;
	
	/// <summary>
	/// Changes the hierarchy with DestroyImmediate, so matched originals are destroyed or stripped
	/// of their meshes by the time it returns; it ends by setting optimized, which StartRoutine
	/// checks before calling it.
	/// </summary>
	public void Optimize ()
	{
		// delete CameraFly used for editing
		GameObject cameraFly = GameObject.Find ("CameraFly");
		// GameObject.Find searches the whole scene for an active object with that name, unlike the
		// direct-child lookup in Awake, so the CameraFly removed here need not belong to this
		// level.
		if (cameraFly != null) {
			DestroyImmediate (cameraFly);
		}
		
		// clear arrays
		allColliders = new List<Collider> ();
		// Fresh lists on each run, so entries from an earlier run are dropped rather than appended
		// to.
		allCombinedObjects = new List<GameObject> ();
		allModifiedObjects = new List<GameObject> ();
		
		// cache object count
		CacheObjectCount ();
		
		// stopwatch start
		float timer = Time.realtimeSinceStartup;
		
		// Holders are cleared so this run creates its own lazily instead of adding to objects from
		// an earlier run.
		boxCollidersParent = null;
		boxCollidersSlipperyParent = null;
		capsuleCollidersParent = null;
		sphereCollidersParent = null;
		
		#region OPTIMIZE static stuff
		// walls
		CombineWalls ();
		
		// floors
		CombineFloors ();
		
		// floors slippery
		CombineFloorsSlippery ();
		
		// ramps flat
		CombineRampsFlat ();
		
		// ramps curved
		CombineRampsCurved ();
		
		// ramps circular
		CombineRampsCircular ();
		
		// pipes
		CombinePipes ();

		// Platform Balance Nuts
		CombinePlatformBalanceNuts();

		// Roller Nuts
		CombineRollerNuts();

		// bumps
		CombineBumps ();

		//platform hinge base
		CombinePlatformHinge ();
        
        //trampoline
        CombineTrampoline();
		#endregion
		
		#region OPTIMIZE non-static stuff
		// moving gates, platforms, crates, rollers, conveyors and propellers (allow active status change during game, don't make static)
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			// Children are read again after the combines, so objects destroyed by them no longer
			// appear. Matching is exact, so a duplicate that Unity names "Roller (1)" is not
			// recorded.
			if (t != null) {
				if (t.gameObject.name == "FloorGateBack") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "FloorGateForward") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Platform Balance") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Platform Hinge") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Platform Mobile") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Platform Mobile Slope") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Platform Mobile Slope Prisma 1") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Platform Mobile Slope Prisma 2") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Platform Mobile Slope Prisma 3") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Platform Mobile Slope Prisma 4") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Platform Temporary") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Crate push") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Roller") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Conveyor") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "ConveyorSlope") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Propeller Hub Renderer") {
					allModifiedObjects.Add (t.gameObject);
				} else if (t.gameObject.name == "Propeller Blade 0") {
					allModifiedObjects.Add (t.gameObject);
				}
			}
		}

		#endregion
		
		// make all combined parent objects static
		if (boxCollidersParent != null) 
		{
			// Holders are marked static only after every combine has finished adding colliders to
			// them.
			boxCollidersParent.isStatic = true;
		}
		
		if (boxCollidersSlipperyParent != null) 
		{
			boxCollidersSlipperyParent.isStatic = true;
		}
		
		if (capsuleCollidersParent != null) 
		{
			capsuleCollidersParent.isStatic = true;
		}
		
		if (sphereCollidersParent != null) 
		{
			sphereCollidersParent.isStatic = true;
		}
		
		// disable all colliders
		// will be enabled at StartLevel
		foreach (Collider c in allColliders) 
		{
			// Colliders stay off until StartRoutine enables them, just before LevelReady is
			// raised.
			c.enabled = false;
		}
		
		// set optimized true
		optimized = true;
		
		// Elapsed real seconds with five decimals; realtimeSinceStartup is not affected by the
		// time scale.
		Debug.Log ("OPTIMIZED '" + gameObject.name + "' in " + (Time.realtimeSinceStartup - timer).ToString ("f5"));
		
		// Invoke finds the method by its string name, so renaming PrintObjectCount silently stops
		// this log; the count is taken 0.1 s later.
		Invoke ("PrintObjectCount", 0.1f);
	}
	
	/// <summary>
	/// Walls get one render submesh and box colliders. Unrotated walls have their BoxCollider
	/// rebuilt on the box holder and are destroyed; rotated walls keep their own collider, lose
	/// their mesh components and move under the holder.
	/// </summary>
	void CombineWalls ()
	{
		List<GameObject> gameObjectsToCombine = new List<GameObject> ();
		
		#region find objects to combine
		// Includes this object itself; inactive children are skipped by the default overload, so
		// disabled walls are not combined.
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			if (t.name == "Wall") 
			{
				gameObjectsToCombine.Add (t.gameObject);
				validObject = true;
			}
			
			if (validObject) 
			{
				// Only matched objects lose their static flag; unmatched children keep theirs.
				t.gameObject.isStatic = false;
			}
		}
		#endregion
		
		#region combine
		// With no walls nothing is created, not even the box holder.
		if (gameObjectsToCombine.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsToCombine.Count + " walls ...");

            #region instantiate combined parent gameobject

            // Created at the world origin and then parented; setting transform.parent keeps the
            // world pose, so the holder's local space matches world space. The collider centers
            // below rely on this.
            if (boxCollidersParent == null) {
                boxCollidersParent = new GameObject("Box Colliders Combined");
                boxCollidersParent.transform.parent = transform;
                // The holder's layer applies to every collider added to it.
                boxCollidersParent.layer = 11;
            }
            #endregion
            
            //pack wall objects in renderer
            GameObject packedWallObjects = PackGameObjects(gameObjectsToCombine, 0, true);
			
			//instantiate visual object
			List<GameObject> ls = new List<GameObject>();
			ls.Add(packedWallObjects);
			// Second stage: with merging off each input becomes its own submesh using that input's
			// material, so one input gives a one-submesh mesh drawn with the first wall's submesh
			// 0 material.
			GameObject wallMesh = PackGameObjects(ls, 0, false);
			wallMesh.name = "Walls Combined";
			// The vertices were baked with each wall's localToWorldMatrix and the object sits at
			// the origin, and parenting keeps that world pose, so the combined mesh lines up with
			// where the walls were.
			wallMesh.transform.parent = transform;
			
			//set to not render shadows
			MeshRenderer r = wallMesh.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			wallMesh.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (wallMesh);
			
			#region instantiate and migrate colliders

			// Colliders are migrated only after packing, because packing reads each wall's
			// MeshFilter and MeshRenderer, which the steps below destroy. Walls without a
			// BoxCollider are left as they are.
			foreach (GameObject g in gameObjectsToCombine) 
			{
				BoxCollider bc = g.GetComponent<BoxCollider> ();
				
				if (bc != null) 
				{
					// Unity's Vector3 equality is approximate, so very small rotation noise still
					// counts as unrotated.
					if (g.transform.eulerAngles == Vector3.zero) //no angle adjustment
					{
						//copy collider origin and transform based on gameobject own transform
                        BoxCollider newBc = boxCollidersParent.AddComponent<BoxCollider>();
						// TransformPoint gives the world-space center, stored as the holder's
						// local center, which fits because holder space is world space. Example: a
						// wall at (10,0,5) with center (0,0.5,0) and scale 1 gives (10,0.5,5).
						newBc.center = g.transform.TransformPoint(bc.center);
						// Size is scaled by localScale axis by axis; example: size (1,1,1) with
						// localScale (4,2,1) becomes (4,2,1).
						newBc.size = new Vector3(bc.size.x * g.transform.localScale.x, bc.size.y * g.transform.localScale.y, bc.size.z * g.transform.localScale.z);
						
						//add to collider array
						allColliders.Add(newBc);
						
						//destroy
						DestroyImmediate(g);
					}		
					else //angle adjustment
					{
                        // A box on the holder is axis-aligned in world space, so a rotated wall
                        // keeps its own BoxCollider; only its mesh components are removed before
                        // it moves under the holder.
                        DestroyImmediate(g.GetComponent<MeshFilter>());
						DestroyImmediate(g.GetComponent<MeshRenderer>());
						
						g.transform.parent = boxCollidersParent.transform;
						g.isStatic = true;
					
						// The kept original collider is tracked so it is disabled and later
						// re-enabled with the rest.
						allColliders.Add(g.GetComponent<BoxCollider>());
					}
				}
			}
			#endregion
			
			//clean up
			DestroyImmediate (packedWallObjects);
			
		}
		#endregion
	}
	
	/// <summary>
	/// Handles two separate groups. Blocks and slopes are packed once per submesh 0 to 3 and
	/// stacked into one four-submesh mesh, with colliders rebuilt or kept as rotation allows.
	/// Prisms are combined only when all four prism lists are non-empty; if any is empty, no prism
	/// is combined and all of them stay as they are, apart from losing their static flag.
	/// </summary>
	void CombineFloors ()
	{
		List<GameObject> gameObjectsBlocksAndSlopes = new List<GameObject> ();
		List<GameObject> gameObjectsPrisms1 = new List<GameObject> ();
		List<GameObject> gameObjectsPrisms2 = new List<GameObject> ();
		List<GameObject> gameObjectsPrisms3 = new List<GameObject> ();
		List<GameObject> gameObjectsPrisms4 = new List<GameObject> ();
		
		#region find objects to combine
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			// A block or slope must carry at least four materials, since the packing below looks
			// up sharedMaterials[0] to [3] on the first one.
			if (t.name == "FloorBlock" || t.name == "FloorSlope") 
			{
				gameObjectsBlocksAndSlopes.Add (t.gameObject);
				validObject = true;
			}
			else if (t.name == "FloorSlopePrism1") 
			{
				gameObjectsPrisms1.Add (t.gameObject);
				validObject = true;
			}
			else if (t.name == "FloorSlopePrism2") 
			{
				gameObjectsPrisms2.Add (t.gameObject);		
				validObject = true;
			}
			else if (t.name == "FloorSlopePrism3") 
			{
				gameObjectsPrisms3.Add (t.gameObject);	
				validObject = true;
			}
			else if (t.name == "FloorSlopePrism4") 
			{
				gameObjectsPrisms4.Add (t.gameObject);			
				validObject = true;
			}
			
			if (validObject) 
			{
				t.gameObject.isStatic = false;
			}
		}
		#endregion
		
		#region combine
		if (gameObjectsBlocksAndSlopes.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsBlocksAndSlopes.Count + " floors ...");
			
			#region instantiate combined parent gameobject

			if (boxCollidersParent == null) {
                boxCollidersParent = new GameObject("Box Colliders Combined");
                boxCollidersParent.transform.parent = transform;
                boxCollidersParent.layer = 11;
            }

			#endregion
			
			//pack floor objects in renderer
			GameObject packedFloorObjectsAtlas0 = PackGameObjects(gameObjectsBlocksAndSlopes, 0, true);
			GameObject packedFloorObjectsAtlas1 = PackGameObjects(gameObjectsBlocksAndSlopes, 1, true);
			
			GameObject packedFloorObjectsAtlasSide = PackGameObjects(gameObjectsBlocksAndSlopes, 2, true);
			GameObject packedFloorObjectsAtlasTop = PackGameObjects(gameObjectsBlocksAndSlopes, 3, true);			
			
			//instantiate visual object
			List<GameObject> ls = new List<GameObject>();
			ls.Add(packedFloorObjectsAtlas0);	
			ls.Add(packedFloorObjectsAtlas1);
			ls.Add(packedFloorObjectsAtlasSide);
			ls.Add(packedFloorObjectsAtlasTop);
			// Stacks the four merged meshes as four submeshes, in the order 0, 1, Side, Top, each
			// drawn with the first block or slope's material at that index.
			GameObject floorMesh = PackGameObjects(ls, 0, false);
			floorMesh.name = "Floors Combined";
			floorMesh.transform.parent = transform;
			
			//set to not render shadows
			MeshRenderer r = floorMesh.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			floorMesh.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (floorMesh);
			
			#region instantiate and migrate colliders
			foreach (GameObject g in gameObjectsBlocksAndSlopes) 
			{
				BoxCollider bc = g.GetComponent<BoxCollider> ();
				
				if (bc != null) 
				{
					if (g.transform.eulerAngles == Vector3.zero) //no angle adjustment
					{
						//copy collider origin and transform based on gameobject own transform
                        BoxCollider newBc = boxCollidersParent.AddComponent<BoxCollider>();
						newBc.center = g.transform.TransformPoint(bc.center);
						newBc.size = new Vector3(bc.size.x * g.transform.localScale.x, bc.size.y * g.transform.localScale.y, bc.size.z * g.transform.localScale.z);
						
						//add to collider array
						allColliders.Add(newBc);
						
						//destroy
						DestroyImmediate(g);
					}		
					else //angle adjustment
					{
						bool keepCollider = false;
						
						// Only a pure yaw rotation can become an axis-aligned box on the holder;
						// any x or z tilt keeps the original collider.
						if (g.transform.eulerAngles.x == 0 && g.transform.eulerAngles.z == 0) 
						{
							//flip x and y for humongous collider to fit wall if rotation y is divisible by 90 degrees
							if (g.transform.eulerAngles.y % 90 < 1) 
							{
								// eulerAngles are reported from 0 to 360, so this test chooses
								// between keeping x and z (yaw near 0 or 180) and swapping them
								// (near 90 or 270). Example: y = 90 gives 90 % 90 = 0 < 1 and
								// fails both ranges, so sizes swap; y = 180 stays unswapped; y =
								// 89.5 gives 89.5, not below 1, so the collider is kept; y = 90.5
								// gives 0.5 and is treated as 90.
								if ((Mathf.Abs(g.transform.eulerAngles.y) < 45) || ((Mathf.Abs(g.transform.eulerAngles.y) > 135) && (Mathf.Abs(g.transform.eulerAngles.y) < 215))) 
								{
                                    BoxCollider newBc = boxCollidersParent.AddComponent<BoxCollider>();
									newBc.center = g.transform.TransformPoint(bc.center);
									newBc.size = new Vector3(bc.size.x * g.transform.localScale.x, bc.size.y * g.transform.localScale.y, bc.size.z * g.transform.localScale.z);
								
									allColliders.Add(newBc);
								} 
								else 
								{
                                    BoxCollider newBc = boxCollidersParent.AddComponent<BoxCollider>();
									newBc.center = g.transform.TransformPoint(bc.center);
									// Swapping x and z turns a 90 or 270 yaw into an axis-aligned
									// box: size (2,1,6) at scale 1 becomes (6,1,2); TransformPoint
									// already handles the rotated center.
									newBc.size = new Vector3(bc.size.z * g.transform.localScale.z, bc.size.y * g.transform.localScale.y, bc.size.x * g.transform.localScale.x);
								
									allColliders.Add(newBc);
								}
								
								DestroyImmediate(g);
							} 
							else 
							{
								// A yaw that is not within 1 degree above a multiple of 90 keeps
								// its original rotated collider.
								keepCollider = true;
							}
						} 
						else 
						{
							keepCollider = true;
						}
						
						// The kept original retains its own collider and physic material, loses
						// its mesh components and moves under the box holder.
						if (keepCollider) 
						{
							DestroyImmediate(g.GetComponent<MeshFilter>());
							DestroyImmediate(g.GetComponent<MeshRenderer>());
							
							g.transform.parent = boxCollidersParent.transform;
							g.isStatic = true;
						
							allColliders.Add(g.GetComponent<BoxCollider>());
						}
					}
				}
			}
			#endregion
		
			//clean up
			DestroyImmediate (packedFloorObjectsAtlas0);
			DestroyImmediate (packedFloorObjectsAtlas1);
			DestroyImmediate (packedFloorObjectsAtlasSide);
			DestroyImmediate (packedFloorObjectsAtlasTop);
		}
		
		// The log reports only the Prism1 count.
		if (gameObjectsPrisms1.Count > 0 && gameObjectsPrisms2.Count > 0 && gameObjectsPrisms3.Count > 0 && gameObjectsPrisms4.Count > 0)
		{
			Debug.Log ("Combine " + gameObjectsPrisms1.Count + " prisms ...");		
			
			#region instantiate combined parent gameobject

			if (boxCollidersParent == null) {
                boxCollidersParent = new GameObject("Box Colliders Combined");
                boxCollidersParent.transform.parent = transform;
                boxCollidersParent.layer = 11;
            }

			#endregion
			
			// Each entry pairs an object with one submesh index, so an object listed twice
			// contributes two submeshes to the same packed mesh.
			List<GameObject> lgLocal = new List<GameObject>();
			List<int> liLocal = new List<int>();
			
			#region pack prisms for atlas 0
			lgLocal.Clear();
			liLocal.Clear();
			
			foreach (GameObject g in gameObjectsPrisms1) 
			{
				// Atlas 0 takes submeshes 0 and 2 of Prism1, submesh 2 of Prism2 and Prism3, and
				// submeshes 0 and 2 of Prism4, all drawn with one material: the first Prism1's
				// material at index 0.
				lgLocal.Add(g); liLocal.Add(0); lgLocal.Add(g); liLocal.Add(2);
			}
			foreach (GameObject g in gameObjectsPrisms2) 
			{
				lgLocal.Add(g); liLocal.Add(2);
			}
			foreach (GameObject g in gameObjectsPrisms3) 
			{
				lgLocal.Add(g); liLocal.Add(2);
			}
			foreach (GameObject g in gameObjectsPrisms4) 
			{
				lgLocal.Add(g); liLocal.Add(0); lgLocal.Add(g); liLocal.Add(2);
			}
	
			GameObject packedPrismsAtlas0 = PackGameObjects(lgLocal, liLocal, true);
			#endregion
			
			#region pack prisms for atlas 1
			lgLocal.Clear();
			liLocal.Clear();
			
			// Atlas 1 takes submesh 1 of Prism1 and submeshes 0 and 1 of Prism2, drawn with the
			// first Prism1's material at index 1.
			foreach (GameObject g in gameObjectsPrisms1) {
				lgLocal.Add(g); liLocal.Add(1);
			}
			foreach (GameObject g in gameObjectsPrisms2) {
				lgLocal.Add(g); liLocal.Add(0);
				lgLocal.Add(g); liLocal.Add(1);
			}
			
			GameObject packedPrismsAtlas1 = PackGameObjects(lgLocal, liLocal, true);
			
			#endregion
			
			#region pack prisms for atlas 2
			lgLocal.Clear();
			liLocal.Clear();
			
			// Atlas 2 takes submeshes 0 and 1 of Prism3 and submesh 1 of Prism4, drawn with the
			// first Prism3's material at index 0.
			foreach (GameObject g in gameObjectsPrisms3) {
				lgLocal.Add(g); liLocal.Add(0);
				lgLocal.Add(g); liLocal.Add(1);
			}
			foreach (GameObject g in gameObjectsPrisms4) {
				lgLocal.Add(g); liLocal.Add(1);
			}
			

			GameObject packedPrismsAtlas2 = PackGameObjects(lgLocal, liLocal, true);
			#endregion
			
			//instantiate visual object
			List<GameObject> ls = new List<GameObject>();
			ls.Add(packedPrismsAtlas0);	
			ls.Add(packedPrismsAtlas1);
			ls.Add(packedPrismsAtlas2);
			// The three merged meshes become the three submeshes of the visible prism object.
			GameObject prismMesh = PackGameObjects(ls, 0, false);
			prismMesh.name = "Prisms Combined";
			prismMesh.transform.parent = transform;
			
			//set to not render shadows
			MeshRenderer r = prismMesh.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			prismMesh.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (prismMesh);
			
			#region instantiate and migrate colliders
			// Prism colliders are never rebuilt: each prism keeps its own, whatever its rotation,
			// loses its mesh components and moves under the box holder.
			foreach (GameObject g in gameObjectsPrisms1) 
			{
				DestroyImmediate(g.GetComponent<MeshFilter>());
				DestroyImmediate(g.GetComponent<MeshRenderer>());
				
				g.transform.parent = boxCollidersParent.transform;
				g.isStatic = true;
				
				allColliders.Add(g.GetComponent<BoxCollider>());
			}
			foreach (GameObject g in gameObjectsPrisms2) 
			{
				DestroyImmediate(g.GetComponent<MeshFilter>());
				DestroyImmediate(g.GetComponent<MeshRenderer>());
				
				g.transform.parent = boxCollidersParent.transform;
				g.isStatic = true;
				
				allColliders.Add(g.GetComponent<BoxCollider>());
			}
			foreach (GameObject g in gameObjectsPrisms3) 
			{
				DestroyImmediate(g.GetComponent<MeshFilter>());
				DestroyImmediate(g.GetComponent<MeshRenderer>());
				
				g.transform.parent = boxCollidersParent.transform;
				g.isStatic = true;
				
				allColliders.Add(g.GetComponent<BoxCollider>());
			}
			foreach (GameObject g in gameObjectsPrisms4) 
			{
				DestroyImmediate(g.GetComponent<MeshFilter>());
				DestroyImmediate(g.GetComponent<MeshRenderer>());
				
				g.transform.parent = boxCollidersParent.transform;
				g.isStatic = true;
				
				allColliders.Add(g.GetComponent<BoxCollider>());
			}	
			#endregion
			
			//clean up
			DestroyImmediate (packedPrismsAtlas0);
			DestroyImmediate (packedPrismsAtlas1);
			DestroyImmediate (packedPrismsAtlas2);
		}
		#endregion
	}
	
	/// <summary>
	/// Mirrors CombineFloors for the slippery variants, with three differences: colliders go to a
	/// separate holder tagged "slippery", rebuilt colliders copy the original's physic material,
	/// and the combined objects get their own names. Changes to the floor logic need to be made in
	/// both methods to keep them matching.
	/// </summary>
	void CombineFloorsSlippery ()
	{
		List<GameObject> gameObjectsBlocksAndSlopes = new List<GameObject> ();
		List<GameObject> gameObjectsPrisms1 = new List<GameObject> ();
		List<GameObject> gameObjectsPrisms2 = new List<GameObject> ();
		List<GameObject> gameObjectsPrisms3 = new List<GameObject> ();
		List<GameObject> gameObjectsPrisms4 = new List<GameObject> ();
		
		#region find objects to combine
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			if (t.name == "FloorBlockSlippery" || t.name == "FloorSlopeSlippery") 
			{
				gameObjectsBlocksAndSlopes.Add (t.gameObject);
				validObject = true;
			}
			else if (t.name == "FloorSlopePrism1Slippery") 
			{
				gameObjectsPrisms1.Add (t.gameObject);
				validObject = true;
			}
			else if (t.name == "FloorSlopePrism2Slippery") 
			{
				gameObjectsPrisms2.Add (t.gameObject);		
				validObject = true;
			}
			else if (t.name == "FloorSlopePrism3Slippery") 
			{
				gameObjectsPrisms3.Add (t.gameObject);	
				validObject = true;
			}
			else if (t.name == "FloorSlopePrism4Slippery") 
			{
				gameObjectsPrisms4.Add (t.gameObject);			
				validObject = true;
			}
			
			if (validObject) 
			{
				t.gameObject.isStatic = false;
			}
		}
		#endregion
		
		#region combine
		if (gameObjectsBlocksAndSlopes.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsBlocksAndSlopes.Count + " floorsSlippery ...");
			
			#region instantiate combined parent gameobject

			if (boxCollidersSlipperyParent == null) {
                boxCollidersSlipperyParent = new GameObject("Box Colliders Slippery Combined");
                boxCollidersSlipperyParent.transform.parent = transform;
                // Unity throws when assigning a tag that is not defined in the project, so
                // "slippery" must exist there; every collider on this holder reports the holder's
                // tag.
                boxCollidersSlipperyParent.tag = "slippery";
                boxCollidersSlipperyParent.layer = 11;
            }

			#endregion
			
			//pack floor objects in renderer
			GameObject packedFloorObjectsAtlas0 = PackGameObjects(gameObjectsBlocksAndSlopes, 0, true);
			GameObject packedFloorObjectsAtlas1 = PackGameObjects(gameObjectsBlocksAndSlopes, 1, true);
			
			GameObject packedFloorObjectsAtlasSide = PackGameObjects(gameObjectsBlocksAndSlopes, 2, true);
			GameObject packedFloorObjectsAtlasTop = PackGameObjects(gameObjectsBlocksAndSlopes, 3, true);			
			
			//instantiate visual object
			List<GameObject> ls = new List<GameObject>();
			ls.Add(packedFloorObjectsAtlas0);	
			ls.Add(packedFloorObjectsAtlas1);
			ls.Add(packedFloorObjectsAtlasSide);
			ls.Add(packedFloorObjectsAtlasTop);
			GameObject floorMesh = PackGameObjects(ls, 0, false);
			floorMesh.name = "Floors Slippery Combined";
			floorMesh.transform.parent = transform;
			
			//set to not render shadows
			MeshRenderer r = floorMesh.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			floorMesh.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (floorMesh);
			
			#region instantiate and migrate colliders
			foreach (GameObject g in gameObjectsBlocksAndSlopes) 
			{
				BoxCollider bc = g.GetComponent<BoxCollider> ();
				
				if (bc != null) 
				{
					if (g.transform.eulerAngles == Vector3.zero) //no angle adjustment
					{
						//copy collider origin and transform based on gameobject own transform
                        BoxCollider newBc = boxCollidersSlipperyParent.AddComponent<BoxCollider>();
						newBc.center = g.transform.TransformPoint(bc.center);
						newBc.size = new Vector3(bc.size.x * g.transform.localScale.x, bc.size.y * g.transform.localScale.y, bc.size.z * g.transform.localScale.z);
						// Copies the physic material onto the rebuilt collider; CombineFloors does
						// not, so its rebuilt colliders use the default material.
						newBc.sharedMaterial = bc.sharedMaterial;
						
						//add to collider array
						allColliders.Add(newBc);
						
						//destroy
						DestroyImmediate(g);
					}		
					else //angle adjustment
					{
						bool keepCollider = false;
						
						if (g.transform.eulerAngles.x == 0 && g.transform.eulerAngles.z == 0) 
						{
							//flip x and y for humongous collider to fit wall if rotation y is divisible by 90 degrees
							if (g.transform.eulerAngles.y % 90 < 1) 
							{
								if ((Mathf.Abs(g.transform.eulerAngles.y) < 45) || ((Mathf.Abs(g.transform.eulerAngles.y) > 135) && (Mathf.Abs(g.transform.eulerAngles.y) < 215))) 
								{
                                    BoxCollider newBc = boxCollidersSlipperyParent.AddComponent<BoxCollider>();
									newBc.center = g.transform.TransformPoint(bc.center);
									newBc.size = new Vector3(bc.size.x * g.transform.localScale.x, bc.size.y * g.transform.localScale.y, bc.size.z * g.transform.localScale.z);
									newBc.sharedMaterial = bc.sharedMaterial;
									
									allColliders.Add(newBc);
								} 
								else 
								{
                                    BoxCollider newBc = boxCollidersSlipperyParent.AddComponent<BoxCollider>();
									newBc.center = g.transform.TransformPoint(bc.center);
									newBc.size = new Vector3(bc.size.z * g.transform.localScale.z, bc.size.y * g.transform.localScale.y, bc.size.x * g.transform.localScale.x);
									newBc.sharedMaterial = bc.sharedMaterial;
									
									allColliders.Add(newBc);
								}
								
								DestroyImmediate(g);
							} 
							else 
							{
								keepCollider = true;
							}
						} 
						else 
						{
							keepCollider = true;
						}
						
						if (keepCollider) 
						{
							DestroyImmediate(g.GetComponent<MeshFilter>());
							DestroyImmediate(g.GetComponent<MeshRenderer>());
							
							g.transform.parent = boxCollidersSlipperyParent.transform;
							g.isStatic = true;
						
							allColliders.Add(g.GetComponent<BoxCollider>());
						}
					}
				}
			}
			#endregion
		
			//clean up
			DestroyImmediate (packedFloorObjectsAtlas0);
			DestroyImmediate (packedFloorObjectsAtlas1);
			DestroyImmediate (packedFloorObjectsAtlasSide);
			DestroyImmediate (packedFloorObjectsAtlasTop);
		}
		
		// Same all-four-present rule and the same three-atlas layout as the regular prisms.
		if (gameObjectsPrisms1.Count > 0 && gameObjectsPrisms2.Count > 0 && gameObjectsPrisms3.Count > 0 && gameObjectsPrisms4.Count > 0)
		{
			Debug.Log ("Combine " + gameObjectsPrisms1.Count + " prisms Slippery ...");		
			
			#region instantiate combined parent gameobject

			if (boxCollidersSlipperyParent == null) {
                boxCollidersSlipperyParent = new GameObject("Box Colliders Slippery Combined");
                boxCollidersSlipperyParent.transform.parent = transform;
                boxCollidersSlipperyParent.tag = "slippery";
                boxCollidersSlipperyParent.layer = 11;
            }

			#endregion
			
			List<GameObject> lgLocal = new List<GameObject>();
			List<int> liLocal = new List<int>();
			
			#region pack prisms for atlas 0
			lgLocal.Clear();
			liLocal.Clear();
			
			foreach (GameObject g in gameObjectsPrisms1) 
			{
				lgLocal.Add(g); liLocal.Add(0); lgLocal.Add(g); liLocal.Add(2);
			}
			foreach (GameObject g in gameObjectsPrisms2) 
			{
				lgLocal.Add(g); liLocal.Add(2);
			}
			foreach (GameObject g in gameObjectsPrisms3) 
			{
				lgLocal.Add(g); liLocal.Add(2);
			}
			foreach (GameObject g in gameObjectsPrisms4) 
			{
				lgLocal.Add(g); liLocal.Add(0); lgLocal.Add(g); liLocal.Add(2);
			}
	
			GameObject packedPrismsAtlas0 = PackGameObjects(lgLocal, liLocal, true);
			#endregion
			
			#region pack prisms for atlas 1
			lgLocal.Clear();
			liLocal.Clear();
			
			foreach (GameObject g in gameObjectsPrisms1) {
				lgLocal.Add(g); liLocal.Add(1);
			}
			foreach (GameObject g in gameObjectsPrisms2) {
				lgLocal.Add(g); liLocal.Add(0);
				lgLocal.Add(g); liLocal.Add(1);
			}
			
			GameObject packedPrismsAtlas1 = PackGameObjects(lgLocal, liLocal, true);
			
			#endregion
			
			#region pack prisms for atlas 2
			lgLocal.Clear();
			liLocal.Clear();
			
			foreach (GameObject g in gameObjectsPrisms3) {
				lgLocal.Add(g); liLocal.Add(0);
				lgLocal.Add(g); liLocal.Add(1);
			}
			foreach (GameObject g in gameObjectsPrisms4) {
				lgLocal.Add(g); liLocal.Add(1);
			}
			

			GameObject packedPrismsAtlas2 = PackGameObjects(lgLocal, liLocal, true);
			#endregion
			
			//instantiate visual object
			List<GameObject> ls = new List<GameObject>();
			ls.Add(packedPrismsAtlas0);	
			ls.Add(packedPrismsAtlas1);
			ls.Add(packedPrismsAtlas2);
			GameObject prismMesh = PackGameObjects(ls, 0, false);
			prismMesh.name = "Prisms Slippery Combined";
			prismMesh.transform.parent = transform;
			
			//set to not render shadows
			MeshRenderer r = prismMesh.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			prismMesh.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (prismMesh);
			
			#region instantiate and migrate colliders
			foreach (GameObject g in gameObjectsPrisms1) 
			{
				DestroyImmediate(g.GetComponent<MeshFilter>());
				DestroyImmediate(g.GetComponent<MeshRenderer>());
				
				g.transform.parent = boxCollidersSlipperyParent.transform;
				g.isStatic = true;
				
				allColliders.Add(g.GetComponent<BoxCollider>());
			}
			foreach (GameObject g in gameObjectsPrisms2) 
			{
				DestroyImmediate(g.GetComponent<MeshFilter>());
				DestroyImmediate(g.GetComponent<MeshRenderer>());
				
				g.transform.parent = boxCollidersSlipperyParent.transform;
				g.isStatic = true;
				
				allColliders.Add(g.GetComponent<BoxCollider>());
			}
			foreach (GameObject g in gameObjectsPrisms3) 
			{
				DestroyImmediate(g.GetComponent<MeshFilter>());
				DestroyImmediate(g.GetComponent<MeshRenderer>());
				
				g.transform.parent = boxCollidersSlipperyParent.transform;
				g.isStatic = true;
				
				allColliders.Add(g.GetComponent<BoxCollider>());
			}
			foreach (GameObject g in gameObjectsPrisms4) 
			{
				DestroyImmediate(g.GetComponent<MeshFilter>());
				DestroyImmediate(g.GetComponent<MeshRenderer>());
				
				g.transform.parent = boxCollidersSlipperyParent.transform;
				g.isStatic = true;
				
				allColliders.Add(g.GetComponent<BoxCollider>());
			}	
			#endregion
			
			//clean up
			DestroyImmediate (packedPrismsAtlas0);
			DestroyImmediate (packedPrismsAtlas1);
			DestroyImmediate (packedPrismsAtlas2);
		}
		#endregion
	}
	
	/// <summary>
	/// Flat ramps are packed for submeshes 0 and 1 into a two-submesh object that also carries the
	/// collision: it gets a MeshCollider and layer 11 directly, since no holder is involved. The
	/// originals are destroyed along with any colliders they had.
	/// </summary>
	void CombineRampsFlat ()
	{
		List<GameObject> gameObjectsToCombine = new List<GameObject> ();
		
		#region find objects to combine
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			if (t.name == "RampFlat") 
			{
				gameObjectsToCombine.Add (t.gameObject);
				validObject = true;
			}
			
			if (validObject) 
			{
				t.gameObject.isStatic = false;
			}
		}
		#endregion
		
		/* these don't have box colliders - are using mesh colliders */
		#region combine
		if (gameObjectsToCombine.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsToCombine.Count + " rampsFlat ...");
			
			GameObject packedRampsFlatAtlas0 = PackGameObjects(gameObjectsToCombine, 0, true);
			GameObject packedRampsFlatAtlas1 = PackGameObjects(gameObjectsToCombine, 1, true);
			
			//instantiate visual object
			List<GameObject> ls = new List<GameObject>();
			ls.Add(packedRampsFlatAtlas0);	
			ls.Add(packedRampsFlatAtlas1);
			GameObject wallMesh = PackGameObjects(ls, 0, false);
			wallMesh.name = "Ramps Flat Combined";
			wallMesh.transform.parent = transform;
			wallMesh.layer = 11;
			
			//set to not render shadows
			MeshRenderer r = wallMesh.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			wallMesh.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (wallMesh);
			
			//add mesh collider
			allColliders.Add (wallMesh.AddComponent<MeshCollider>());
			
			//clean up
			foreach (GameObject g in gameObjectsToCombine) 
			{
				// Originals go only after the final mesh is built, because packing reads their
				// MeshFilter and MeshRenderer.
				DestroyImmediate (g);
			}
			
			DestroyImmediate (packedRampsFlatAtlas0);
			DestroyImmediate (packedRampsFlatAtlas1);
		}
		#endregion
	}
	
	/// <summary>
	/// Same steps as CombineRampsFlat for children named exactly "RampCurved"; adding the collider
	/// before setting the layer changes nothing, as the collider stays disabled until StartRoutine.
	/// </summary>
	void CombineRampsCurved ()
	{
		List<GameObject> gameObjectsToCombine = new List<GameObject> ();
		
		#region find objects to combine
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			if (t.name == "RampCurved") 
			{
				gameObjectsToCombine.Add (t.gameObject);
				validObject = true;
			}
			
			if (validObject) 
			{
				t.gameObject.isStatic = false;
			}
		}
		#endregion
		
		/* these don't have box colliders - are using mesh colliders */
		#region combine
		if (gameObjectsToCombine.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsToCombine.Count + " rampsCurved ...");
			
			GameObject packedRampsCurvedAtlas0 = PackGameObjects(gameObjectsToCombine, 0, true);
			GameObject packedRampsCurvedAtlas1 = PackGameObjects(gameObjectsToCombine, 1, true);
			
			//instantiate visual object
			List<GameObject> ls = new List<GameObject>();
			ls.Add(packedRampsCurvedAtlas0);	
			ls.Add(packedRampsCurvedAtlas1);
			GameObject wallMesh = PackGameObjects(ls, 0, false);
			wallMesh.name = "Ramps Curved Combined";
			wallMesh.transform.parent = transform;
			
			//add mesh collider
			allColliders.Add (wallMesh.AddComponent<MeshCollider>());
			
			//set to not render shadows
			MeshRenderer r = wallMesh.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			wallMesh.layer = 11;
			wallMesh.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (wallMesh);
			
			//clean up
			foreach (GameObject g in gameObjectsToCombine) 
			{
				DestroyImmediate (g);
			}
			
			DestroyImmediate (packedRampsCurvedAtlas0);
			DestroyImmediate (packedRampsCurvedAtlas1);
		}
		#endregion
	}
	
	/// <summary>
	/// Same steps as CombineRampsFlat for children named exactly "RampCircular".
	/// </summary>
	void CombineRampsCircular ()
	{
		List<GameObject> gameObjectsToCombine = new List<GameObject> ();
		
		#region find objects to combine
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			if (t.name == "RampCircular") 
			{
				gameObjectsToCombine.Add (t.gameObject);
				validObject = true;
			}
			
			if (validObject) 
			{
				t.gameObject.isStatic = false;
			}
		}
		#endregion
		
		/* these don't have box colliders - are using mesh colliders */
		#region combine
		if (gameObjectsToCombine.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsToCombine.Count + " rampsCircular ...");
			
			GameObject packedRampsCircularAtlas0 = PackGameObjects(gameObjectsToCombine, 0, true);
			GameObject packedRampsCircularAtlas1 = PackGameObjects(gameObjectsToCombine, 1, true);
			
			//instantiate visual object
			List<GameObject> ls = new List<GameObject>();
			ls.Add(packedRampsCircularAtlas0);	
			ls.Add(packedRampsCircularAtlas1);
			GameObject wallMesh = PackGameObjects(ls, 0, false);
			wallMesh.name = "Ramps Circular Combined";
			wallMesh.transform.parent = transform;
			
			//add mesh collider
			allColliders.Add (wallMesh.AddComponent<MeshCollider>());
			
			//set to not render shadows
			MeshRenderer r = wallMesh.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			wallMesh.layer = 11;
			wallMesh.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (wallMesh);
			
			//clean up
			foreach (GameObject g in gameObjectsToCombine) 
			{
				DestroyImmediate (g);
			}
			
			DestroyImmediate (packedRampsCircularAtlas0);
			DestroyImmediate (packedRampsCircularAtlas1);
		}
		#endregion
	}
	
	/// <summary>
	/// Pipes use one pack stage, so the packed object itself is the visible mesh, drawn with the
	/// first pipe's material at index 0. Each original loses its mesh components and moves under
	/// the capsule holder on layer 13, keeping its collider.
	/// </summary>
	void CombinePipes ()
	{
		List<GameObject> gameObjectsToCombine = new List<GameObject> ();
		
		#region find objects to combine
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			// Prefix match: any child whose name starts with "Pipe", such as "Pipe (2)", is
			// combined.
			if (t.name.StartsWith("Pipe")) 
			{
				gameObjectsToCombine.Add (t.gameObject);
				validObject = true;
			}
			
			if (validObject) 
			{
				t.gameObject.isStatic = false;
			}
		}
		#endregion
		
		/* these have capsule colliders */
		#region combine
		if (gameObjectsToCombine.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsToCombine.Count + " pipes ...");
			
			#region instantiate combined parent gameobject

			if (capsuleCollidersParent == null) {
                capsuleCollidersParent = new GameObject("Capsule Colliders Combined");
                capsuleCollidersParent.transform.parent = transform;
                capsuleCollidersParent.layer = 13;
            }

			#endregion

			//pack pipe objects in renderer
			GameObject packedPipeObjects = PackGameObjects(gameObjectsToCombine, 0, true);
			
			//instantiate visual object
			packedPipeObjects.name = "Pipes Combined";
			packedPipeObjects.transform.parent = transform;
			
			//set to not render shadows
			MeshRenderer r = packedPipeObjects.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			packedPipeObjects.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (packedPipeObjects);
			
			//instantiate and migrate colliders
			foreach (GameObject g in gameObjectsToCombine) 
			{
				DestroyImmediate(g.GetComponent<MeshFilter>());
				DestroyImmediate(g.GetComponent<MeshRenderer>());
				
				g.transform.parent = capsuleCollidersParent.transform;
				g.isStatic = true;
			
				// Tracked through the Collider base type, so the kept collider need not be a
				// capsule.
				allColliders.Add(g.GetComponent<Collider>());
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Bumps are packed in one stage, their SphereColliders are rebuilt on the sphere holder and
	/// each original is destroyed; every bump needs a SphereCollider, since its center and radius
	/// are read without a null check.
	/// </summary>
	void CombineBumps ()
	{
		List<GameObject> gameObjectsToCombine = new List<GameObject> ();
		
		#region find objects to combine
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			if (t.name == "bump") 
			{
				gameObjectsToCombine.Add (t.gameObject);
				validObject = true;
			}
			
			if (validObject) 
			{
				t.gameObject.isStatic = false;
			}
		}
		#endregion
		
		/* these have sphere colliders */
		#region combine
		if (gameObjectsToCombine.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsToCombine.Count + " bumps ...");
			
			#region instantiate combined parent gameobject

			if (sphereCollidersParent == null) {
                sphereCollidersParent = new GameObject("Sphere Colliders Combined");
                sphereCollidersParent.transform.parent = transform;
                sphereCollidersParent.layer = 11;
            }

			#endregion
			
			//pack pipe objects in renderer
			GameObject packedBumps = PackGameObjects(gameObjectsToCombine, 0, true);
			
			//instantiate visual object
			packedBumps.name = "Bumps Combined";
			packedBumps.transform.parent = transform;
			
			//set to not render shadows
			MeshRenderer r = packedBumps.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			packedBumps.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (packedBumps);
			
			//instantiate and migrate colliders
			foreach (GameObject g in gameObjectsToCombine) 
			{
				SphereCollider sc = g.GetComponent<SphereCollider> ();
				
				SphereCollider newCollider = sphereCollidersParent.AddComponent<SphereCollider> ();
                // World-space center stored on a holder whose local space is world space, as with
                // the box colliders.
                newCollider.center = g.transform.TransformPoint(sc.center);
				// Radius scales by localScale.x only; example: radius 0.5 with localScale (2,2,2)
				// gives 1.
				newCollider.radius = sc.radius * g.transform.localScale.x;
				
				DestroyImmediate(g);
				allColliders.Add(newCollider);
			}
		}
		#endregion
	}

	/// <summary>
	/// Hinge bases only keep their looks: they are packed in one stage and the originals are
	/// destroyed together with any colliders they had, and nothing is added to allColliders.
	/// </summary>
	void CombinePlatformHinge ()
	{
		List<GameObject> gameObjectsToCombine = new List<GameObject> ();
		
		#region find objects to combine
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			if (t.name == "Platform Hinge Base") 
			{
				gameObjectsToCombine.Add (t.gameObject);
				validObject = true;
			}
			
			if (validObject) 
			{
				t.gameObject.isStatic = false;
			}
		}
		#endregion
		
		#region combine
		if (gameObjectsToCombine.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsToCombine.Count + " Platform Hinge Bases ...");
			
			//pack pipe objects in renderer
			GameObject packedObjects = PackGameObjects(gameObjectsToCombine, 0, true);
			
			//instantiate visual object
			packedObjects.name = "Platform Hinge Base Combined";
			packedObjects.transform.parent = transform;
			
			//set to not render shadows
			MeshRenderer r = packedObjects.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			packedObjects.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (packedObjects);
			
			//remove the original objects
			foreach (GameObject g in gameObjectsToCombine) 
			{
				DestroyImmediate(g);
			}
		}
		#endregion
	}
    //TRAMPOLINE
    void CombineTrampoline()
    {
        // Same steps as CombinePlatformHinge, for children named exactly "TrampolineOutside".
        List<GameObject> gameObjectsToCombine = new List<GameObject>();

        #region find objects to combine
        foreach (Transform t in transform.GetComponentsInChildren<Transform>())
        {
            bool validObject = false;

            if (t.name == "TrampolineOutside")
            {
                gameObjectsToCombine.Add(t.gameObject);
                validObject = true;
            }

            if (validObject)
            {
                t.gameObject.isStatic = false;
            }
        }
        #endregion

        #region combine
        if (gameObjectsToCombine.Count > 0)
        {
            Debug.Log("Combine " + gameObjectsToCombine.Count + " TrampolineOutside ...");

            //pack pipe objects in renderer
            GameObject packedObjects = PackGameObjects(gameObjectsToCombine, 0, true);

            //instantiate visual object
            packedObjects.name = "TrampolineOutside Combined";
            packedObjects.transform.parent = transform;

            //set to not render shadows
            MeshRenderer r = packedObjects.GetComponent<MeshRenderer>();
            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            //mark rendering object as static
            packedObjects.isStatic = true;

            //add to gameobject array
            allCombinedObjects.Add(packedObjects);

            //remove the original objects
            foreach (GameObject g in gameObjectsToCombine)
            {
                DestroyImmediate(g);
            }
        }
        #endregion
    }

    /// <summary>
    /// Balance nuts are prefix-matched, packed for submeshes 0 and 1 into a two-submesh object on
    /// layer 11, and destroyed; no collider is kept or added for them.
    /// </summary>
    void CombinePlatformBalanceNuts ()
	{
		List<GameObject> gameObjectsToCombine = new List<GameObject> ();
		
		#region find objects to combine
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			if (t.name.StartsWith ("Platform Balance Nut")) 
			{
				gameObjectsToCombine.Add (t.gameObject);
				validObject = true;
			}
			
			if (validObject) 
			{
				t.gameObject.isStatic = false;
			}
		}
		#endregion
		
		#region combine
		if (gameObjectsToCombine.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsToCombine.Count + " Balance Nuts ...");
			
			GameObject packedBalanceNutsAtlas0 = PackGameObjects(gameObjectsToCombine, 0, true);
			GameObject packedBalanceNutsAtlas1 = PackGameObjects(gameObjectsToCombine, 1, true);
			
			//instantiate visual object
			List<GameObject> ls = new List<GameObject> ();
			ls.Add (packedBalanceNutsAtlas0);	
			ls.Add (packedBalanceNutsAtlas1);
			GameObject balanceNutMesh = PackGameObjects (ls, 0, false);
			balanceNutMesh.name = "Balance Nuts Combined";
			balanceNutMesh.transform.parent = transform;
			balanceNutMesh.layer = 11;
			
			//set to not render shadows
			MeshRenderer r = balanceNutMesh.GetComponent<MeshRenderer> ();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			balanceNutMesh.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (balanceNutMesh);
			
			//clean up
			foreach (GameObject g in gameObjectsToCombine) 
			{
				DestroyImmediate (g);
			}
			
			DestroyImmediate (packedBalanceNutsAtlas0);
			DestroyImmediate (packedBalanceNutsAtlas1);
		}
		#endregion
	}

	/// <summary>
	/// Roller nuts get one pack stage and rebuilt SphereColliders on the sphere holder; Optimize
	/// calls this before CombineBumps, so when roller nuts exist, this method creates that shared
	/// holder.
	/// </summary>
	void CombineRollerNuts ()
	{
		List<GameObject> gameObjectsToCombine = new List<GameObject> ();
		
		#region find objects to combine
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) 
		{
			bool validObject = false;
			
			if (t.name.StartsWith ("Roller Nut")) 
			{
				gameObjectsToCombine.Add (t.gameObject);
				validObject = true;
			}
			
			if (validObject) 
			{
				t.gameObject.isStatic = false;
			}
		}
		#endregion

		/* these have sphere colliders */
		#region combine
		if (gameObjectsToCombine.Count > 0) 
		{
			Debug.Log ("Combine " + gameObjectsToCombine.Count + " Roller Nuts ...");
			
			#region instantiate combined parent gameobject

			if (sphereCollidersParent == null) {
                sphereCollidersParent = new GameObject("Sphere Colliders Combined");
                sphereCollidersParent.transform.parent = transform;
                sphereCollidersParent.layer = 11;
            }

			#endregion
			
			//pack pipe objects in renderer
			GameObject packedRollerNuts = PackGameObjects(gameObjectsToCombine, 0, true);
			
			//instantiate visual object
			packedRollerNuts.name = "Roller Nuts Combined";
			packedRollerNuts.transform.parent = transform;
			packedRollerNuts.layer = 11;
			
			//set to not render shadows
			MeshRenderer r = packedRollerNuts.GetComponent<MeshRenderer>();
			r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			
			//mark rendering object as static
			packedRollerNuts.isStatic = true;
			
			//add to gameobject array
			allCombinedObjects.Add (packedRollerNuts);
			
			//instantiate and migrate colliders
			foreach (GameObject g in gameObjectsToCombine) 
			{
				SphereCollider sc = g.GetComponent<SphereCollider> ();
				
				SphereCollider newCollider = sphereCollidersParent.AddComponent<SphereCollider> ();
                newCollider.center = g.transform.TransformPoint(sc.center);
				// Radius scales by localScale.y here; example: radius 0.5 with localScale (1,3,1)
				// gives 1.5.
				newCollider.radius = sc.radius * g.transform.localScale.y;
				
				DestroyImmediate(g);
				allColliders.Add(newCollider);
			}
		}
		#endregion
	}
	#endregion
	#region debug
	/// <summary>
	/// Logs the current child count next to the count cached at the start of Optimize.
	/// </summary>
	void PrintObjectCount ()
	{
		int count = GetObjectCount ();
		
		Debug.Log ("GameObjects in level '" + gameObject.name + "' = " + count + " (before optimization = " + cacheObjectCount + ")");
	}
	
	void CacheObjectCount ()
	{
		cacheObjectCount = GetObjectCount ();
	}
	
	int GetObjectCount ()
	{
		// Counts this object's own transform plus its active descendants; inactive ones are
		// skipped by the default overload.
		return transform.GetComponentsInChildren<Transform> ().Length;
	}
	#endregion
	#region pack stuff
	/// <summary>
	/// Packs explicit (object, submesh) pairs: entry i uses gameObjects[i] with subMeshIndexes[i],
	/// so both lists need the same length and may repeat an object to take several of its
	/// submeshes. Every object needs a MeshFilter and MeshRenderer. With merging on, the result has
	/// one submesh and the first pair's material; an empty list then throws at that lookup.
	/// </summary>
	public GameObject PackGameObjects(List<GameObject> gameObjects, List<int> subMeshIndexes, bool mergeSubMeshes = true)
	{
		// Created at the world origin, which is where vertices baked in world space belong.
		GameObject combinedObject = new GameObject("Packed Multiple");
		
		CombineInstance[] combine = new CombineInstance[gameObjects.Count];
		
		MeshFilter filter = combinedObject.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = combinedObject.AddComponent<MeshRenderer>();
		
		Material[] materials = new Material[gameObjects.Count];
		
		for (int i = 0; i < gameObjects.Count; i++)
		{
			MeshFilter meshFilter = gameObjects[i].GetComponent<MeshFilter>();
			
			combine[i].mesh = meshFilter.sharedMesh;
			combine[i].subMeshIndex = subMeshIndexes[i];
			// Vertices are baked into world space, so the result lines up only while it keeps an
			// identity world pose, as it does when parented through transform.parent.
			combine[i].transform = meshFilter.transform.localToWorldMatrix;
			
			materials[i] = gameObjects[i].GetComponent<MeshRenderer>().sharedMaterial;
		}
		
		// The combined geometry goes into the new object's own mesh, so callers can destroy the
		// source objects afterwards.
		filter.mesh.CombineMeshes(combine, mergeSubMeshes);
		
		if (mergeSubMeshes) 
		{
			// Example: indexes [0, 2] over Prism1 objects use the first Prism1's
			// sharedMaterials[0] for the whole merged mesh.
			meshRenderer.sharedMaterial = gameObjects[0].GetComponent<MeshRenderer>().sharedMaterials[subMeshIndexes[0]];
		} 
		else 
		{
			// With merging off each pair is its own submesh and is drawn with that object's first
			// material.
			meshRenderer.sharedMaterials = materials;
		}
		
		return combinedObject;
	}
	
	/// <summary>
	/// Same as the list overload, but every object contributes the same submesh index. Callers use
	/// it both for first-stage packing (merging on, one material) and for stacking already packed
	/// objects (index 0, merging off, one submesh per input).
	/// </summary>
	public GameObject PackGameObjects (List<GameObject> gameObjects, int subMeshIndex = 0, bool mergeSubMeshes = true)
	{
		// The name carries the index, such as "Packed 2"; callers rename the objects they keep.
		GameObject combinedObject = new GameObject ("Packed " + subMeshIndex);
		
		CombineInstance[] combine = new CombineInstance[gameObjects.Count];
		
		MeshFilter filter = combinedObject.AddComponent<MeshFilter> ();
		MeshRenderer meshRenderer = combinedObject.AddComponent<MeshRenderer> ();
		
		Material[] materials = new Material[gameObjects.Count];
		
		for (int i = 0; i < gameObjects.Count; i++) {
			MeshFilter meshFilter = gameObjects [i].GetComponent<MeshFilter> (); 

			if (meshFilter.sharedMesh == null) {
				GameObject prefabCopy = Instantiate (gameObjects [i]);

				prefabCopy.transform.parent = null;
			}
			
			combine [i].mesh = meshFilter.sharedMesh;
			combine [i].subMeshIndex = subMeshIndex;
			combine [i].transform = meshFilter.transform.localToWorldMatrix;
			
			materials [i] = gameObjects [i].GetComponent<MeshRenderer> ().sharedMaterial;
		}
		
		filter.mesh.CombineMeshes (combine, mergeSubMeshes);
		
		if (mergeSubMeshes) {
			// Example: packing floors with index 3 uses the first floor's sharedMaterials[3]; that
			// object needs at least four materials or the array lookup throws.
			meshRenderer.sharedMaterial = gameObjects [0].GetComponent<MeshRenderer> ().sharedMaterials [subMeshIndex];
		} else {
			meshRenderer.sharedMaterials = materials;
		}
		
		return combinedObject;
	}
	#endregion
	#region ORDER CHECKPOINTS
	/// <summary>
	/// Numbers checkpoints in three passes: rank each by how many placementParent links its remote
	/// control has, stably sort by that rank, then sort each run of equal rank by distance from a
	/// reference point. The reference starts at the level start and moves to the last checkpoint of
	/// each finished run. Checkpoints without a remote control are logged and keep their existing
	/// number.
	/// </summary>
	public void OrderCheckpoints()
	{
		ControllerCheckpointInstant[] checks = gameObject.GetComponentsInChildren<ControllerCheckpointInstant>();
		// Returns early, leaving every number unchanged, when no checkpoint is found on this
		// object or its active children.
		if(checks == null || checks.Length == 0)
		{
			Debug.Log("No checkpoints found!");
			return;
		}
		Debug.Log("Found " + checks.Length + " checkpoints");

		//consider the remote a grid.
		//X, columns
		//Z, rows
		//Y, lines

		List<ControllerCheckpointInstant> unsortedChecks = new List<ControllerCheckpointInstant>();
		List<int> lineNums = new List<int>();
		// Without a ControllerLevelStart the first reference point is the world origin.
		ControllerLevelStart levelStart = gameObject.GetComponentInChildren<ControllerLevelStart>();
		Vector3 pos = Vector3.zero;
		
		if(levelStart != null)
			pos = levelStart.transform.position;

		foreach(ControllerCheckpointInstant check in checks)
		{
			RemoteControl rc = check.remoteControl;


			if(rc== null)
			{
				Debug.Log("Did not find remote for " + check);
			}
			else
			{
				//interrogate its parents until null
				int lineNum = 0; //this is supposed to be the number of the closest parent
				// Depth example: a remote with no placementParent gets 0; one whose parent has no
				// parent gets 1; each further ancestor adds 1.
				RemoteControl parent = rc.placementParent;
				RemoteControl lastParent = rc;

				while(parent != null)
				{
					lineNum++;
					lastParent = parent;
					parent = lastParent.placementParent;
				}

				// The two lists grow together, so index i in lineNums always belongs to
				// unsortedChecks[i]; every swap below moves both.
				unsortedChecks.Add(check);
				lineNums.Add(lineNum);
			}
		}

		//sort like bubble for check number
		int temp;
		ControllerCheckpointInstant tempCheck;
		// Bubble sort by line number that swaps only on strictly less, so checkpoints on the same
		// line keep their GetComponentsInChildren order. Example: [1,0,1] becomes [0,1,1], with
		// the two line-1 checkpoints in their first order.
		for(int i = 0; i < unsortedChecks.Count; i++)
		{
			for(int j = 1; j < unsortedChecks.Count; j++)
			{
				if(lineNums[j] < lineNums[j-1])
				{
					//swap
					temp = lineNums[j-1];
					lineNums[j-1] = lineNums[j];
					lineNums[j] = temp;
					
					tempCheck = unsortedChecks[j-1];
					unsortedChecks[j-1] = unsortedChecks[j];
					unsortedChecks[j] = tempCheck;
				}
			}
		}

		//sort by distance in each line (last distance set as Level Start)
		for(int i = 0; i < unsortedChecks.Count - 1; )
		{
			// Finds the run of equal line numbers starting at i, ending with lastOfLine on its
			// last index. Example with [0,1,1]: at i = 0 the run is index 0 alone; at i = 1 it is
			// indices 1 and 2.
			int lastOfLine = i + 1;
			while(lastOfLine < unsortedChecks.Count &&  lineNums[lastOfLine] == lineNums[i]){
				lastOfLine++;}
			lastOfLine--;
			// A run of one needs no sorting, but its checkpoint still becomes the reference point
			// for the next run.
			if(lastOfLine == i){

				pos = unsortedChecks[i].transform.position;
				i++;
				continue;
			}

			// The outer loop only repeats bubble passes, one per element of the run, which is
			// enough to finish sorting it.
			for (int o = i; o <= lastOfLine; o++)
			{
				for(int j = i + 1; j <= lastOfLine; j++)
				{
					// Every comparison in a run measures from the same reference point; distances
					// are not chained from one checkpoint to the next.
					float firstDist = Vector3.Distance(unsortedChecks[j-1].transform.position, pos);
					float lastDist = Vector3.Distance(unsortedChecks[j].transform.position, pos);
					if(lastDist < firstDist)
					{
						//swap
						temp = lineNums[j-1];
						lineNums[j-1] = lineNums[j];
						lineNums[j] = temp;
						
						tempCheck = unsortedChecks[j-1];
						unsortedChecks[j-1] = unsortedChecks[j];
						unsortedChecks[j] = tempCheck;
					}
					else if(lastDist == firstDist)
					{

						// Exact distance ties are broken by x, then y, then z, each ascending;
						// checkpoints equal in all three keep their order.
						Vector3 firstPos = unsortedChecks[j-1].transform.position;
						Vector3 lastPos = unsortedChecks[j].transform.position;


						if(lastPos.x < firstPos.x)
						{
							//swap
							temp = lineNums[j-1];
							lineNums[j-1] = lineNums[j];
							lineNums[j] = temp;

							tempCheck = unsortedChecks[j-1];
							unsortedChecks[j-1] = unsortedChecks[j];
							unsortedChecks[j] = tempCheck;
						}
						else if(lastPos.x == firstPos.x)
						{
							if(lastPos.y < firstPos.y)
							{
								//swap
								temp = lineNums[j-1];
								lineNums[j-1] = lineNums[j];
								lineNums[j] = temp;
								
								tempCheck = unsortedChecks[j-1];
								unsortedChecks[j-1] = unsortedChecks[j];
								unsortedChecks[j] = tempCheck;
							}
							else if(lastPos.y == firstPos.y)
							{
								if(lastPos.z < firstPos.z)
								{
									//swap
									temp = lineNums[j-1];
									lineNums[j-1] = lineNums[j];
									lineNums[j] = temp;
									
									tempCheck = unsortedChecks[j-1];
									unsortedChecks[j-1] = unsortedChecks[j];
									unsortedChecks[j] = tempCheck;
								}
							}
						}
					}
				}
			}

			// The last checkpoint of the run, the farthest from the old reference after
			// tie-breaking, becomes the reference for the next line.
			pos = unsortedChecks[lastOfLine].transform.position;
			i = lastOfLine + 1;
			
		}


		//number them all

		for(int i = 0; i < unsortedChecks.Count; i++)
		{
			// Numbers start at 1 in the final order, so the checkpoint on the lowest line nearest
			// the level start gets 1.
			unsortedChecks[i].checkPointNumber = i + 1;
			Debug.Log("setting " + unsortedChecks[i] + " to " + (i+1));
		}
	}
	#endregion
}
