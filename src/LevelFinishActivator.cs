/*
 * Runs a button that must be pressed before a level's exit opens. It is armed when its level
 * reports ready. An object on the interaction layer entering its trigger marks it activated and
 * disables the collider so it cannot fire again, then tweens the button body before swapping its
 * material and announcing activation with the level root. Finishing the level sets it activated
 * instantly, and a world reset returns it to the unpressed look.
 */
using UnityEngine;
using DG.Tweening;

public class LevelFinishActivator : MonoBehaviour
{
    public LayerMask interactionLayer;
    public GameObject buttonBody;
    public Material materialActivated;
    public Material materialDeactivated;
    /// <summary>
    /// Read by LevelEnd to decide whether the exit is open.
    /// </summary>
    public bool isActivated;
    private bool isActive;
    private Collider collider;
    private Vector3 initialMovingPartScale;
    /// <summary>
    /// Absolute local scale of the pressed body, not a multiplier of the recorded scale.
    /// </summary>
    private Vector3 activatedScale = new Vector3(1.4f, 1.4f, 0.75f);

    public delegate void LevelFinishActivatorEventHandler (Transform levelTransform);
    public static event LevelFinishActivatorEventHandler LevelFinishActivatorOnEvent;
    public static void LevelFinishActivatorOn(Transform levelTransform){
        if (LevelFinishActivatorOnEvent != null){
            LevelFinishActivatorOnEvent(levelTransform);
        }
    }

    void Awake()
    {
        collider = GetComponent<Collider>();

        LevelController.LevelReadyEvent += OnLevelReady;
        LevelController.LevelFinishedBeforeEvent += OnLevelFinishedBefore;
        EventManager.WorldResetEvent += OnWorldReset;
    }

    void OnDestroy()
    {
        LevelController.LevelReadyEvent -= OnLevelReady;
        LevelController.LevelFinishedBeforeEvent -= OnLevelFinishedBefore;
        EventManager.WorldResetEvent -= OnWorldReset;
    }

    private void OnLevelReady(Transform levelTransform)
    {
        if (transform.root == levelTransform)
        {
            Activate();
            // Records the body's scale on level ready so a reset can restore it.
            RecordInitialState();
        }
    }

    private void OnLevelFinishedBefore(Transform levelTransform)
    {
        if (transform.root == levelTransform)
        {
            SetActivated();
            ActivateInstant();
        } 
    }

    /// <summary>
    /// Not filtered by level, so every button resets on a world reset.
    /// </summary>
    private void OnWorldReset()
    {
        SetDeactivated();
        DeactivateInstant();
    }

    private void RecordInitialState()
    {
        initialMovingPartScale = buttonBody.transform.localScale;
    }

    private void Activate()
    {
        isActive = true;
    }


    void OnTriggerEnter(Collider other)
    {
        if (!isActive)
        {
            return;
        }

        if (isActivated)
        {
            return;
        }

        if (Utils.IsInLayerMask(other.gameObject, interactionLayer))
        {
            SetActivated();
            ActivateAnimated();
            PlayActivationSound();
        }
    }

    private void SetActivated()
    {
        isActivated = true;
        collider.enabled = false;
    }

    private void SetDeactivated()
    {
        isActivated = false;
        collider.enabled = true;
    }

    private void ActivateAnimated()
    {
        // The material swap and the activation event wait for the 0.2 second tween, so LevelEnd
        // recounts only after the button looks pressed.
        buttonBody.transform.DOScale(activatedScale, 0.2f).SetEase(Ease.Linear).OnComplete(delegate()
        {
            buttonBody.GetComponent<MeshRenderer>().material = materialActivated;
            LevelFinishActivatorOn(transform.root);
        });
    }

    public void ActivateInstant()
    {
        SetActivated();
        buttonBody.transform.localScale = activatedScale;
        buttonBody.GetComponent<MeshRenderer>().material = materialActivated;
    }

    private void DeactivateInstant()
    {
        // A zero scale means no level-ready has been recorded yet, so the current scale is kept.
        if (initialMovingPartScale != Vector3.zero)
        {
            buttonBody.transform.localScale = initialMovingPartScale;
        }
        buttonBody.GetComponent<MeshRenderer>().material = materialDeactivated;
    }

    private void PlayActivationSound()
    {
        AudioSource audioSource = gameObject.GetComponent<AudioSource>();
        if (audioSource == null) {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        // Makes the sound fully 3D, positioned at the button; a component is added if none exists.
        audioSource.spatialBlend = 1;
        audioSource.spread = 360f;

        Audio.PlaySoundGameButton(audioSource);
    }
}
