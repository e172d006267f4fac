/*
 * Saves PNG screenshots of a set of cameras at each listed resolution into the persistent data
 * folder. A capture starts from the space key or the run flag in Update. It also starts from the
 * static ShotScreen event when waitForEvent or alwaysRun is set. Each capture waits for the end of
 * the frame, then renders every camera offscreen once per resolution. File names combine the
 * session timestamp, a running capture number, the resolution and the camera name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ScreenShotMultiRes : MonoBehaviour
{
  public delegate void ShotScreenEventHandler ();

  public static event ShotScreenEventHandler ShotScreenEvent;

  /// <summary>
  /// Raises the event for every subscribed instance; with no subscribers it does nothing.
  /// </summary>
  public static void ShotScreen ()
  {
    if (ShotScreenEvent != null)
    {
      ShotScreenEvent ();
    }
  }

  public Camera[] cameras;
  public Vector2[] resolutions;
  public bool run;
  public bool waitForEvent;

  public static bool alwaysRun;
  public static bool waitingForEvent = false;
  private string sessionID;
  private Camera captureCamera;
  private int captureCount;

  void Start ()
  {
    sessionID = DateTime.Now.ToString ("yyyyMMddHHmmss");
    InitCaptureCamera ();
    ShotScreenEvent += RunAtEvent;
  }

  void OnDestroy ()
  {
    ShotScreenEvent -= RunAtEvent;
  }

  private void RunAtEvent ()
  {
    if (waitForEvent || alwaysRun)
    {
      // waitForEvent arms a single capture: it is cleared on the first event, so later events are
      // ignored unless alwaysRun is set.
      waitForEvent = false;
      waitingForEvent = waitForEvent;
      StartCoroutine (Run ());
    }
  }

  void Update ()
  {
    if (Input.GetKeyDown ("space"))
    {
      run = true;
    }

    // Copies the instance flag into the static one so other code can see whether a capture is
    // armed. With several instances, the last one updated wins.
    waitingForEvent = waitForEvent;
    if (run)
    {
      StartCoroutine (Run ());
      run = false;
    }
  }

  private System.Collections.IEnumerator Run ()
  {
    yield return new WaitForEndOfFrame ();
    foreach (var res in resolutions)
    {
      ShotScreen (res);
    }

    yield return null;
  }

  private void InitCaptureCamera ()
  {
    if (captureCamera == null)
    {
      GameObject camObj = new GameObject ("Capture Camera", typeof (Camera));
      captureCamera = camObj.GetComponent<Camera> ();
      captureCamera.enabled = false;
    }
  }

  private void ShotScreen (Vector2 resolution)
  {
    // An empty camera list is replaced by the orbit camera's camera, and that replacement is kept
    // for later captures.
    if (cameras.Length == 0)
    {
      cameras = new Camera[1];
      cameras[0] = OrbitCamera.GetInstance ().camera;
    }

    // The number rises once per resolution and is shared by all cameras in that pass, so their
    // files share it.
    captureCount++;

    for (int i = 0; i < cameras.Length; i++)
    {
      int width_ = (int)resolution.x;
      int height_ = (int)resolution.y;

      RenderTexture screenTexture = new RenderTexture (width_, height_, 24, RenderTextureFormat.ARGB32);

      // The camera named "UI Camera" clears to transparent for the capture, so its PNG has an
      // alpha background. It is set back to depth-only clearing afterward.
      if (cameras[i].name == "UI Camera")
      {
        cameras[i].clearFlags = CameraClearFlags.SolidColor;
        cameras[i].backgroundColor = Color.clear;
      }

      cameras[i].targetTexture = screenTexture;
      cameras[i].Render ();

      RenderTexture.active = screenTexture;
      Texture2D renderedTexture = new Texture2D (width_, height_, TextureFormat.ARGB32, false);
      // ReadPixels copies from RenderTexture.active, which is why the render texture is made
      // active first.
      renderedTexture.ReadPixels (new Rect (0, 0, width_, height_), 0, 0);
      renderedTexture.Apply ();

      string fileName = sessionID + " " + captureCount + " "
        + ((int)resolution.x).ToString () + "x" + ((int)resolution.y).ToString () + " " + cameras[i].name;
      var bytes = renderedTexture.EncodeToPNG ();
      File.WriteAllBytes (Application.persistentDataPath + "/" + fileName + ".png", bytes);
      Destroy (renderedTexture);
      Debug.Log ("Screenshot saved " + Application.persistentDataPath + "/" + fileName);

      if (cameras[i].name == "UI Camera")
      {
        cameras[i].clearFlags = CameraClearFlags.Depth;
        cameras[i].backgroundColor = Color.clear;
      }

      // Unbinding the target and the active texture before destroying it returns the camera to
      // drawing to the screen.
      cameras[i].targetTexture = null;
      RenderTexture.active = null;
      DestroyImmediate (screenTexture);
    }
  }
}
