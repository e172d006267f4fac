/*
 * In edit mode, reads the temporary platform's fade time from its controller once, then floors it
 * at 0.1 and writes it back every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsPlatformTemporary : MonoBehaviour
{
    public float fadeTime=2;
    ControllerPlatformTemporary controller;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying) return;

        if (controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerPlatformTemporary> ();
            fadeTime = controller.fadeTime;
        }

        SetValues();
    }

    public void SetValues ()
    {
        // The field itself is raised, so smaller inputs snap to 0.1.
        if (fadeTime < .1f)
        {
            fadeTime = .1f;
        }
        if(controller != null)
        {
            controller.fadeTime = fadeTime;
        }
    }
}
