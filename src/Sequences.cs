/*
 * Builds a DOTween sequence: rise and rotate together, then flatten, while a relative X move spans
 * the whole run, looping four times as a yoyo.
 */
using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{
	public Transform target;

	// Use this for initialization
	void Start ()
	{
		var sequence = DOTween.Sequence();
		sequence.Append(target.DOMoveY(2, 1));
		sequence.Join(target.DORotate(new Vector3(0, 135f), 1));
		sequence.Append(target.DOScaleY(0.2f, 1));
		// Duration(true) is 2 seconds at this point, so the inserted X move covers both steps.
		sequence.Insert(0, target.DOMoveX(4, sequence.Duration(true)).SetRelative());
		
		sequence.SetLoops(4, LoopType.Yoyo);
	}
}
