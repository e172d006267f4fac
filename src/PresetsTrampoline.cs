/*
 * In edit mode, loads the trampoline's bounce force from its controller once through Init, then
 * writes the field back every frame through SetValues.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsTrampoline : MonoBehaviour 
{
    public float force=20;
    ControllerTrampoline controller;

    public void Init ()
    {
        if(controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerTrampoline> ();
            force = controller.force;
        }
    }

    void LateUpdate ()
    {
        if (!Application.isEditor || Application.isPlaying) return;

        Init ();
        SetValues ();
    }

    public void SetValues ()
    {
        if(controller != null)
        {
            controller.force = force;
        }
    }
}
