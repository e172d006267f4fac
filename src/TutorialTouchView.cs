/*
 * Animates a swipe hint by tweening this object from a start point to an end point with DOTween.
 * Each tween update turns the trail head toward the direction of movement and stretches the tail
 * with speed, and the hand image is faded in only when asked. Positions are passed as fractions of
 * the canvas size. Init runs on every enable, caching the trail size and hiding all three images.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialTouchView : MonoBehaviour {

	public RectTransform canvasRect;
	public Image trailHead;
	public Image trailTail;
	public Image hand;

	private Vector2 trailInitialSize;
	private RectTransform rectTransform;
	private Tweener tween;
	private Vector3 prevPosition;

	float speed = 0;
	float angle = 0;

    private bool showingHand = true;

    void Start(){
	}

	void OnEnable(){
		Init ();
	}

	void Init(){
		rectTransform = GetComponent<RectTransform> ();
		trailInitialSize = trailHead.rectTransform.sizeDelta;
		// A duration of 0 hides the images at once; they fade in only when a swipe starts.
		trailHead.CrossFadeAlpha (0, 0, true);
		trailTail.CrossFadeAlpha (0, 0, true);
		hand.CrossFadeAlpha (0, 0, true);
	}

	public void ShowSwipe(Vector3 startPos, Vector3 endPos, float duration, bool showHand = true){

		// Any running tween is killed so two tweens never drive the same anchored position.
		if (tween != null) {
			tween.Kill ();
            tween = null;
		}

        showingHand = showHand;

        // Fractions are scaled to canvas units; on a 1080x1920 canvas, (0.5, 0.25) becomes (540,
        // 480).
        startPos.x = startPos.x * canvasRect.sizeDelta.x;
		startPos.y = startPos.y * canvasRect.sizeDelta.y;

		endPos.x = endPos.x * canvasRect.sizeDelta.x;
		endPos.y = endPos.y * canvasRect.sizeDelta.y;

		rectTransform.anchoredPosition = startPos;
		// Sets the starting point that the first update measures movement from.
		prevPosition = transform.localPosition;

		tween = DOTween.To(() => rectTransform.anchoredPosition,
			x => rectTransform.anchoredPosition = x,
			(Vector2)endPos, duration).SetEase(Ease.InSine)
			.OnStart(OnSwipeStart)
			.OnUpdate(OnSwipeUpdate)
			.OnComplete(OnSwipeComplete);
	}

	void OnSwipeStart(){
		trailHead.CrossFadeAlpha (1, 0.05f, true);
		trailTail.CrossFadeAlpha (1, 0.05f, true);
        
        if (showingHand) {
            hand.CrossFadeAlpha(1, 0.05f, true);
        }

		speed = 0;
		angle = 0;
		SetTrail ();
	}

	void OnSwipeComplete(){
		trailHead.CrossFadeAlpha (0, 0.1f, true);
		trailTail.CrossFadeAlpha (0, 0.1f, true);
		hand.CrossFadeAlpha (0, 0.15f, true);
	}

	void OnSwipeUpdate(){

		// Vector3.Angle gives 0-180 from up, so the sign is flipped for leftward motion; moving
		// straight left gives -90. When the position has not changed, the last angle is kept.
		if (transform.localPosition != prevPosition) {
			angle = Vector3.Angle (Vector3.up, transform.localPosition - prevPosition);

			if (transform.localPosition.x < prevPosition.x) {
				angle *= -1;
			}
		}

		// Speed in local units per second, capped at 10000.
		speed = Vector3.Distance (prevPosition, transform.localPosition) / Time.deltaTime;
		speed = Mathf.Clamp (speed, 0, 10000);

		prevPosition = transform.localPosition;
		SetTrail ();
	}

	void SetTrail(){
		float f = 0.005f;
		// The height grows as initialY * (1 + speed * 0.005): speed 200 doubles it and the cap of
		// 10000 makes it 51 times the initial height.
		float h = trailInitialSize.y + speed * trailInitialSize.y * f;
		trailHead.rectTransform.localEulerAngles = Vector3.forward * -angle;
		trailTail.rectTransform.sizeDelta = new Vector2 (trailInitialSize.x, h);
	}
}
