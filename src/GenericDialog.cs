/*
 * Base for UI dialogs that show and hide by alpha. SetAlpha writes alpha to the CanvasGroup and,
 * with scaleWithAlpha, scales the object from its Awake scale. UpdateActiveState deactivates the
 * object once alpha is about zero. FadeTo tweens alpha through SetAlpha and ends with
 * UpdateActiveState, while Show and Hide jump straight to 1 or 0. Static events let any code
 * broadcast dialog notices to every subscriber.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class GenericDialog : MonoBehaviour {

	private RectTransform rectTransform_;
	/// <summary>
	/// Fetched on first access and cached for later calls.
	/// </summary>
	public RectTransform rectTransform
	{
		get
		{
			if (rectTransform_ == null)
			{
				rectTransform_ = GetComponent<RectTransform>();
			}
			return rectTransform_;
		}
	}

	public delegate void GenericDialogEventHandler();
	/// <summary>
	/// Static, so every dialog shares one subscriber list; the Fire methods skip the call when
	/// nobody has subscribed.
	/// </summary>
	static public event GenericDialogEventHandler DialogEnabledEvent;
	static public void FireDialogEnabledEvent() {
		if (DialogEnabledEvent != null) {
			DialogEnabledEvent();
		}
	}

	static public event GenericDialogEventHandler DialogFinishedUpdatingEvent;
	static public void FireDialogFinishedUpdatingEvent() {
		if (DialogFinishedUpdatingEvent != null) {
			DialogFinishedUpdatingEvent();
		}
	}


	[HideInInspector] public bool isBusy;

	private CanvasGroup canvasGroup;
	[HideInInspector] public float alpha = 1;
	[HideInInspector] public bool scaleWithAlpha = true;

	private Tweener tweenAlpha;
	private Tweener tweenScale;
	private Tweener tweenColor;
	
	private Vector3 initialScale = Vector3.one;
	
	protected virtual void Awake() {
		canvasGroup = GetComponent<CanvasGroup>();
		// Captured before any SetAlpha call, so scaling multiplies the designed scale and not an
		// already shrunk one.
		initialScale = rectTransform.localScale;
	}

	public virtual void Start() {

		if (canvasGroup == null) {
			canvasGroup = GetComponent<CanvasGroup>();
		}

		if (canvasGroup != null) {
			// Syncs the alpha field and the scale with a CanvasGroup alpha set in the Inspector.
			SetAlpha(canvasGroup.alpha);
		}

		//init alpha here too and call updateActiveState
		//in case anything has been changed via Inspector
		UpdateActiveState();
	}

	public void DoAnimationPulseScale(Graphic target, float fromScale = 1.5f, float toScale = 1.0f, float duration = 0.25f) {
		StopTween(tweenScale);

		target.rectTransform.localScale = Vector3.one * fromScale;

		tweenScale = DOTween.To(() => target.rectTransform.localScale, 
		x => target.rectTransform.localScale = x, 
		Vector3.one * toScale, 
		duration)
		.SetEase(Ease.OutCubic);
	}

	public void DoAnimationPulseColor(Graphic target, Color fromColor, Color toColor, float duration = 0.25f) {
		StopTween(tweenColor);

		target.color = fromColor;

		tweenColor = DOTween.To(() => target.color, 
		x => target.color = x, 
		toColor,
		duration)
		.SetEase(Ease.OutCubic);
	}

	void StopTween(Tweener tween) {
		if (tween != null) {
			tween.Kill(false);
			tween = null;						
		}
	}
	
	/// <summary>
	/// The object is activated first so a fade-in is visible. After the 0.03 s delay and the
	/// ease-in, UpdateActiveState deactivates it if the target alpha was about zero.
	/// </summary>
	public void FadeTo(float targetAlpha, float duration) {
		gameObject.SetActive(true);	
		KillTweenAlpha();
		tweenAlpha = DOTween.To(SetAlpha, alpha, targetAlpha, duration).SetEase(Ease.InSine).SetDelay(0.03f).OnComplete(UpdateActiveState);
	}
		
	private void KillTweenAlpha() {
		if (tweenAlpha != null) {
			tweenAlpha.Kill(false);		
			tweenAlpha = null;	
		}			
	}
		
	public void FadeIn(bool withSound = true, float duration = 0.08f) {
		FadeTo(1f, duration);
		if (withSound) {
			Audio.PlaySoundWindowOpen();
		}
	}
		
	public void FadeOut(bool withSound = true, float duration = 0.05f) {
		FadeTo(0.0f, duration);
		if (withSound) {
			Audio.PlaySoundWindowClose();
		}
	}

	public virtual void Show() {
		SetAlpha(1.0f);
		UpdateActiveState();
	}

	public virtual void Hide() {
		SetAlpha(0.0f);
		UpdateActiveState();
	}
	
	public void SetAlpha(float targetAlpha) {
		alpha = targetAlpha;
		// Needs a CanvasGroup on the object. Example: alpha 0.5 with an initial scale of 1 gives a
		// scale of 0.5.
		canvasGroup.alpha = alpha;

		if (scaleWithAlpha) {
			rectTransform.localScale = initialScale * alpha;
		}
	}
	
	private void UpdateActiveState() {
		this.gameObject.SetActive((alpha > 0.0001f));
	}
}
