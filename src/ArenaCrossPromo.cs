using UnityEngine;


// The cross-promotion page at the end of the levels scroll.
public class ArenaCrossPromo : MonoBehaviour
{
	private Vector3[] corners = new Vector3[4];

	// Whether the whole page is on screen (its canvas draws in screen pixels)
	public bool IsFullyVisible()
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		if (rectTransform == null)
		{
			return false;
		}

		rectTransform.GetWorldCorners(corners);
		return corners[0].x >= 0 && corners[2].x <= Screen.width && corners[0].y >= 0 && corners[2].y <= Screen.height;
	}
}
