/*
 * Marks a level's exit as open or closed and reports the ball reaching it. Level and activator
 * events only set a flag, and the next Update recomputes the state once. The exit counts as open
 * when it has no activators or every collected one is activated, and particles and materials are
 * then switched to match. Trigger calls forwarded from child gate triggers check the game state
 * and the open flag before playing the finish sound and raising LevelEndEnterEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[ExecuteInEditMode]
public class LevelEnd : MonoBehaviour
{
    private bool isActive = false;
    public GameObject particles;
    public GameObject partInner;
    public GameObject partDiamond;
    public Material materialActive;
    public Material materialInactive;

    public delegate void LevelEndEventHandler (GameObject levelEnd);
    /// <summary>
    /// Raised with this exit's GameObject when an open exit is entered, and again on every stay
    /// callback while the ball remains inside.
    /// </summary>
    public static event LevelEndEventHandler LevelEndEnterEvent;
    public static void FireLevelEndEnter(GameObject levelEnd){
        if (LevelEndEnterEvent != null){
            LevelEndEnterEvent(levelEnd);
        }
    }
    
    /// <summary>
    /// Filled when the level is ready and left empty for levels without activators, which leaves
    /// the exit open.
    /// </summary>
    private List<LevelFinishActivator> activators = new List<LevelFinishActivator>();
    private bool updateActiveState = false;

    void Awake()
    {
        LevelController.LevelReadyEvent += OnLevelReady;
        LevelController.LevelFinishResetEvent += OnLevelFinishReset;
        LevelFinishActivator.LevelFinishActivatorOnEvent += OnLevelFinishActivatorOn;
    }

    void OnDestroy()
    {
        LevelController.LevelReadyEvent -= OnLevelReady;
        LevelController.LevelFinishResetEvent -= OnLevelFinishReset;
        LevelFinishActivator.LevelFinishActivatorOnEvent -= OnLevelFinishActivatorOn;
    }

    private void OnLevelReady(Transform levelTransform)
    {
        // Only the level whose root is this object's root collects activators, and the search runs
        // from the parent, so activators must sit beside or below this exit.
        if (transform.root == levelTransform)
        {
            foreach (LevelFinishActivator activator in transform.parent.GetComponentsInChildren<LevelFinishActivator>())
            {
                activators.Add(activator);
            }
            updateActiveState = true;
        }
    }

    /// <summary>
    /// The level argument is not checked, so an activator in any level triggers a recomputation,
    /// which reads only this exit's own list.
    /// </summary>
    private void OnLevelFinishActivatorOn(Transform levelTransform)
    {
        updateActiveState = true;
    }

    private void OnLevelFinishReset(Transform levelTransform)
    {
        updateActiveState = true;
    }

    private void Update()
    {
        if (updateActiveState)
        {
            UpdateActiveState();
        }

        if (partDiamond)
        {
            // Spins the diamond about its local forward axis at 50 degrees per second, independent
            // of frame rate.
            partDiamond.transform.Rotate(Vector3.forward * Time.deltaTime * 50f);
        }
    }

    private void UpdateActiveState()
    {
        updateActiveState = false;

        isActive = true;
        // Example: with three activators, one of them not yet activated, isActive ends false and
        // the particles are stopped and cleared.
        if (activators.Count > 0)
        {
            foreach (LevelFinishActivator activator in activators)
            {
                if (!activator.isActivated)
                {
                    isActive = false;
                }
            }
        }

        if (isActive)
        {
            if (particles != null)
            {
                ParticleSystem particleSystem = particles.GetComponent<ParticleSystem>();
                particleSystem.Play();
            }

            if (partInner != null && materialActive != null)
            {
                partInner.GetComponent<MeshRenderer>().sharedMaterial = materialActive;
            }

            if (partDiamond != null && materialActive != null)
            {
                partDiamond.GetComponent<MeshRenderer>().sharedMaterial = materialActive;
            }
        }
        else
        {
            if (particles != null)
            {
                ParticleSystem particleSystem = particles.GetComponent<ParticleSystem>();
                particleSystem.Stop();
                // Clear removes particles already emitted, so a closed exit shows none at once.
                particleSystem.Clear();
            }

            if (partInner != null && materialInactive != null)
            {
                partInner.GetComponent<MeshRenderer>().sharedMaterial = materialInactive;
            }

            if (partDiamond != null && materialInactive != null)
            {
                partDiamond.GetComponent<MeshRenderer>().sharedMaterial = materialInactive;
            }
        }
    }

    public void OnLevelEndTriggerEnter()
    {
        if (Game.gameState != GameState.Playing)
        {
            return;
        }

        if (!isActive)
        {
            Debug.Log("LevelEnd -> isActive = " + isActive);
            return;
        }

        Audio.PlaySoundLevelFinish();

        FireLevelEndEnter(gameObject);
    }

    /// <summary>
    /// Plays the same sound and raises the same event as entering, on each physics step the ball
    /// stays inside an open exit, so an exit that opens while the ball is already inside still
    /// raises LevelEndEnterEvent.
    /// </summary>
    public void OnLevelEndTriggerStay()
    {
        if (Game.gameState != GameState.Playing)
        {
            return;
        }

        if (!isActive)
        {
            return;
        }

        Audio.PlaySoundLevelFinish();

        FireLevelEndEnter(gameObject);
    }

    /// <summary>
    /// ActivateInstant raises no activator event, so the state is recomputed here directly instead
    /// of waiting for the flag.
    /// </summary>
    public void ActivateAllActivators()
    {
        foreach (LevelFinishActivator activator in activators)
        {
            activator.ActivateInstant();
        }
        UpdateActiveState();
    }
}
