/*
 * Destroys its GameObject once it drops more than fallDistance below the height it had on the
 * first LateUpdate after level loading ends.
 */
using System;
using UnityEngine;

public class DestroyOnFall : MonoBehaviour
{
	public float fallDistance = 50f;

	private bool init = true;

	private float initialHeight;

	private void Start()
	{
	}

	private void LateUpdate()
	{
		if (Game.IsLevelLoading())
		{
			return;
		}
		if (this.init)
		{
			this.initialHeight = base.transform.position.y;
			this.init = false;
		}
		if (this.init)
		{
			return;
		}
		// With an initial height of 10 and fallDistance 50, the object goes once y drops below
		// -40.
		if (this.initialHeight - base.transform.position.y > this.fallDistance)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
