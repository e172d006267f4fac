/*
 * Drives one screen-fade quad: GetInstance finds or creates it, Start caches its renderer and base
 * colour and hides it, and FadeIn or FadeOut tween alpha with DOTween, pushing each step into the
 * material through UpdateAlpha. At alpha 0 the renderer is hidden.
 */
using UnityEngine;
using DG.Tweening;


public class FadeToBlack : MonoBehaviour{
	static private FadeToBlack instance;
	static private GameObject parentObject;

	[HideInInspector]
	public float alpha;
	private Tweener tweenAlpha;

	private Color initColor;

	private new Renderer renderer;

	/// <summary>
	/// The check on instance uses Unity's object test, so a destroyed instance is looked up again.
	/// </summary>
	public static FadeToBlack GetInstance(){
		if(!instance){
			parentObject = GameObject.Find("FadeToBlack");
			if(parentObject == null){
				parentObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
				parentObject.AddComponent<FadeToBlack>();
			}
			
			instance = parentObject.GetComponent<FadeToBlack>();
		}

		return instance;
	}

	void Start(){
		renderer = GetComponent<Renderer>();
		initColor = renderer.material.GetColor("_Color");

		renderer.enabled = false;
	}


	public void FadeIn(float duration, Ease ease = Ease.Linear){
		if(alpha == 1){
			return;
		}

		// Killing the running tween keeps two tweens from writing alpha; FadeOut at 0.6 mid
		// fade-in tweens from 0.6 to 0 over the full duration.
		if(tweenAlpha != null){
			tweenAlpha.Kill();
			tweenAlpha = null;
		}
		tweenAlpha = DOTween.To(()=> alpha, x=> alpha = x, 1, duration).SetEase(ease).OnUpdate(delegate ()
		                                                               {
			UpdateAlpha();
		});
	}

	public void FadeOut(float duration, Ease ease = Ease.Linear){
		if(alpha == 0){
			return;
		}

		if(tweenAlpha != null){
			tweenAlpha.Kill();
			tweenAlpha = null;
		}
		tweenAlpha = DOTween.To(()=> alpha, x=> alpha = x, 0, duration).SetEase(ease).OnUpdate(delegate ()
		                                                               {
			UpdateAlpha();
		});
	}

	void UpdateAlpha(){
		if(alpha == 0){
			renderer.enabled = false;
		}else{
			renderer.enabled = true;
			
			Color col = initColor;
			col.a = alpha;
			renderer.material.SetColor("_Color", col);
		}
	}

	public void SetAlpha(float alpha_){
		alpha = alpha_;
		UpdateAlpha();
	}


}
