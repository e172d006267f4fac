/*
 * Edits a moving platform's speed, start delay and pause in edit mode and wires up its start and
 * finish markers. The values are read from the controller when it is first found and pushed back
 * every frame after that. The setup methods create the markers from a prefab. Refresh hands them
 * to the controller only where its start or finish is still empty, so a link already set is never
 * replaced.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsPlatformMobile : MonoBehaviour
{
    [HideInInspector]
    public ControllerPlatformMobileTarget controllerStart;
    [HideInInspector]
    public ControllerPlatformMobileTarget controllerFinish;
    public float speed = 1;
    public float startDelay;
    public float pause;

    ControllerPlatformMobile controller;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying) return;

        Refresh();
    }

    void Refresh()
    {
        if (controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerPlatformMobile> ();
            speed = controller.speed;
            startDelay=controller.startDelay;
            pause = controller.pause;
        }
        if (controller != null)
        {
            controller.speed = speed;
            controller.startDelay = startDelay;
            controller.pause = pause;
        }
        if (controller.start == null && controllerStart != null)
        {
            controller.start = controllerStart.gameObject;
        }
        if (controller.finish == null && controllerFinish != null)
        {
            controller.finish = controllerFinish.gameObject;
        }
    }

    public void SetupControllerStart(Object prefab)
    {
        // The prefab must yield a GameObject carrying ControllerPlatformMobileTarget. The marker
        // is linked to this platform's RemoteControl before its own remote control is set up.
        controllerStart = (Instantiate(prefab) as GameObject).GetComponent<ControllerPlatformMobileTarget>();
        controllerStart.platformRC = GetComponent<RemoteControl>();
        controllerStart.SetupRemoteControl();
    }
    public void SetupControllerFinish(Object prefab)
    {
        controllerFinish = (Instantiate(prefab) as GameObject).GetComponent<ControllerPlatformMobileTarget>();
        controllerFinish.platformRC = GetComponent<RemoteControl>();
        controllerFinish.SetupRemoteControl();
    }
    public void SetPositionControllerStart(Vector3 pos)
    {
        // Does nothing until SetupControllerStart has made the marker.
        if(controllerStart != null)
        {
            controllerStart.remoteControl.SetPosition (pos);
        }
    }
    public void SetPositionControllerFinish(Vector3 pos)
    {
        // Does nothing until SetupControllerFinish has made the marker.
        if(controllerFinish != null)
        {
            controllerFinish.remoteControl.SetPosition (pos);
        }
    }
}
