/*
 * In edit mode, loads the hinge platform's length and angle from its controller once, then writes
 * them back every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsPlatformHinge : MonoBehaviour
{
    public float platformLenght = 1.0f;
    public float platformAngle;

    ControllerPlatformHinge controller;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying) return;

        if (controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerPlatformHinge> ();
            platformLenght =controller.platformLenght;
            platformAngle =controller.platformAngle;
        }

        SetValues();
    }

    public void SetValues ()
    {
        // The field itself is floored at 0.1 before it is sent, so a smaller typed value snaps
        // back.
        if (platformLenght < .1f)
        {
            platformLenght = .1f;
        }
        if(controller != null)
        {
            controller.platformLenght = platformLenght;
            controller.platformAngle = platformAngle;
        }
    }
}
