/*
 * Exposes a propeller's eight settings for edit-mode tweaking. Init copies them from the
 * controller the first time it is found, and LateUpdate then pushes all eight back each frame
 * without clamping.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsPropeller : MonoBehaviour 
{
    public float startAngle;
    public int bladesCount;
    public float bladeWidth;
    public float hubSize;
    public float maxAngle;
    public bool yoyoLoop;
    public float rotationSpeed;
    public float startDelay;

    ControllerPropeller controller;

    /// <summary>
    /// Once the controller is cached, later calls return without touching the fields, so edits made
    /// after that are kept.
    /// </summary>
    public void Init ()
    {
        if(controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerPropeller> ();
            startAngle = controller.startAngle;
            bladesCount = controller.bladesCount;
            bladeWidth = controller.bladeWidth;
            hubSize = controller.hubSize;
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

        // Every field is sent every frame, so the values here override any change made to the
        // controller directly.
        if(controller != null)
        {
            controller.startAngle = startAngle;
            controller.bladesCount = bladesCount;
            controller.bladeWidth = bladeWidth;
            controller.hubSize = hubSize;
            controller.maxAngle=maxAngle;
            controller.yoyoLoop=yoyoLoop;
            controller.rotationSpeed=rotationSpeed;
            controller.startDelay=startDelay;
        }
    }
}
