/*
 * Acts as a visible checkpoint that activates the moment the ball touches it while the game is
 * Playing, storing the pose from spawnPointObject as the spawn point, playing the checkpoint
 * sound, switching to the on particles and material and firing the checkpoint event. Until then it
 * shows off sparkles and a looping ring animation from two DOTween sequences. Initialize, run when
 * its level is ready, captures the ring's scale and tint and applies the off look; a world reset
 * restores that look so it can fire again.
 */
using UnityEngine;
using DG.Tweening;

public class CheckpointInstant : MonoBehaviour {

	public GameObject	spawnPointObject;
    public Vector3		spawnPosition;
    public Quaternion	spawnRotation;
    public int			checkPointNumber = -1;
	public GameObject	checkpointParticles;
	public GameObject	checkpointBoby;
	public ParticleSystem particlesRayOn;
	public ParticleSystem particlesSparklesOn;
	public ParticleSystem particlesSparklesOff;
	public GameObject	bodyBase;
	private MeshRenderer	bodyBaseRenderer;
	public GameObject	bodyRing;
	private MeshRenderer	bodyRingRenderer;
	public Material		materialOn;
	public Material		materialOff;
	
	/// <summary>
	/// Local ring positions: each animation cycle lifts the ring from the base by 2.5 units.
	/// </summary>
	private Vector3 	ringStartPos = Vector3.zero;
	private Vector3 	ringEndPos = Vector3.up * 2.5f;
	
	private bool		isActive;
	private bool 		isActivated;
	
	/// <summary>
	/// One sequence for position and one for alpha, always created and killed together, so seqRing1
	/// being null stands for both.
	/// </summary>
	private Sequence 	seqRing1;
	private Sequence 	seqRing2;
	/// <summary>
	/// Captured once in Initialize; the tint is read through the renderer's material property,
	/// which gives this renderer its own material copy, so later fades leave other objects using
	/// the asset untouched.
	/// </summary>
	private Vector3 	ringInitScale;
	private Color		ringInitColor;

	//*************************************************************

	void Awake() {
		LevelController.LevelReadyEvent += OnLevelReady;
		EventManager.WorldResetEvent += OnWorldReset;
		
	}
	
	void OnDestroy() {
		LevelController.LevelReadyEvent -= OnLevelReady;
		EventManager.WorldResetEvent -= OnWorldReset;
	}
	
	void Update() {
		if (isActive && !isActivated)
		{
			// Spins the off sparkles 50 degrees per second about their local Z while the
			// checkpoint waits to be taken.
			particlesSparklesOff.gameObject.transform.Rotate(Vector3.forward * Time.deltaTime * 50f);
		}
	}
	
	//*************************************************************

	void OnLevelReady(Transform levelTransform) {
		if (transform.root == levelTransform)
			Initialize();
	}
	
	//*************************************************************

	void OnWorldReset() {
		Deactivate();
	} 
	
	//*************************************************************

	void Initialize() {
		spawnPosition = spawnPointObject.transform.position;
		spawnRotation = spawnPointObject.transform.rotation;
		Destroy(spawnPointObject);
		isActive = true;
		
		bodyBaseRenderer = bodyBase.GetComponent<MeshRenderer>();
		bodyRingRenderer = bodyRing.GetComponent<MeshRenderer>();
		ringInitColor = bodyRingRenderer.material.GetColor("_TintColor");
		ringInitScale = bodyRing.transform.localScale;

		Deactivate();
	}

	//*************************************************************

	void OnTriggerEnter(Collider other) {
        if (!isActive)
            return;
            
        if (isActivated)
            return;
        
        // Checked after both flags, so repeat entries are ignored, and the ball only counts while
        // the state is Playing.
        if (other.gameObject == BallBehaviour.GetInstance().gameObject && Game.gameState == GameState.Playing) {
            Activate();
        }
	}
	
	//*************************************************************
	
	public void Activate() {
		isActivated = true;
		SpawnPoint.SetPosition(spawnPosition, false);
		SpawnPoint.SetRotation(spawnRotation);
		
		Audio.PlaySoundCheckpoint();
		
		SetActivated();
		
		Game.FireCheckpointActivatedEvent(checkPointNumber);
	}
	
	//*************************************************************

	void Deactivate() {
		isActivated = false;
		SetNotActivated();
	}
	
	//*************************************************************
	
	void SetActivated() {
		// Disabling the capsule collider stops further trigger calls until SetNotActivated turns
		// it back on.
		GetComponent<CapsuleCollider>().enabled = false;
		
		particlesSparklesOff.Stop();
		particlesSparklesOff.gameObject.SetActive(false);
		particlesRayOn.gameObject.SetActive(true);
		particlesRayOn.Play();
		particlesSparklesOn.gameObject.SetActive(true);
		particlesSparklesOn.Play();
		
		// sharedMaterial swaps the material asset without creating a per-object copy.
		bodyBaseRenderer.sharedMaterial = materialOn;
		
		StopBodyRingAnimation();
	}
	
	//*************************************************************
	
	void SetNotActivated() {
		GetComponent<CapsuleCollider>().enabled = true;

		particlesRayOn.Stop();
		particlesRayOn.gameObject.SetActive(false);
		particlesSparklesOn.Stop();
		particlesSparklesOn.gameObject.SetActive(false);
		particlesSparklesOff.gameObject.SetActive(true);
		particlesSparklesOff.Play();

		bodyBaseRenderer.sharedMaterial = materialOff;
		
		StartBodyRingAnimation();
	}
	
	//*************************************************************
	
	void StartBodyRingAnimation() {
		// Killing running sequences first keeps a restart from stacking a second set of endless
		// loops.
		if (seqRing1 != null)
		{
			seqRing1.Kill();
			seqRing2.Kill();
			seqRing1 = null;
			seqRing2 = null;
		}
		
		bodyRing.SetActive(true);
		
		bodyRing.transform.localPosition = ringStartPos;
		UpdateRingAlpha(1f);
		
		seqRing1 = DOTween.Sequence();
		seqRing2 = DOTween.Sequence();
		
		// Each cycle is a 0.6 s linear climb plus a 0.4 s pause, 1 s in all; alpha fades from the
		// initial tint alpha to 0 in step, and SetLoops(-1) repeats both without end.
		seqRing1.Append(bodyRing.transform.DOLocalMove(ringEndPos, 0.6f).SetEase(Ease.Linear).OnUpdate(OnUpdateRing));
		seqRing2.Append(DOTween.To(UpdateRingAlpha, ringInitColor.a, 0, 0.6f).SetEase(Ease.OutSine));
		
		seqRing1.AppendInterval(0.4f);
		seqRing2.AppendInterval(0.4f);
	
		seqRing1.SetLoops(-1);
		seqRing2.SetLoops(-1);
		
		seqRing1.Play();
		seqRing2.Play();
	}
	
	//*************************************************************
	
	void StopBodyRingAnimation() {
		if (seqRing1 != null)
		{
			seqRing1.Kill();
			seqRing2.Kill();
			seqRing1 = null;
			seqRing2 = null;
		}
		
		bodyRing.SetActive(false);
	}
	
	//*************************************************************
	
	void OnUpdateRing() {
		// InverseLerp from ringEndPos.y * 5 = 12.5 down to 0 turns height into a scale factor: at
		// Y 0 it is 1, at the top Y 2.5 it is (2.5 - 12.5) / (0 - 12.5) = 0.8, so the ring shrinks
		// to 80 percent on X and Y while Z keeps its initial scale.
		float per = Mathf.InverseLerp(ringEndPos.y * 5f, ringStartPos.y, bodyRing.transform.localPosition.y);
		bodyRing.transform.localScale = new Vector3(ringInitScale.x * per, ringInitScale.y * per, ringInitScale.z);
	}
	
	//*************************************************************

	void UpdateRingAlpha(float alpha) {
		// Setter driven by the alpha tween; writes the initial tint with the given alpha into the
		// ring's own material copy.
		bodyRingRenderer.material.SetColor("_TintColor", Utils.SetAlpha(ringInitColor, alpha));
	}
	
	//*************************************************************
}
