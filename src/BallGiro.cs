using UnityEngine;
using DG.Tweening;

// The ball's non-rolling visual (in the _GAME_ prefab): it follows TheBall's position without its rotation,
// hides the ball while it respawns, grows it back in (Appear) and gives a small squash on impacts.
public class BallGiro : MonoBehaviour
{
	#region Singleton
	private static BallGiro instance;
	private static GameObject parentObject;

	public static BallGiro GetInstance()
	{
		if (!instance)
		{
			parentObject = GameObject.Find("_GAME_");
			if (parentObject != null)
				instance = parentObject.GetComponentInChildren<BallGiro>();
		}
		return instance;
	}
	#endregion

	private const float appearDuration = 0.5f;
	private const float impactSquash = 0.25f;
	private const float impactDuration = 0.15f;

	private Vector3 initialScale = Vector3.one;
	private bool isHidden;

	//====================
	// MonoBehaviour events
	//====================

	void Awake()
	{
		instance = this;
		initialScale = transform.localScale;
	}

	void OnDestroy()
	{
		transform.DOKill();
		if (instance == this)
			instance = null;
	}

	void LateUpdate()
	{
		BallBehaviour ball = BallBehaviour.GetInstance();
		if (ball != null && !IsPartOf(ball.transform))
			transform.position = ball.transform.position;
	}

	//====================
	// Methods
	//====================

	public void Hide()
	{
		transform.DOKill();
		if (CanScale())
			transform.localScale = Vector3.zero;
		SetRenderersEnabled(false);
		isHidden = true;
	}

	// Shows the ball and grows the giro in; returns how long that takes
	public float Appear()
	{
		transform.DOKill();
		SetRenderersEnabled(true);
		isHidden = false;
		if (CanScale())
		{
			transform.localScale = Vector3.zero;
			transform.DOScale(initialScale, appearDuration).SetEase(Ease.OutCubic);
		}
		return appearDuration;
	}

	// Impact feedback: a squash that grows with the strength (above 0, about 1 for a hard hit)
	public void OnObjectCollision(Collision collision, float strength)
	{
		if (isHidden || !CanScale())
			return;
		transform.DOKill();
		transform.localScale = initialScale * (1f - impactSquash * Mathf.Clamp(strength, 0, 1));
		transform.DOScale(initialScale, impactDuration).SetEase(Ease.OutSine);
	}

	private void SetRenderersEnabled(bool enabled)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = enabled;

		BallBehaviour ball = BallBehaviour.GetInstance();
		if (ball != null)
		{
			foreach (Renderer r in ball.GetComponentsInChildren<Renderer>())
				r.enabled = enabled;
		}
	}

	// Never scale the ball itself (its collider would shrink): only a separate visual or one under the ball
	private bool CanScale()
	{
		BallBehaviour ball = BallBehaviour.GetInstance();
		if (ball == null)
			return true;
		for (Transform t = ball.transform; t != null; t = t.parent)
		{
			if (t == transform)
				return false;
		}
		return true;
	}

	private bool IsPartOf(Transform other)
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			if (t == other)
				return true;
		}
		return false;
	}
}
