/*
 * Mirrors a ControllerConveyor's speed and end bump on its remote control while editing. Init
 * loads them once, when the controller is first found. Each LateUpdate clamps speed to −25..25, so
 * 30 becomes 25, and writes both values back.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class PresetsConveyor : MonoBehaviour
{
	public float speed = 0f;
	public bool haveEndBump = false;
	
	private ControllerConveyor controller;
	
	public void Init()
	{
		if (controller == null)
		{
			controller = gameObject.GetComponent<RemoteControl>().controller.
				GetComponent<ControllerConveyor>();

			speed = controller.speed;
			haveEndBump = controller.haveEndBump;
		}
	}
	
	void LateUpdate()
	{
		if ( !Application.isEditor || Application.isPlaying )
		{
			return;
		}
		
		Init ();

		speed = Mathf.Clamp (speed, -25f, 25f);
		
		if (controller!=null)
		{
			controller.speed = this.speed;
			controller.haveEndBump = this.haveEndBump;
		}
	}
}
