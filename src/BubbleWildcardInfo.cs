/*
 * Shows a wildcard info bubble that fades out on the first touch that begins at least 0.2 seconds
 * after it opens.
 */
using UnityEngine;

using System.Collections;

public class BubbleWildcardInfo : GenericDialog
{
	private bool respondsToTouch;

	protected void OnEnable()
	{
		if (Globals.appState == AppState.uninitialized || Globals.appState == AppState.unknown)
		{
			return;
		}
		
		respondsToTouch = false;
		StartCoroutine(RespondToTouchLater());
	}

	protected void OnDisable()
	{
		if (Globals.appState == AppState.uninitialized || Globals.appState == AppState.unknown)
		{
			return;
		}

		// Stopping the coroutine first keeps it from subscribing after the bubble is gone;
		// respondsToTouch says whether a subscription exists to remove.
		StopAllCoroutines();
		if (respondsToTouch)
		{
			EventManager.OneTouchBeginEvent -= OnTouchBegin;
		}
	}

	private void OnTouchBegin(Vector3 touchPosition)
	{
		FadeOut(true, 0.05f);
	}

	private IEnumerator RespondToTouchLater()
	{
		// Real time since startup ignores timeScale. Touches in the first 0.2 s are not heard
		// because the handler isn't attached yet.
		float starTime = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup - starTime < 0.2f)
		{
			yield return null;
		}
		
		EventManager.OneTouchBeginEvent += OnTouchBegin;
		respondsToTouch = true;
	}
}
