/*
 * Removes its GameObject at Awake whenever the game runs, in editor play mode or a build.
 */
using System;
using UnityEngine;

public class DestroyIfPlay : MonoBehaviour
{
	private void Awake()
	{
		if (Application.isPlaying)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
