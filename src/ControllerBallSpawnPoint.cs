/*
 * Edit-mode helper that keeps a spawn point and its remote-control handle in step: it creates the
 * handle on first editor update, copies the handle's pose while active, and forces the handle's
 * scale back to one.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControllerBallSpawnPoint : ControllerGeneric {

    void Update() {
        // Player builds and play sessions return here, so only a scene being edited ever creates
        // or follows a handle.
        if (!Application.isEditor || Application.isPlaying) { // protect game instances
            return;
        }

        SetupRemoteControl();

        if (IsRemoteControlActive()) {
            transform.position = remoteControl.transform.position;
            transform.rotation = remoteControl.transform.rotation;
        }

        if(remoteControl != null) {
            remoteControl.transform.localScale = Vector3.one;
            remoteControl.scale = Vector3.one;
        }

        Setup();
    }

    private void Setup() {
        AssureParenting();
    }

    public void SetupRemoteControl() {

        // Creation runs only while no handle exists; the new handle takes this object's name
        // suffix and pose before the sync below reads it back.
        if(remoteControl == null) {
            InitRemoteControl();

            remoteControl.name = remoteControl.name + name;
            remoteControl.gameObject.transform.position = this.transform.position;
            remoteControl.gameObject.transform.rotation = this.transform.rotation;
            remoteControl.gameObject.transform.localScale = Vector3.one;
        }
    }
}
