/*
 * Holds the editable bullet spawner settings on a remote control and keeps them in step with its
 * ControllerBulletBallSpawner while editing. The first LateUpdate finds the controller through the
 * RemoteControl and loads its values. Every LateUpdate then clamps them and writes them back.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class PresetsBulletBallSpawner : MonoBehaviour
{
	public float bulletSpeed = 1f;
    public float interval = 1f;
    public float delay = 0f;
    public float intervalVariation = 0f;
    private ControllerBulletBallSpawner controller;
    
	void LateUpdate()
	{
		if ( !Application.isEditor || Application.isPlaying )
		{
			return;
		}

		if (controller == null)
		{
			controller = gameObject.GetComponent<RemoteControl>().controller.
				GetComponent<ControllerBulletBallSpawner>();

			bulletSpeed = controller.bulletSpeed;
            delay = controller.delay;
            intervalVariation = controller.intervalVariation;
			interval = controller.interval;
		}

		SetValues();
	}

    public void SetValues()
	{
		// interval is clamped before the cap, so the cap uses the clamped value: interval 0.05
		// becomes 0.1, and variation is then held to at most 0.04.
		if (interval < 0.1f)
            interval = 0.1f;
        if (intervalVariation > interval * 0.4f)
            intervalVariation = interval * 0.4f;

		if (bulletSpeed < 0.1f)
			bulletSpeed = 0.1f;
		
		if (controller!=null)
		{
			controller.bulletSpeed = bulletSpeed;
            controller.delay = delay;
            controller.interval = interval;
            controller.intervalVariation = intervalVariation;
        }
        
    }
}
