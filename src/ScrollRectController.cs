using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectController : MonoBehaviour, IBeginDragHandler, IEndDragHandler {

	public ScrollRect scrollRect;					//Reference to our ScrollRect, its content is scrollRect.content
	[HideInInspector]
	public RectTransform rectTransform;				//Reference to our Scrollview's Rect transform.
	private Vector3 contentPosition = Vector3.zero;	//Current position of our ScrollRect
	Vector3[] worldCorners;							//Cached world corners used by GetCorners

	public bool isScrolling;					//Is our ScrollRect changing its content?
	float scrollTargetPosition;					//Target position we will scroll Lerp
	bool scrollToTargetPosition = false;		//Will scroll use Lerp?
	bool wasScrolling = false;
	private bool isDrag;

	public delegate void ScrollRectEventHandler ();
	public static event ScrollRectEventHandler ScrollMovedEvent;
	public static event ScrollRectEventHandler ScrollArrivedEvent;
	public static event ScrollRectEventHandler ScrollDragEndEvent;

	public static void FireScrollMovedEvent(){
		if (ScrollMovedEvent != null) {
			ScrollMovedEvent ();
		}
	}

	public static void FireScrollArrivedEvent(){
		if (ScrollArrivedEvent != null) {
			ScrollArrivedEvent ();
		}
	}

	public static void FireScrollDragEndEvent(){
		if (ScrollDragEndEvent != null) {
			ScrollDragEndEvent ();
		}
	}

	void Awake(){
		scrollRect = GetComponent<ScrollRect>();
		rectTransform = GetComponent<RectTransform> ();
		GetComponent<Image>().color = new Color(0,0,0,0);	//Make the scroll view's image transparent
	}

	void Start(){
		Destroy(scrollRect.content.GetComponent<Image>());
		Destroy(scrollRect.content.GetComponent<CanvasRenderer>());
	}

	void LateUpdate() {

		if (scrollToTargetPosition) {
			scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, scrollTargetPosition, 6 * Time.deltaTime);
			//If we are focus to the target we stop using movement.
			if (Mathf.Abs(scrollRect.horizontalNormalizedPosition - scrollTargetPosition)<0.01f) {
				scrollToTargetPosition = false;
			}
		}

		isScrolling = contentPosition != scrollRect.content.position;

		if (isScrolling) {			
			wasScrolling = true;
			contentPosition = scrollRect.content.position;	//store position
			FireScrollMovedEvent();
		}else if (wasScrolling && !isDrag){
			wasScrolling = false;
			FireScrollArrivedEvent();
		}
	}

	Vector3[] GetCorners(bool recalculate = false){
		if (recalculate || worldCorners == null){
			worldCorners = new Vector3[4];
			rectTransform.GetWorldCorners(worldCorners);
		}
		return worldCorners;
	}
		
	void ScrollHorizontalTo(float to){
		scrollRect.horizontalNormalizedPosition =  to;
	}

	//This will get the normalized scroll position(0-1) for our child transform based on its local corners
	float GetScrollPositionForChild (RectTransform childRect, bool closestVisible = false){
		//Horizontal scale of the content
		float content_scale = scrollRect.content.transform.localScale.x;
		//-------------
		Vector3[] viewCorners   = new Vector3[4];                                                       //Axis-aligned, viewCorners[0] = BottomLeft, viewCorners[1] = TopLeft, viewCorners[2] = TopRight  viewCorners[3] = BottomRight
		rectTransform.GetLocalCorners(viewCorners);                                                     //Local corners of the scroll view, corners[0-3]
		float viewlengthx = viewCorners[2].x- viewCorners[0].x;                                         //Length of the scroll view

		Vector3[] contentCorners   = new Vector3[4];
		scrollRect.content.GetLocalCorners(contentCorners);                                                     //If we want to do - pivot.x, we need to know its dimension, corners can help it.
		float contentlength = contentCorners[2].x - contentCorners[0].x;                                        //Length of the content panel
		//-------------
		Vector3[] childCorners = new Vector3[4];
		childRect.GetLocalCorners(childCorners);
		float childlength = childCorners[2].x - childCorners[0].x;										//Length of the child item.

		float mypos  = childRect.localPosition.x + childlength * (0.5f - childRect.pivot.x);			//Doesnt work with anchors
		float scroll = ((mypos * content_scale) - (viewlengthx / 2.0f)) / ((contentlength * content_scale) - viewlengthx);

		if(closestVisible)
			scroll = ((mypos * content_scale) + ((childlength * content_scale) / 2.0f) - (viewlengthx / 2.0f)) / ((contentlength * content_scale) - viewlengthx) - (viewlengthx / 2.0f / ((contentlength * content_scale) - viewlengthx));
		//Clamp this as normalized pos
		scroll = Mathf.Clamp(scroll,0f,1f);
		return scroll;
	}

	/// <summary>
	/// Scroll to the target RectTransformItem immediately
	/// </summary>
	public void ScrollHorizontalToChild(RectTransform childRect, bool closestVisible = false) {
		ScrollHorizontalTo(GetScrollPositionForChild(childRect, closestVisible));
	}

	/// <summary>
	/// Scroll to the picked position using Lerping
	/// </summary>
	public void ScrollHorizontalLerpToChild(RectTransform childRect, bool closestVisible = false){
		scrollTargetPosition = GetScrollPositionForChild(childRect, closestVisible);
		scrollToTargetPosition = true;
	}


	public bool IsItemVisible(RectTransform item){
		//Control for Screens   -------------------
		Vector3[] viewCorners = GetCorners();                                         //RectTransform Contains our scroll view, get its world corners.
		Vector3[] itemCorners = new Vector3[4];
		item.GetWorldCorners(itemCorners);											//To check if any children of them is visible or not
		if (itemCorners[0].x > viewCorners[2].x) {return false;}
		if (itemCorners[2].x < viewCorners[0].x) {return false;}
		return true;
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		isDrag = true;
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		isDrag = false;
		FireScrollDragEndEvent();
	}
}
