/*
 * Syncs a roller's settings with its controller in edit mode. Init copies them in once, and each
 * frame LateUpdate sends them back.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsRoller : MonoBehaviour 
{
    public bool includeNuts;
    public float maxAngle;
    public bool isElliptical;
    public bool yoyoLoop;
    public float rotationSpeed;
    public float startDelay;

    ControllerRoller controller;

    public void Init ()
    {
        if(controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerRoller> ();
            includeNuts = controller.includeNuts;
            isElliptical = controller.isElliptical;
            maxAngle=controller.maxAngle;
            yoyoLoop=controller.yoyoLoop;
            rotationSpeed=controller.rotationSpeed;
            startDelay=controller.startDelay;
        }
    }

    void LateUpdate ()
    {
        if (!Application.isEditor || Application.isPlaying) return;

        Init ();

        if(controller != null)
        {
            controller.includeNuts = includeNuts;
            controller.maxAngle=maxAngle;
            controller.isElliptical=isElliptical;
            controller.yoyoLoop=yoyoLoop;
            controller.rotationSpeed=rotationSpeed;
            // Start delay is sent only while yoyoLoop is on; otherwise the controller keeps its
            // last value.
            if(yoyoLoop)
            {
                controller.startDelay=startDelay;
            }
        }
    }
}
