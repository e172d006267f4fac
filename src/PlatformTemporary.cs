/*
 * Makes a platform fade and then vanish after the ball touches it, and restores it on a ball or
 * world reset. The first ball collision starts a timer on an internal physics-step clock.
 * FixedUpdate then lowers each material's saturation and blends its colour toward grey over
 * fadeTime, after which the collider and renderer are switched off. Reset puts back the cached
 * original colours.
 */
using UnityEngine;

public class PlatformTemporary : MonoBehaviour {

    //====================
    // Inspector fields
    //====================

    public float fadeTime = 2;

    //====================
    // Private fields
    //====================

    private BoxCollider theCollider;
    private Renderer theRenderer;
    private Color finalColor;
    private Color[] originalColors;

    private bool running;
    private float startTime;

    /// <summary>
    /// Counts fixed-step time from zero: on the first step the initial value is replaced by minus
    /// one step, so the increment brings it to 0. It keeps counting even while a level loads.
    /// </summary>
    private float myTime = -9999;

    private bool init = true;

    void Start () {
        theCollider = gameObject.GetComponent<BoxCollider>();
        theRenderer = gameObject.GetComponent<MeshRenderer>();

        // Handlers are only attached in play mode, matching the guarded removal in OnDestroy.
        if (Application.isPlaying) {
            BallBehaviour.BallResetEvent += OnBallReset;
            EventManager.WorldResetEvent += OnWorldReset;
        }

        finalColor = new Color(0.28f, 0.28f, 0.28f);
        // Each material's starting _Color is cached so Reset and the fade can blend back to it.
        originalColors = new Color[theRenderer.materials.Length];

        for (int i = 0; i < theRenderer.materials.Length; i++) {
            originalColors[i] = theRenderer.materials[i].GetColor("_Color");
        }
    }

    void OnDestroy () {
        if (Application.isPlaying) {
            BallBehaviour.BallResetEvent -= OnBallReset;
            EventManager.WorldResetEvent -= OnWorldReset;
        }
    }

    void OnBallReset () {
        Reset();
    }

    void OnWorldReset() {
        Reset();
    }

    void OnCollisionEnter (Collision collision) {
        // While a fade runs, further hits do not restart it.
        if (running) return;

        BallBehaviour ballBehaviour = BallBehaviour.GetInstance();
        if (ballBehaviour != null && ballBehaviour.gameObject == collision.gameObject)
            Activate();
    }

    void FixedUpdate () {
        if (myTime == -9999) myTime = -Time.fixedDeltaTime;
        myTime += Time.fixedDeltaTime;

        // Stop it while on loading screen
        if (Game.IsLevelLoading()) return;

        if (init) {
            init = false;
        }

        // First frame
        if (init) return;

        if (running) {
            // Fade
            float time = myTime - startTime;
            if (time < fadeTime) {
                // Saturation falls linearly from 1 to 0.25, e.g. fadeTime 2 with 1 s elapsed gives
                // 1 - 0.5 * 0.75 = 0.625, and the same value blends the colour from grey toward
                // the original.
                float saturation = 1 - ((time / fadeTime) * 0.75f);
                for (int i = 0; i < originalColors.Length; i++) {
                    theRenderer.materials[i].SetFloat("_Saturation", saturation);
                    theRenderer.materials[i].SetColor("_Color", Color.Lerp(finalColor, originalColors[i], saturation));
                }
            }
            // End
            else {
                running = false;
                Disappear();
            }
        }
    }

    //====================
    // Public methods
    //====================

    public void SetFadeTime (float duration) {
        fadeTime = duration;
    }

    public void Activate () {
        running = true;
        // The start is read from myTime, so the fade is measured on this component's own
        // physics-step clock.
        startTime = myTime;
    }

    public void Disappear () {
        theCollider.enabled = false;
        theRenderer.enabled = false;
    }

    public void Reset () {
        running = false;
        theCollider.enabled = true;
        theRenderer.enabled = true;
        for (int i = 0; i < originalColors.Length; i++) {
            theRenderer.materials[i].SetFloat("_Saturation", 1);
            theRenderer.materials[i].SetColor("_Color", originalColors[i]);
        }
    }
}
