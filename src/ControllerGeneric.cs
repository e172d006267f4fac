/*
 * Base for level pieces that are built in the editor, each tied to a remote-control cube from
 * which subclasses read their size. InitRemoteControl creates that cube under a shared Remotes
 * object. The copy methods transfer pose, parenting and alignment from another remote, and
 * AssureParenting keeps the piece under a single LEVEL object. In play mode each instance
 * subscribes to the LevelController events in Awake and unsubscribes in OnDestroy, passing them to
 * virtual handlers that subclasses override.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerGeneric : MonoBehaviour
{
	//user holds onto this instance since it keeps the settings on it
	public RemoteControl remoteControl;
	
	/// <summary>
	/// Shared by all controllers and used only to number new remote names.
	/// </summary>
	public static int remotesCount = 0;
	
	//used to cache some params between editor runs
	public bool needsRefresh = false;
	
	//level parent object
	private GameObject levelParent = null;

	/// <summary>
	/// Floor thickness shared by every controller; the slope also uses it as its slab thickness.
	/// </summary>
	public static float floorHeight = 0.5f;
	
	private void Awake()
	{
		if (Application.isPlaying)
		{
			LevelController.LevelInPlaceEvent += OnLevelInPlace;
			LevelController.LevelReadyEvent += OnLevelReady;
		}
	}

	private void OnDestroy()
	{
		if (Application.isPlaying)
		{
			LevelController.LevelInPlaceEvent -= OnLevelInPlace;
			LevelController.LevelReadyEvent -= OnLevelReady;
		}
	}

	public virtual void OnLevelInPlace(Transform levelTransform)
	{
		
	}

	public virtual void OnLevelReady(Transform levelTransform)
	{

	}
	
	public void InitRemoteControl()
	{
		if (remoteControl != null)
		{
			return;
		}
		
		//find a reference to the parent
		GameObject remParent = GameObject.Find("Remotes");
		if (remParent == null)
		{
			remParent = new GameObject("Remotes");
		}

		if (remParent.GetComponent<DestroyIfNoChildren>() == null)
		{
			remParent.AddComponent<DestroyIfNoChildren>();
		}
		
		GameObject rem = GameObject.CreatePrimitive(PrimitiveType.Cube);
		rem.transform.parent = remParent.transform;
		// A count of 7 gives "rc0007 " with a trailing space, to which subclasses append their own
		// name.
		rem.name = "rc" + remotesCount.ToString("0000") + " ";
		remotesCount++;
		// An empty material list leaves the cube with nothing drawn, and the trigger keeps its
		// collider from blocking physics.
		rem.GetComponent<MeshRenderer>().materials = new Material[0];
		BoxCollider col = rem.GetComponent<BoxCollider>();
		col.isTrigger = true;
		
		remoteControl = rem.AddComponent<RemoteControl>();
		remoteControl.controller = gameObject;
		remoteControl.remotesParent = remParent.transform;
	}

	public bool IsRemoteControlActive()
	{
		if (remoteControl != null)
		{
			return remoteControl.isActive;
		}
		return false;
	}
	
	public void SelectRemoteControl(GameObject sender)
	{
	}
	
	public virtual void CopyFromRemoteControl(RemoteControl rc)
	{
		if (remoteControl == null)
		{
			// SendMessage calls the subclass's SetupRemoteControl by name, even a private one, so
			// the remote exists before it is written below.
			gameObject.SendMessage("SetupRemoteControl");
		}
		
		remoteControl.gameObject.transform.parent = rc.gameObject.transform.parent;
		remoteControl.SetPosition(rc.gameObject.transform.position);
		remoteControl.gameObject.transform.rotation = rc.gameObject.transform.rotation;
		remoteControl.gameObject.transform.localScale = rc.gameObject.transform.localScale;
	}
	
	public void CopyParentingFromRemoteControl(RemoteControl rc)
	{
		if (remoteControl == null)
		{
			gameObject.SendMessage("SetupRemoteControl");
		}
		remoteControl.SetPlacementParent(rc.placementParent);
		
		remoteControl.alignX = rc.alignX;
		remoteControl.alignY = rc.alignY;
		remoteControl.alignZ = rc.alignZ;
		
		remoteControl.alignXOffset = rc.alignXOffset;
		remoteControl.alignYOffset = rc.alignYOffset;
		remoteControl.alignZOffset = rc.alignZOffset;
	}

	public void SetRemoteControl(RemoteControl rc)
	{
		remoteControl = rc;
	}
	
	private GameObject GetLevelParent()
	{
		if (levelParent == null)
		{
			// Cached after the first lookup; a newly created LEVEL object gets its own
			// LevelController.
			levelParent = GameObject.Find("LEVEL");
			if (levelParent == null)
			{
				levelParent = new GameObject("LEVEL");
				levelParent.AddComponent<LevelController>();
				levelParent.AddComponent<DestroyIfNoChildren>();
			}
		}
		
		return levelParent;
	}
	
	public void AssureParenting()
	{
		GameObject levelParent = GetLevelParent();
		
		if (transform.parent != levelParent.transform)
		{
			transform.parent = GetLevelParent().transform;
		}
	}
}
