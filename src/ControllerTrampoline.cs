/*
 * Edits a trampoline in the editor and removes the editing wrapper once the level is placed. In
 * edit mode, Update follows the remote control's position and rotation while it is active and
 * holds the remote control at a fixed size of 2.25 by 0.125 by 2.25. PrepareForGame passes the
 * force to the Trampoline, prefixes the part names, moves the children out and destroys this
 * controller object.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class ControllerTrampoline : ControllerGeneric
{
	public float force = 20f;
	public Trampoline trampoline;
	public GameObject[] trampolineParts;
	
	private bool staticState;
	private Vector3 fixedScale = new Vector3(2.25f, 0.125f, 2.25f);
	
	public override void OnLevelInPlace (Transform levelTransform)
	{
		base.OnLevelInPlace (levelTransform);
		
		if (levelTransform == transform.root) 
		{
			PrepareForGame();
		}
	}
	
	public void PrepareForGame()
	{
		// The force is pushed into the Trampoline before this object and its force field are
		// destroyed.
		trampoline.SetForce(force);
		
		SetNames();
		SetParenting();
		
		// The prefix marks the object until a deferred Destroy takes effect at the end of the
		// frame.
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
	
	void Update()
	{
		if ( !Application.isEditor || Application.isPlaying )
		{
			return;
		}
		
        SetupRemoteControl();

        if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position; 
			transform.rotation = remoteControl.transform.rotation; 
		}

		if (remoteControl != null)
		{
			remoteControl.transform.localScale = fixedScale;
			remoteControl.scale = fixedScale;
		}

        Setup();
    }

	private void Setup()
	{
		AssureParenting();
	}
	
	public void SetupRemoteControl()
	{
		if (remoteControl == null)
		{
			InitRemoteControl();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			remoteControl.gameObject.transform.localScale = fixedScale;

            remoteControl.gameObject.AddComponent<PresetsTrampoline>();
		}
	}
	
	public override void CopyFromRemoteControl (RemoteControl rc)
	{
		base.CopyFromRemoteControl (rc);
		CopyParentingFromRemoteControl(rc);

        // The force is read from the source remote control's PresetsTrampoline and written into
        // this controller's own after its Init.
        PresetsTrampoline controllerValues = rc.gameObject.GetComponent<PresetsTrampoline>();
        PresetsTrampoline rcValues = remoteControl.gameObject.GetComponent<PresetsTrampoline>();
        rcValues.Init();

        rcValues.force = controllerValues.force;
    }
    
    private void SetStatic(bool newStaticState = true)
	{
		// isStatic is changed only when the request differs from the cached staticState, and then
		// the trampoline and every listed part get the same value.
		if (newStaticState != staticState)
		{
			staticState = newStaticState;
			trampoline.gameObject.isStatic = newStaticState;
			foreach(GameObject piece in trampolineParts)
			{
				piece.isStatic = newStaticState;	
			}
		}
	}
	
	private void SetParenting()
	{
		// Child 0 is taken on each pass, since reparenting shifts the rest down, until no child
		// remains.
		while (transform.childCount > 0) 
		{
			transform.GetChild(0).parent = transform.parent;
		}
	}
	
	private void SetNames()
	{
		// Names are prefixed, not replaced: a part named Spring becomes TrampolineSpring.
		trampoline.gameObject.name = "Trampoline" + trampoline.gameObject.name;
		foreach(GameObject piece in trampolineParts)
		{
			piece.name = "Trampoline" + piece.name;
		}
	}
}
