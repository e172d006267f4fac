using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;

#endif

[ExecuteInEditMode]
public class ControllerFixedSize : ControllerGeneric
{
    public Vector3 fixedScale = new Vector3(3f, 1f, 4f);

    //****************************************************
    void Update()
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            SetupRemoteControl();

            if (IsRemoteControlActive())
            {
                transform.position = remoteControl.transform.position;
                transform.rotation = remoteControl.transform.rotation;
            }

            if (remoteControl != null)
            {
                remoteControl.transform.localScale = fixedScale;
                remoteControl.scale = fixedScale;
            }

            Setup();
        }

    }
    //****************************************************

    private void Setup()
    {
        AssureParenting();
    }
    //****************************************************

    public void SetupRemoteControl()
    {
        if (remoteControl == null)
        {
            InitRemoteControl();

            remoteControl.gameObject.name += name;
            remoteControl.gameObject.transform.position = transform.position;
            remoteControl.gameObject.transform.rotation = transform.rotation;
            remoteControl.gameObject.transform.localScale = fixedScale;
        }
    }
    //****************************************************

    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);

        CopyParentingFromRemoteControl(rc);
    }
    //****************************************************

}
