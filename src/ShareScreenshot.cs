/*
 * Renders a results card from a normally disabled camera into a temporary render texture, reads it
 * back into a Texture2D and saves it as a PNG under the persistent data path. The static entry
 * points split the level time with Utils, get the points from Economy, and pass the values to the
 * one live instance. TakeScreenshotInstant captures and writes in the same call. TakeScreenshot
 * runs a coroutine that waits a frame before capturing and another before writing the file.
 * screenshotImagePath stays empty until a capture in this instance has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ShareScreenshot : MonoBehaviour {

	public Camera cam;
	public Text levelNumberText;
	public Text[] levelTimeText;
	public Image[] pointsImage;
	public Image newRecordImage;

	private static ShareScreenshot instance;
	private static string screenshotFileName = "share_screenshot.png";

	private bool hasScreenshot;
	private Color grayColor = new Color(0.3515625f, 0.3515625f, 0.3515625f);

	int width = 990;
	int height = 612;

	private void Awake(){
		// The camera stays off so it draws only when cam.Render is called during a capture, not
		// every frame.
		if (cam) {
			cam.enabled = false;
		}

		// The first instance is kept and any later copy destroys its own GameObject, so the static
		// calls always go to the first one.
		if (instance == null) {
			instance = this;
		} else {
			Destroy (gameObject);
		}
	}

	private void OnDestroy(){
		// Only the registered instance clears the field, so destroying a duplicate leaves the live
		// instance reachable.
		if (instance == this)
			instance = null;
	}

	public static void TakeScreenshot(int levelNumber, float levelTime, bool isRecord){

		int m, s, h = 0;
		Utils.GetSplitedTime(levelTime, out m, out s, out h);

		int points = Economy.GetNumberOfPointsForTime(levelNumber, levelTime);

		instance.TakeScreenShotI(levelNumber, m, s, h, points, isRecord);
	}

    public static void TakeScreenshotInstant(int levelNumber, float levelTime, bool isRecord)
    {

        int m, s, h = 0;
        Utils.GetSplitedTime(levelTime, out m, out s, out h);

        int points = Economy.GetNumberOfPointsForTime(levelNumber, levelTime);

        instance.TakeScreenShotIInstant(levelNumber.ToString(), m, s, h, points, isRecord);
    }

    /// <summary>
    /// Returns the fixed file path only once hasScreenshot is set; before any capture it returns an
    /// empty string.
    /// </summary>
    public static string screenshotImagePath{
		get{ return instance.hasScreenshot ? Application.persistentDataPath + "/" + screenshotFileName : string.Empty; }
	}

    void TakeScreenShotIInstant(string levelNumber, int m, int s, int h, int points, bool isRecord)
    {
        if (cam == null)
        {
            return;
        }

        cam.enabled = true;

        levelNumberText.text = levelNumber;
        levelTimeText[0].text = m.ToString("D2");
        levelTimeText[1].text = s.ToString("D2");
        levelTimeText[2].text = h.ToString("D2");

        // The index runs from 1, so the first `points` images are white and the rest gray; with 5
        // images and 3 points, images 0-2 are white and 3-4 gray. Zero points makes all gray, and
        // more points than images makes all white.
        for (int i = 1; i <= pointsImage.Length; i++)
        {
            if (i <= points)
            {
                pointsImage[i - 1].color = Color.white;
            }
            else
            {
                pointsImage[i - 1].color = grayColor;
            }
        }

        newRecordImage.gameObject.SetActive(isRecord);

        // ReadPixels reads from RenderTexture.active, so the temporary texture is made active for
        // the readback, and the previous one is saved first so it can be put back afterwards.
        RenderTexture activeRenderTexture = RenderTexture.active;
        RenderTexture tempRT = RenderTexture.GetTemporary(width, height);

        cam.targetTexture = tempRT;
        RenderTexture.active = tempRT;
        cam.Render();

        string fullPath = Application.persistentDataPath + "/" + screenshotFileName;

        Texture2D tex = new Texture2D(width, height);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        // The camera is detached before the temporary texture goes back to the pool, and the saved
        // active texture is restored last.
        cam.targetTexture = null;
        RenderTexture.ReleaseTemporary(tempRT);
        RenderTexture.active = activeRenderTexture;

        hasScreenshot = true;
        cam.enabled = false;

        // Each capture overwrites the same file; the Texture2D is destroyed after encoding because
        // Unity does not free it on its own.
        File.WriteAllBytes(fullPath, tex.EncodeToPNG());

        Destroy(tex);
        tex = null;
    }

    void TakeScreenShotI(int levelNumber, int m, int s, int h, int points, bool isRecord){
        StartCoroutine(TakeScreenShotICoroutine(levelNumber, m, s, h, points, isRecord));
    }

    IEnumerator TakeScreenShotICoroutine(int levelNumber, int m, int s, int h, int points, bool isRecord) {

        // Resumes on the next frame, so the card is drawn one frame after TakeScreenshot is
        // called.
        yield return true;

		if (cam == null) {
			yield break;
		}

		cam.enabled = true;

		levelNumberText.text = levelNumber.ToString ();
		levelTimeText [0].text = m.ToString ("D2");
		levelTimeText [1].text = s.ToString ("D2");
		levelTimeText [2].text = h.ToString ("D2");


		for (int i = 1; i <= pointsImage.Length; i++) {
			if (i <= points) {
				pointsImage [i - 1].color = Color.white;
			} else {
				pointsImage [i - 1].color = grayColor;
			}
		}

		newRecordImage.gameObject.SetActive (isRecord);

		RenderTexture activeRenderTexture = RenderTexture.active;
		RenderTexture tempRT = RenderTexture.GetTemporary(width, height);

		cam.targetTexture = tempRT;
		RenderTexture.active = tempRT;
		cam.Render();

		string fullPath = Application.persistentDataPath + "/" + screenshotFileName;

		Texture2D tex = new Texture2D (width, height);
		tex.ReadPixels (new Rect (0, 0, width, height), 0, 0);
		tex.Apply ();

		cam.targetTexture = null;
		RenderTexture.ReleaseTemporary(tempRT);
		RenderTexture.active = activeRenderTexture;

		hasScreenshot = true;
		cam.enabled = false;

        // Waits one more frame between reading the pixels and encoding and writing the PNG.
        yield return true;
		File.WriteAllBytes(fullPath, tex.EncodeToPNG());

		Destroy(tex);
		tex = null;
	}
}
