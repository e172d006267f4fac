using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
[ExecuteInEditMode]
public class ControllerConveyorSlope : ControllerGeneric
{
    public float length = 10f;
    public float height = 6f;
    public float width = 1f;
    public float speed = 1f;
    public bool haveEndBump = true;

    public GameObject prisma1;
    public GameObject prisma2;
    public GameObject conveyor;
    public GameObject prisma3;
    public GameObject prisma4;
    public float unghiRampa;
    public GameObject marginEnd;
	static float unit = 0.25f;
	
	float widthOld, heightOld, lengthOld;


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

        Conveyor cs = conveyor.AddComponent<Conveyor>();
        cs.speed = speed;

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
                height = remoteControl.transform.localScale.y;
                width = remoteControl.transform.localScale.x;
            }

            if (length < floorHeight) length = floorHeight;
            if (height < 2 * floorHeight) height = 2 * floorHeight;
            if (width < 0.0001f) width = 0.0001f;

            if (remoteControl != null)
            {
                remoteControl.transform.localScale = new Vector3(width, height, length);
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

        // marginEnd
        marginEnd.SetActive(haveEndBump);
        marginEnd.transform.localScale = new Vector3(width, floorHeight / 0.25f, Mathf.Abs(speed) * 0.017f);
        marginEnd.transform.SetParent(conveyor.transform);
        marginEnd.transform.localEulerAngles = Vector3.zero;
        marginEnd.transform.localPosition = new Vector3(0,
            (-floorHeight * 0.5f + 0.005f) / conveyor.transform.localScale.y,
                Mathf.Sign(speed) * (0.5f / 4f - Mathf.Abs(speed) * 0.017f / 2f / conveyor.transform.localScale.z)
            );
        marginEnd.transform.SetParent(transform);

        // Setup
        if (!needsRefresh && widthOld == width && heightOld == height && lengthOld == length) return;
        needsRefresh = false;
        widthOld = width;
        heightOld = height;
        lengthOld = length;

        Vector3 posConveyor = Vector3.zero;
        Vector3 scaConveyor = Vector3.one;
        Vector3 rotConveyor = Vector3.zero;


        // Triunghi
        float ipotenuza = Mathf.Sqrt(length * length + (height - 2 * floorHeight) * (height - 2 * floorHeight));  // ipotenuza triunghiului
        float catetoriza = Mathf.Sqrt(ipotenuza * ipotenuza - floorHeight * floorHeight);

        float sinus = Mathf.Acos(length / ipotenuza) * Mathf.Rad2Deg;
        float cosinus = Mathf.Acos(catetoriza / ipotenuza) * Mathf.Rad2Deg;

        float unghiLung = sinus + cosinus;

        posConveyor = new Vector3(0, height * 0.5f, length * 0.5f);
        scaConveyor.z = catetoriza / unit;
        scaConveyor.y = floorHeight / unit;
        scaConveyor.x = width / unit;
        rotConveyor.x = -unghiLung;

        float linielDeAdaugat = (height - floorHeight) / Mathf.Sin(unghiLung * Mathf.Deg2Rad);

        float linielDeAdaugatBazaI = linielDeAdaugat - catetoriza;

        float cateta_vertical = linielDeAdaugatBazaI * Mathf.Sin(unghiLung * Mathf.Deg2Rad);
        float cateta_orizontal = floorHeight * Mathf.Cos((90 - unghiLung) * Mathf.Deg2Rad);

        // Prisme
        Vector3 scaPrisma = Vector3.one;
        scaPrisma.y = linielDeAdaugatBazaI / unit;
        scaPrisma.z = floorHeight / unit;
        scaPrisma.x = width / unit;

        if (conveyor != null)
        {
            conveyor.transform.localPosition = posConveyor - new Vector3(0, height / 2, length / 2);
            conveyor.transform.localEulerAngles = rotConveyor;
            conveyor.transform.localScale = scaConveyor;
        }

        if (prisma1 != null)
        {
            prisma1.transform.localPosition = Vector3.zero - new Vector3(0, height / 2, length / 2);
            prisma1.transform.localEulerAngles = new Vector3(90, 0, 0);
            prisma1.transform.localScale = scaPrisma;
        }

        if (prisma2 != null)
        {
            prisma2.transform.localPosition = new Vector3(0, cateta_vertical, cateta_orizontal) - new Vector3(0, height / 2, length / 2);
            prisma2.transform.localEulerAngles = new Vector3(90 + unghiLung, 180, 0);
            prisma2.transform.localScale = scaPrisma;
        }

        if (prisma3 != null)
        {
            prisma3.transform.localPosition = new Vector3(0, height - cateta_vertical, length - cateta_orizontal) - new Vector3(0, height / 2, length / 2);
            prisma3.transform.localEulerAngles = new Vector3(-90 + unghiLung, 180, 0);
            prisma3.transform.localScale = scaPrisma;
        }

        if (prisma4 != null)
        {
            prisma4.transform.localPosition = new Vector3(0, height, length) - new Vector3(0, height / 2, length / 2);
            prisma4.transform.localEulerAngles = new Vector3(-90, 0, 0);
            prisma4.transform.localScale = scaPrisma;
        }
    }
    //****************************************************

    private void SetStatic(bool newStaticState = true)
    {
        if (newStaticState != staticState)
        {
            staticState = newStaticState;
            prisma1.isStatic = staticState;
            prisma2.isStatic = staticState;
            prisma3.isStatic = staticState;
            prisma4.isStatic = staticState;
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
        conveyor.name = "ConveyorSlope";
        prisma1.name = "FloorSlopePrism1";
        prisma2.name = "FloorSlopePrism2";
        prisma3.name = "FloorSlopePrism3";
        prisma4.name = "FloorSlopePrism4";
    }
    //****************************************************

    private void SetupRemoteControl()
    {
        if (remoteControl == null)
        {
            InitRemoteControl();

            remoteControl.gameObject.name += name;
            remoteControl.gameObject.transform.position = transform.position;
            remoteControl.gameObject.transform.rotation = transform.rotation;
            remoteControl.gameObject.transform.localScale = new Vector3(width, height, length);

            remoteControl.gameObject.AddComponent<PresetsConveyorSlope>();
        }
    }
    //****************************************************
    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);

        CopyParentingFromRemoteControl(rc);

        ControllerConveyorSlope cc = rc.controller.GetComponent<ControllerConveyorSlope>();
        unghiRampa = cc.unghiRampa;

        PresetsConveyorSlope presSrc = rc.gameObject.GetComponent<PresetsConveyorSlope>();
        PresetsConveyorSlope presDst = remoteControl.GetComponent<PresetsConveyorSlope>();
        presDst.Init();
        presDst.lockHeight = presSrc.lockHeight;
        presDst.lockLenght = presSrc.lockLenght;
        presDst.angle = presSrc.angle;
        presDst.speed = presSrc.speed;
    }
    //****************************************************

    public void SetupUVs()
    {
        Mesh m;

        float v = 0;
        float h = 0;

        m = prisma1.GetComponent<MeshFilter>().mesh;
        Vector2[] u = m.uv;
        h = 0.03125f;
        v = 1f;

        u[17].x = 0.5f - prisma1.transform.localScale.y * h; u[17].y = 1f * v;
        u[18].x = 0.5f + prisma1.transform.localScale.y * h; u[18].y = 0f * v;
        u[19].x = 0.5f - prisma1.transform.localScale.y * h; u[19].y = 0f * v;

        u[14].x = 0.5f - prisma1.transform.localScale.y * h; u[14].y = 0f * v;
        u[15].x = 0.5f + prisma1.transform.localScale.y * h; u[15].y = 0f * v;
        u[16].x = 0.5f - prisma1.transform.localScale.y * h; u[16].y = 1f * v;
        h = 0.0625f;
        v = 0.25f;
        u[0].x = 0.5f - prisma1.transform.localScale.x * h; u[0].y = 0.5f + prisma1.transform.localScale.z * v;
        u[1].x = 0.5f + prisma1.transform.localScale.x * h; u[1].y = 0.5f - prisma1.transform.localScale.z * v;
        u[2].x = 0.5f - prisma1.transform.localScale.x * h; u[2].y = 0.5f - prisma1.transform.localScale.z * v;
        u[3].x = 0.5f + prisma1.transform.localScale.x * h; u[3].y = 0.5f + prisma1.transform.localScale.z * v;

        m.uv = u;
        //---------------------------------


        m = prisma2.GetComponent<MeshFilter>().mesh;
        u = m.uv;
        h = 0.03125f;
        v = 1f;

        u[14].x = 0.5f - prisma2.transform.localScale.y * h;
        u[14].y = 0f * v;

        u[15].x = 0.5f + prisma2.transform.localScale.y * h;
        u[15].y = 0f * v;

        u[16].x = 0.5f - prisma2.transform.localScale.y * h;
        u[16].y = 1f * v;

        u[17].x = 0.5f - prisma2.transform.localScale.y * h;
        u[17].y = 1f * v;

        u[18].x = 0.5f + prisma2.transform.localScale.y * h;
        u[18].y = 0f * v;

        u[19].x = 0.5f - prisma2.transform.localScale.y * h;
        u[19].y = 0f * v;

        m.uv = u;
        //----------------------

        m = prisma3.GetComponent<MeshFilter>().mesh;
        u = m.uv;

        u[17].x = 0.5f - prisma3.transform.localScale.y * h;
        u[17].y = 0f * v;

        u[18].x = 0.5f + prisma3.transform.localScale.y * h;
        u[18].y = 1f * v;

        u[19].x = 0.5f - prisma3.transform.localScale.y * h;
        u[19].y = 1f * v;

        u[14].x = 0.5f - prisma3.transform.localScale.y * h;
        u[14].y = 1f * v;

        u[15].x = 0.5f + prisma3.transform.localScale.y * h;
        u[15].y = 1f * v;

        u[16].x = 0.5f - prisma3.transform.localScale.y * h;
        u[16].y = 0f * v;

        h = 0.03125f;
        v = 0.0625f;
        float coef = 0.5f - conveyor.transform.localScale.z * 1f / 32;

        u[8].x = 0.5f - prisma3.transform.localScale.x * h;
        u[8].y = coef - prisma3.transform.localScale.y * v;

        u[9].x = 0.5f + prisma3.transform.localScale.x * h;
        u[9].y = coef;

        u[10].x = 0.5f + prisma3.transform.localScale.x * h;
        u[10].y = coef - prisma3.transform.localScale.y * v;

        u[11].x = 0.5f + prisma3.transform.localScale.x * h;
        u[11].y = coef;

        u[12].x = 0.5f - prisma3.transform.localScale.x * h;
        u[12].y = coef - prisma3.transform.localScale.y * v;

        u[13].x = 0.5f - prisma3.transform.localScale.x * h;
        u[13].y = coef;




        m.uv = u;
        //----------------------

        m = prisma4.GetComponent<MeshFilter>().mesh;
        u = m.uv;

        h = 0.03125f;
        v = 1f;

        u[14].x = 0.5f - prisma4.transform.localScale.y * h;
        u[14].y = 1f * v;

        u[15].x = 0.5f + prisma4.transform.localScale.y * h;
        u[15].y = 1f * v;

        u[16].x = 0.5f - prisma4.transform.localScale.y * h;
        u[16].y = 0f * v;

        u[17].x = 0.5f - prisma4.transform.localScale.y * h;
        u[17].y = 0f * v;

        u[18].x = 0.5f + prisma4.transform.localScale.y * h;
        u[18].y = 1f * v;

        u[19].x = 0.5f - prisma4.transform.localScale.y * h;
        u[19].y = 1f * v;


        h = 0.03125f; v = 0.0625f;

        coef = 0.5f - conveyor.transform.localScale.z * 1f / 32 - prisma3.transform.localScale.y * v;

        u[8].x = 0.5f + prisma4.transform.localScale.x * h;
        u[8].y = coef;

        u[9].x = 0.5f - prisma4.transform.localScale.x * h;
        u[9].y = coef - prisma4.transform.localScale.y * v;

        u[10].x = 0.5f - prisma4.transform.localScale.x * h;
        u[10].y = coef;

        u[11].x = 0.5f - prisma4.transform.localScale.x * h;
        u[11].y = coef - prisma4.transform.localScale.y * v;

        u[12].x = 0.5f + prisma4.transform.localScale.x * h;
        u[12].y = coef;

        u[13].x = 0.5f + prisma4.transform.localScale.x * h;
        u[13].y = coef - prisma4.transform.localScale.y * v;



        h = 0.0625f;
        v = 0.25f;
        u[0].x = 0.5f - prisma4.transform.localScale.x * h;
        u[0].y = 0.5f - prisma4.transform.localScale.z * v;
        u[1].x = 0.5f + prisma4.transform.localScale.x * h;
        u[1].y = 0.5f + prisma4.transform.localScale.z * v;
        u[2].x = 0.5f - prisma4.transform.localScale.x * h;
        u[2].y = 0.5f + prisma4.transform.localScale.z * v;
        u[3].x = 0.5f + prisma4.transform.localScale.x * h;
        u[3].y = 0.5f - prisma4.transform.localScale.z * v;


        m.uv = u;



        //----------------------

        m = conveyor.GetComponent<MeshFilter>().mesh;
        u = m.uv;

        h = 0.03125f; v = 0.03125f * Mathf.Sign(speed);

        u[4].x = 0.5f + conveyor.transform.localScale.x * h;
        u[6].x = 0.5f - conveyor.transform.localScale.x * h;
        u[5].x = 0.5f - conveyor.transform.localScale.x * h;
        u[7].x = 0.5f + conveyor.transform.localScale.x * h;

        u[4].y = 0.5f + conveyor.transform.localScale.z * v;
        u[6].y = 0.5f + conveyor.transform.localScale.z * v;
        u[5].y = 0.5f - conveyor.transform.localScale.z * v;
        u[7].y = 0.5f - conveyor.transform.localScale.z * v;

        //----

        h = 0.0625f;
        v = 0.5f;

        u[16].x = 0.5f + conveyor.transform.localScale.z * h;
        u[18].x = 0.5f - conveyor.transform.localScale.z * h;
        u[17].x = 0.5f - conveyor.transform.localScale.z * h;
        u[19].x = 0.5f + conveyor.transform.localScale.z * h;

        u[16].y = 0.5f + v;
        u[18].y = 0.5f + v;
        u[17].y = 0.5f - v;
        u[19].y = 0.5f - v;

        u[20].x = 0.5f - conveyor.transform.localScale.z * h;
        u[22].x = 0.5f + conveyor.transform.localScale.z * h;
        u[21].x = 0.5f + conveyor.transform.localScale.z * h;
        u[23].x = 0.5f - conveyor.transform.localScale.z * h;

        u[20].y = 0.5f + v;
        u[22].y = 0.5f + v;
        u[21].y = 0.5f - v;
        u[23].y = 0.5f - v;



        m.uv = u;
    }
    //****************************************************
}
