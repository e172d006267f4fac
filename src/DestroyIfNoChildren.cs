/*
 * Deletes its GameObject, in edit mode and in play, once it has no child transforms.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DestroyIfNoChildren : MonoBehaviour
{
	private void Update()
	{
		if (base.transform.childCount == 0)
		{
			DestroyImmediate(base.gameObject);
		}
	}
}
