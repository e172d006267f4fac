using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
[ExecuteInEditMode]
public class ControllerDecoration : ControllerGeneric
{
    public float length = 1f;
    public float width = 1f;
    public float height = 1f;

    public GameObject cub;

    private bool staticState = false;

    public override void OnLevelInPlace(Transform levelTransform)
    {
        base.OnLevelInPlace(levelTransform);
        if (levelTransform == transform.root)
        {
            PrepareForGame();
        }
    }
    //****************************************************

    public void PrepareForGame()
    {
        SetNames();
        SetParenting();

        name = "will_destroy_" + name;
        if (Application.isPlaying)
        {
            Destroy(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }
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

                length = remoteControl.transform.localScale.z;
                width = remoteControl.transform.localScale.x;
                height = remoteControl.transform.localScale.y;
                transform.localScale = Vector3.one;
            }

            if (height < 0.0001f) height = 0.0001f;
            if (length < 0.0001f) length = 0.0001f;
            if (width < 0.0001f) width = 0.0001f;

            if (remoteControl != null)
            {
                if (remoteControl.manualScale)
                {
                    remoteControl.scale = new Vector3(remoteControl.scale.x, remoteControl.scale.y, remoteControl.scale.z);
                }
                else
                {
                    remoteControl.transform.localScale = new Vector3(width, height, length);
                }
            }

            Setup();
            SetupUVs();
        }
    }
    //****************************************************

    private void Setup()
    {
        AssureParenting();
        SetNames();
        cub.transform.localPosition = new Vector3(0, -height * 0.5f, 0);
        cub.transform.localScale = new Vector3(width, height * 4, length);
    }
    //****************************************************

    private void SetStatic(bool newStaticState = true)
    {
        if (newStaticState != staticState)
        {
            staticState = newStaticState;
            cub.isStatic = staticState;
        }
    }
    //****************************************************

    private void SetParenting()
    {

        for (int i = transform.childCount; i > 0; i = transform.childCount)
        {
            transform.GetChild(0).parent = transform.parent;
        }
    }
    //****************************************************

    private void SetNames()
    {
        cub.name = "Decoration";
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
            remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);
        }
    }
    //****************************************************

    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);

        CopyParentingFromRemoteControl(rc);
    }
    //****************************************************

    public void SetupUVs()
    {
        Mesh m = cub.GetComponent<MeshFilter>().mesh;
        Vector2[] u = m.uv;

        float h = 0.125f;
        float v = 0.125f;
        u[4].x = 0.5f + width * h; u[4].y = 0.5f + length * v;
        u[6].x = 0.5f - width * h; u[6].y = 0.5f + length * v;
        u[5].x = 0.5f - width * h; u[5].y = 0.5f - length * v;
        u[7].x = 0.5f + width * h; u[7].y = 0.5f - length * v;

        u[12].x = 0.5f - width * h; u[12].y = 0.5f - height * v;
        u[14].x = 0.5f + width * h; u[14].y = 0.5f - height * v;
        u[13].x = 0.5f + width * h; u[13].y = 0.5f + height * v;
        u[15].x = 0.5f - width * h; u[15].y = 0.5f + height * v;

        u[8].x = 0.5f + width * h; u[8].y = 0.5f - height * v;
        u[10].x = 0.5f - width * h; u[10].y = 0.5f - height * v;
        u[9].x = 0.5f - width * h; u[9].y = 0.5f + height * v;
        u[11].x = 0.5f + width * h; u[11].y = 0.5f + height * v;

        u[16].x = 0.5f + length * h; u[16].y = 0.5f - height * v;
        u[18].x = 0.5f - length * h; u[18].y = 0.5f - height * v;
        u[17].x = 0.5f - length * h; u[17].y = 0.5f + height * v;
        u[19].x = 0.5f + length * h; u[19].y = 0.5f + height * v;

        u[20].x = 0.5f - length * h; u[20].y = 0.5f - height * v;
        u[22].x = 0.5f + length * h; u[22].y = 0.5f - height * v;
        u[21].x = 0.5f + length * h; u[21].y = 0.5f + height * v;
        u[23].x = 0.5f - length * h; u[23].y = 0.5f + height * v;






        m.uv = u;
    }
    //****************************************************
}
