/*
 * Mirrors balance-platform settings between this component and its controller in edit mode. The
 * frame that first finds the controller copies its values into the fields, and every frame after
 * that pushes the fields back.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsPlatformBalance : MonoBehaviour
{
    public bool includeNuts;
    public float unghiMaxim;
    public bool autoMovement;
    public float autoMovementSpeed;
    public float startDelay;

    ControllerPlatformBalance controller;

    void LateUpdate ()
    {
        if (!Application.isEditor || Application.isPlaying) return;

        if (controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerPlatformBalance> ();
            includeNuts = controller.includeNuts;
            unghiMaxim = controller.unghiMaxim;
            autoMovement = controller.autoMovement;
            autoMovementSpeed = controller.autoMovementSpeed;
            startDelay = controller.startDelay;
        }

        if (controller != null)
        {
            controller.includeNuts = includeNuts;
            controller.unghiMaxim = unghiMaxim;
            controller.autoMovement = autoMovement;
            // Speed and start delay reach the controller only while autoMovement is on; otherwise
            // the controller keeps its earlier values.
            if (autoMovement)
            {
                controller.autoMovementSpeed = autoMovementSpeed;
                controller.startDelay = startDelay;
            }
        }
    }
}
