using UnityEngine;

[ExecuteInEditMode]
public class ControllerCheckPointSpawn : ControllerGeneric {
	
	public RemoteControl platformRC; // platform that started the instantiation
	
	void Update () {
		
		if (!Application.isEditor || Application.isPlaying) {
			return;
		}
		
		if (platformRC == null) { // moved away because parent is deleted
			DestroyImmediate(gameObject);
			return;
		}
		
		SetupRemoteControl();
		
		if (this.IsRemoteControlActive()) {
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
		}
		
		if (remoteControl != null) {
			remoteControl.transform.localScale = Vector3.one;
			remoteControl.scale = Vector3.one;
		}
		
		Setup();
	}
	
	
	private void Setup() {
		AssureParenting();
	}
	
	// using this in a method now cause its simpler to have it in only one place.
	public void SetupRemoteControl() {
		if (remoteControl == null) {
			InitRemoteControl();
			
			remoteControl.gameObject.name = remoteControl.gameObject.name + name;
			
			remoteControl.gameObject.transform.position = transform.position;
			remoteControl.gameObject.transform.rotation = transform.rotation;
			
			remoteControl.gameObject.transform.localScale = Vector3.one;
			
			remoteControl.destroyable = false;
			remoteControl.duplicable = false;
		}
	}
}
