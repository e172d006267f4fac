/*
 * Raises static enter and exit events carrying this trigger's configured camera follow mode and
 * its own object whenever any collider enters or leaves it. When the level announces readiness
 * with a root matching this trigger's root, the object is marked static.
 */
using UnityEngine;

public class CameraViewTrigger : MonoBehaviour {

	public CameraHorizontalFollowMode cameraViewType;

	public delegate void CameraViewTriggerHandler(CameraHorizontalFollowMode viewType, GameObject trigger);
	/// <summary>
	/// Static events are shared by every trigger in the scene; the null check keeps a raise with no
	/// subscribers from throwing.
	/// </summary>
	public static event CameraViewTriggerHandler CameraViewTriggerEnterEvent;
	public static void CameraViewTriggerEnter(CameraHorizontalFollowMode viewType, GameObject trigger) {
		if (CameraViewTriggerEnterEvent != null)
			CameraViewTriggerEnterEvent(viewType, trigger);
	}
	public static event CameraViewTriggerHandler CameraViewTriggerExitEvent;
	public static void CameraViewTriggerExit(CameraHorizontalFollowMode viewType, GameObject trigger) {
		if (CameraViewTriggerExitEvent != null)
			CameraViewTriggerExitEvent(viewType, trigger);
	}

	//*************************************************************

	void OnTriggerEnter() {
		CameraViewTriggerEnter(cameraViewType, gameObject);
	}
	
	void OnTriggerExit() {
		CameraViewTriggerExit(cameraViewType, gameObject);
	}

    //*********************************************************

    void Awake()
    {
        // Subscribing in Awake and removing in OnDestroy keeps the static LevelReadyEvent from
        // holding destroyed triggers.
        LevelController.LevelReadyEvent += OnLevelReady;
    }

    void OnDestroy()
    {
        LevelController.LevelReadyEvent -= OnLevelReady;
    }

    void OnLevelReady(Transform levelTransform)
    {
        if (transform.root == levelTransform)
        {
            gameObject.isStatic = true;
        }
    }

}
