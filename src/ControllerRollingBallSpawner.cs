/*
 * Edits a rolling ball spawner in the editor and hands its timing settings to a RollingBallSpawner
 * once the level is placed. Edit-mode Update follows the remote control's position and rotation
 * while it is active and pins the remote control to unit scale. PrepareForGame keeps the object
 * itself: it adds the runtime spawner to it and removes only the dummy ball and this component.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class ControllerRollingBallSpawner : ControllerGeneric
{
	public GameObject rollingBall;
	
	public float interval = 1f;
	public float delay;
	public float fallDistance = 100f;
	
	public float intervalVariation;
	public GameObject ballDummy;
	private Vector3 fixedScale = new Vector3(1f,1f,1f);
	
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
		RollingBallSpawner roll = gameObject.AddComponent<RollingBallSpawner>();
		roll.rollingBall = rollingBall;
		roll.delay = delay;
		roll.interval = interval;
		roll.intervalVariation = intervalVariation;
		roll.fallDistance = fallDistance;
		
		// The remote control is unlinked first, so it does not point at this component after it is
		// destroyed.
		if (remoteControl != null)
		{
			remoteControl.controller = null;
		}
		// Destroy is deferred to the end of the frame in play mode, while edit mode requires
		// DestroyImmediate.
		if (Application.isPlaying)
		{
			Destroy(ballDummy);
			Destroy(this);
		}
		else
		{
			DestroyImmediate(ballDummy);
			DestroyImmediate(this);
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
			// Scale is forced to 1 on both the transform and the stored scale every frame, so
			// resizing the remote control has no effect.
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

            remoteControl.gameObject.AddComponent<PresetsRollingBallSpawner>();
		}
	}
	
	public override void CopyFromRemoteControl (RemoteControl rc)
	{
		base.CopyFromRemoteControl (rc);
		CopyParentingFromRemoteControl(rc);

        // Values come from the controller that the source remote control drives. They go both into
        // this controller and into its own remote control's PresetsRollingBallSpawner, so both
        // hold the same timing.
        ControllerRollingBallSpawner control = rc.controller.GetComponent<ControllerRollingBallSpawner>();

        delay = control.delay;
        interval = control.interval;
        intervalVariation = control.intervalVariation;
        
        PresetsRollingBallSpawner values = remoteControl.gameObject.GetComponent<PresetsRollingBallSpawner>();
        values.delay = control.delay;
        values.interval = control.interval;
        values.intervalVariation = control.intervalVariation;
    }
}
