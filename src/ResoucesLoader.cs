/*
 * Runs the startup loading sequence behind a splash screen. Start picks the splash sprite for the
 * chosen language and starts the Load coroutine. Load brings in the skybox, audio, economy, sprite
 * manager, localization, UI, game and screenshot prefabs one stage at a time, yielding frames
 * between stages and advancing a loading bar. It records each timed stage's duration, fades and
 * destroys the splash, destroys its own object, and then hands control to the UI in the menu
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ResoucesLoader : MonoBehaviour {

    //====================
    // Exposed fields
    //====================

    public Object[] objectsToLoad;

    public Camera loadCamera;
    public SpriteRenderer splashGreyLeft;
    public SpriteRenderer splashGreyRight;
    public SpriteRenderer splash;
    public SpriteRenderer loading;
    public SpriteRenderer loadingBG;

    public Canvas canvasAnouncements;

    //====================
    // Private fields
    //====================

    private Sprite splashSprite;

    /// <summary>
    /// Seconds per stage keyed by a stage label, filled as each stage ends and logged once loading
    /// finishes.
    /// </summary>
    Dictionary<string, float> loadingTimes;

    Languages language = Languages.english;

    //====================
    // MonoBehaviour methods
    //====================

    void Awake () {
        Application.targetFrameRate = Globals.targetFramerate;
        QualitySettings.vSyncCount = 0;

        // Awake overrides the field's default, so Start loads the SplashZH sprite and
        // LocalizationManager gets chinese.
        language = Languages.chinese;
    }

    void Start () {
        Globals.appState = AppState.init;

        // Prepare splash screen
        string splashPath = "SplashEN";
        if (language == Languages.chinese) {
            splashPath = "SplashZH";
        }

        splashSprite = Resources.Load<Sprite>(splashPath);
        splash.sprite = splashSprite;
        // The grey side panels start fully opaque; the fade at the end of Load brings them to zero
        // together with the splash.
        splashGreyLeft.color = new Color(splashGreyLeft.color.r, splashGreyLeft.color.g, splashGreyLeft.color.b, 1);
        splashGreyRight.color = new Color(splashGreyRight.color.r, splashGreyRight.color.g, splashGreyRight.color.b, 1);

        StartCoroutine(Load());
    }

    //====================
    // Methods
    //====================

    IEnumerator Load () {
        Globals.initialResourceLoading = true;

        //====================
        // Skybox
        //====================
        loadingTimes = new Dictionary<string, float>();

        // Arguments: recycling off by default, safe mode on, default logging; capacity is then set
        // for 50 tweeners and 50 sequences.
        DOTween.Init(false, true, LogBehaviour.Default);
        DOTween.SetTweensCapacity(50, 50);
        CustomAnalytics.Init();

        SetLoading(0.02f);
        // Each yield lets a frame render, so the new bar width shows before the next stage starts.
        yield return null;

        // realtimeSinceStartup ignores timeScale, so stage times are wall-clock seconds.
        float startLoad = Time.realtimeSinceStartup;
        string toLoad = "skybox";

        Material skyboxMaterial = Resources.Load<Material>("Materials/_Skybox/Skybox 2");
        // A missing asset only skips that step; the stage is still timed and the bar still
        // advances. Each later Resources.Load follows the same pattern.
        if (skyboxMaterial != null) {
            RenderSettings.skybox = skyboxMaterial;
        }

        loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;
        SetLoading(0.1f);
        yield return null;

        //====================
        // Audio
        //====================
        startLoad = Time.realtimeSinceStartup;
        toLoad = "audio";

        GameObject audioRes = Resources.Load<GameObject>("Audio");
        if (audioRes != null) {
            GameObject audioGO = Object.Instantiate(audioRes) as GameObject;
            audioGO.name = "Audio";
        }

        loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;
        SetLoading(0.2f);
        yield return null;

        //====================
        // Economy
        //====================
        startLoad = Time.realtimeSinceStartup;
        toLoad = "Economy";

        GameObject economyRes = Resources.Load<GameObject>("Economy");
        if (economyRes != null) {
            GameObject economyGO = Object.Instantiate(economyRes) as GameObject;
            economyGO.name = "Economy";
        }

        loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;
        SetLoading(0.3f);
        yield return null;

        //====================
        // SpriteManager
        //====================
        startLoad = Time.realtimeSinceStartup;
        toLoad = "sprite manager";

        GameObject smRes = Resources.Load<GameObject>("SpriteManager");
        if (smRes != null) {
            GameObject smGO = Object.Instantiate(smRes) as GameObject;
            smGO.name = "SpriteManager";
        }

        loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;
        yield return null;

        SetLoading(0.4f);

        //====================
        // Localization
        //====================
        LocalizationManager.Init(language);
        // Localization is not timed and gets no entry in loadingTimes.
        yield return null;

        //====================
        // Menu
        //====================
        startLoad = Time.realtimeSinceStartup;
        toLoad = "menu";

        GameObject menuRes = Resources.Load<GameObject>("UI");
        if (menuRes != null) {
            GameObject menuGO = Object.Instantiate(menuRes) as GameObject;
            menuGO.name = "UI";
        }

        UserInterface.GetInstance();
        // Touch input stays off for the rest of loading and is turned back on as the very last
        // step.
        UserInterface.touchActive = false;
        yield return null;
        yield return null;
        // Init runs two frames after the UI prefab is instantiated, so the new objects can run
        // their own startup first.
        UserInterface.GetInstance().Init();

        loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;
        yield return null;

        SetLoading(0.7f);

        //====================
        // Game
        //====================
        startLoad = Time.realtimeSinceStartup;
        toLoad = "_game_";

        GameObject gameRes = Resources.Load<GameObject>("_GAME_");
        if (gameRes != null) {
            GameObject gameGO = Object.Instantiate(gameRes) as GameObject;
            gameGO.name = "_GAME_";

            // Two frames pass before the ball and camera are looked up; if the _GAME_ prefab is
            // missing, these calls are skipped.
            yield return null;
            yield return null;

            BallBehaviour.GetInstance().StopMovement();
            BallBehaviour.GetInstance().SetToNeutralPosition();
            OrbitCamera.GetInstance().Enable(false);
        }

        loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;
        SetLoading(0.8f);
        yield return null;

        //====================
        // Screenshot
        //====================
        startLoad = Time.realtimeSinceStartup;
        toLoad = "screenshot";

        GameObject screenshotRes = Resources.Load<GameObject>("ScreenshotUI");
        if (screenshotRes != null) {
            GameObject screenshotGO = Object.Instantiate(screenshotRes) as GameObject;
            screenshotGO.name = "ScreenshotUI";
        }

        yield return null;

        loadingTimes[toLoad] = Time.realtimeSinceStartup - startLoad;
        yield return null;

        SetLoading(0.9f);

        yield return null;

        //====================
        // Finalize loading
        //====================
        loading.gameObject.SetActive (false);
        loadingBG.gameObject.SetActive (false);
        Audio.StartMusic(MusicMode.menu, 2);

        SetLoading(1.0f);
        yield return null;

        canvasAnouncements.gameObject.SetActive(false);

        // Gradually remove the splash screen
        float alpha = 1f;
        float speed = 3f;
        // Alpha drops by 3 per second, so the fade lasts about a third of a second at any frame
        // rate.
        while (alpha > 0f) {
            splash.color = new Color(splash.color.r, splash.color.g, splash.color.b, alpha);
            splashGreyLeft.color = new Color(splashGreyLeft.color.r, splashGreyLeft.color.g, splashGreyLeft.color.b, alpha);
            splashGreyRight.color = new Color(splashGreyRight.color.r, splashGreyRight.color.g, splashGreyRight.color.b, alpha);
            alpha -= Time.deltaTime * speed;
            yield return null;
        }

        // Clear splash screen related objects
        splash.color = new Color(splash.color.r, splash.color.g, splash.color.b, 0);
        splashGreyLeft.color = new Color(splashGreyLeft.color.r, splashGreyLeft.color.g, splashGreyLeft.color.b, 0);
        splashGreyRight.color = new Color(splashGreyRight.color.r, splashGreyRight.color.g, splashGreyRight.color.b, 0);
        yield return null;

        // Perform real destroy
        splash.sprite = null;
        // The splash object is removed now so the sprite is no longer referenced when it is
        // unloaded after the next frame.
        Object.DestroyImmediate(splash.gameObject);
        yield return null;

        Resources.UnloadAsset(splashSprite);
        splashSprite = null;

        // Destroy takes effect at the end of the frame, and the code below has no yield, so the
        // rest of Load still runs to completion.
        Destroy(gameObject);

        string text = string.Empty;
        foreach (string key in loadingTimes.Keys) {
            // Each line reads the key, then the time with five decimals.
            text += key + " : " + "loadtime = " + loadingTimes[key].ToString("f5") + "\n";
        }
        Debug.Log(text);

        Globals.appState = AppState.menu;

        UserInterface.GetInstance().DoAfterLoadingFinished();

        Globals.initialResourceLoading = false;

        // Runs last so assets no longer referenced after loading can be released.
        Resources.UnloadUnusedAssets();

        UserInterface.touchActive = true;
    }

    /// <summary>
    /// Grows the bar to value * 200 on x and slides it from a fixed left x at 0 to x 0 at 1, e.g.
    /// 0.5 gives scale 100 and a position halfway between; y and z stay as they were.
    /// </summary>
    private void SetLoading (float value) {
        Vector3 loadingScale = loading.transform.localScale;
        Vector3 loadingPos = loading.transform.position;
        loadingScale.x = value * 200;
        loadingPos.x = Mathf.Lerp(-0.26041666f, 0, value);
        loading.transform.position = loadingPos;
        loading.transform.localScale = loadingScale;
    }
}
