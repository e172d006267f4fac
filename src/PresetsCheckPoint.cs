/*
 * Links a checkpoint's remote control to a spawn point while editing. SetupControllerSpawn creates
 * the spawn object and ties its ControllerCheckPointSpawn to this remote control. Each edit-mode
 * LateUpdate then fills the checkpoint controller's spawnPoint from it when that is empty.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class PresetsCheckPoint : MonoBehaviour
{
	[HideInInspector]
	public ControllerCheckPointSpawn controllerSpawn;
	private ControllerCheckPoint controller;

	void LateUpdate()
	{
		if ( !Application.isEditor || Application.isPlaying )
		{
			return;
		}

		Refresh();
	}

	private void Refresh()
	{
		if (controller == null)
		{
			controller = gameObject.GetComponent<RemoteControl>().controller.
				GetComponent<ControllerCheckPoint>();
		}

		if (controller.spawnPoint == null)
		{
			controller.spawnPoint = controllerSpawn.gameObject;
		}
	}

	public void SetupControllerSpawn(Object prefab)
	{
		GameObject spawn = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
		// Restores the prefab's name, since Instantiate adds a (Clone) suffix.
		spawn.name = prefab.name;
		controllerSpawn = spawn.GetComponent<ControllerCheckPointSpawn>();
		controllerSpawn.platformRC = GetComponent<RemoteControl>();
		controllerSpawn.SetupRemoteControl();
	}
}
