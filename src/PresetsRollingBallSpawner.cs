/*
 * Loads the ball spawner's timing and fall distance from its controller once in edit mode, then
 * clamps the values and writes them back every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsRollingBallSpawner : MonoBehaviour
{
    public float interval = 1;
    public float fallDistance = 100;
    public float delay;
    public float intervalVariation;

    ControllerRollingBallSpawner controller;

    void LateUpdate ()
    {
        if (!Application.isEditor || Application.isPlaying) return;

        if (controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerRollingBallSpawner> ();
            delay = controller.delay;
            interval = controller.interval;
            intervalVariation = controller.intervalVariation;
            fallDistance = controller.fallDistance;
        }

        SetValues ();
    }

    public void SetValues()
    {
        if (interval < 0.1f)
        {
            interval = .1f;
        }
        // The variation is capped at 40% of the interval after the interval's 0.1 floor. With
        // interval 2 the cap is 0.8, and at the minimum interval of 0.1 it is 0.04.
        if(intervalVariation > interval * .4f)
        {
            intervalVariation = interval * .4f;
        }
        if(controller != null)
        {
            controller.delay = delay;
            controller.interval = interval;
            controller.intervalVariation = intervalVariation;
            controller.fallDistance = fallDistance;
        }
    }
}
