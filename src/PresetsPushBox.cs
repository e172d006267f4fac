/*
 * Finds the push box's controller through the RemoteControl in edit mode; no settings are passed
 * between the two.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsPushBox : MonoBehaviour
{
    ControllerPushBox controller;

    void LateUpdate ()
    {
        if (!Application.isEditor || Application.isPlaying) return;

        if (controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerPushBox> ();
        }
    }

    public void SetValues ()
    {
        if(controller != null)
        {
        }
    }
}
