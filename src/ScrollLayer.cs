/*
 * Copies a scroll content's size and local position onto this object whenever ScrollRectController
 * raises ScrollMovedEvent; it subscribes in Start and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollLayer : MonoBehaviour {

	RectTransform rectTransform;
	public RectTransform scrollContent;
	
	void Awake() {
		rectTransform = GetComponent<RectTransform>();
	}

	private void Start() {
		ScrollRectController.ScrollMovedEvent += OnScrollMove;		
	}

	private void OnDestroy() {
		ScrollRectController.ScrollMovedEvent -= OnScrollMove;
	}

	private void OnScrollMove() {
		rectTransform.sizeDelta = scrollContent.sizeDelta;
		rectTransform.localPosition = scrollContent.localPosition;
	}
}
