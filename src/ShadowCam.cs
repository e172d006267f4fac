/*
 * Renders a shadow texture with a disabled orthographic camera and shows it on a plane. Start
 * sizes the camera to the plane's X scale and binds a 2048-square render texture to both the
 * camera and the plane's material, then hides the plane. Setting the static update flag makes the
 * next LateUpdate render once at end of frame with the replacement shader, then reveal the plane.
 */
using UnityEngine;
using System.Collections;

public class ShadowCam : MonoBehaviour {

  public GameObject shadowPlane;
  public Shader shadowShader;

  public static bool update = false;

  private RenderTexture rt;
  private Camera camera;

  private int captureWidth = 2048;
  private int captureHeight = 2048;

  void Start () {
    camera = GetComponent<Camera>();
    camera.orthographicSize = shadowPlane.transform.localScale.x / 2f;
    camera.enabled = false;
    rt = new RenderTexture(captureWidth, captureHeight, 24, RenderTextureFormat.ARGB32);
    rt.useMipMap = true;
    rt.antiAliasing = 1;
    rt.filterMode = FilterMode.Bilinear;
    rt.anisoLevel = 1;
    camera.targetTexture = rt;
    RenderTexture.active = rt;
    shadowPlane.GetComponent<Renderer>().material.mainTexture = rt;
    shadowPlane.SetActive(false);
  }

  void LateUpdate ()
  {
    if (update)
      StartCoroutine (UpdateShadowsAtEndOfFrame ());
    // Cleared every LateUpdate, so each request produces one render.
    update = false;
  }

  void OnDestroy ()
  {
    Destroy (rt);
  }

  private IEnumerator UpdateShadowsAtEndOfFrame ()
  {
    yield return new WaitForEndOfFrame ();
    UpdateShadows ();
  }

  public void UpdateShadows ()
  {
    camera.RenderWithShader (shadowShader, "ColorCoding");
    shadowPlane.SetActive (true);
  }
}
