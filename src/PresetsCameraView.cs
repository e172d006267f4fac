/*
 * Mirrors a ControllerCameraView's viewType on its remote control while editing. It loads the
 * value once, when the controller is first found, and pushes it back on every LateUpdate.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class PresetsCameraView : MonoBehaviour
{
	private ControllerCameraView controller;
	public CameraHorizontalFollowMode viewType;

	void LateUpdate()
	{
		if ( !Application.isEditor || Application.isPlaying )
		{
			return;
		}
		
		if (controller == null)
		{
			controller = gameObject.GetComponent<RemoteControl>().controller.
				GetComponent<ControllerCameraView>();

			viewType = controller.viewType;
		}

		SetValues();
	}

	public void SetValues()
	{
		if (controller!=null)
		{
			controller.viewType = this.viewType;
		}
	}
}
