/*
 * Removes its GameObject at Awake in any run outside the Unity editor.
 */
using System;
using UnityEngine;

public class DestroyIfDevice : MonoBehaviour
{
	private void Awake()
	{
		if (!Application.isEditor)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
