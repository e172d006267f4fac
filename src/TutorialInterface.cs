/*
 * Static front for the tutorial canvas that forwards swipe hints and recording calls to its touch
 * view and record control. The instance is found by the name "Tutorial Canvas" and cached, and
 * Start fills it in. ShowSwipe and SetActive do nothing while no instance is cached. Play and
 * StopAll use the instance directly, so the canvas must have been found first.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialInterface : MonoBehaviour {

	private static TutorialInterface instance;
	private static GameObject parentObject;

	public TutorialTouchView touchView;
	public TutorialRecordControl recordControl;

	static public TutorialInterface GetInstance() {

		if (!instance) {
			parentObject = GameObject.Find("Tutorial Canvas");
			if (parentObject != null) {
				instance = parentObject.GetComponent<TutorialInterface>();
			}
		}

		return instance;
	}

	void Start () {
		GetInstance();
	}

	#region STATIC GAME INTERFACE
	public static void ShowSwipe(Vector3 startPos, Vector3 endPos, float duration, bool showHand = true){
		if (instance == null) {
			return;
		}
		instance.touchView.ShowSwipe(startPos, endPos, duration, showHand);
	}

	/// <summary>
	/// Shows or hides both views together. The optional reload happens before ShowControls so the
	/// button states already match the reloaded recording.
	/// </summary>
	public static void SetActive(bool active = true, bool showControls = false, bool refreshRecord = false){
		if (instance == null) {
			return;
		}
		instance.touchView.gameObject.SetActive(active);
		instance.recordControl.gameObject.SetActive(active);

		if (refreshRecord) {
			instance.recordControl.RefreshRecording();
		}
		instance.recordControl.ShowControls(showControls);
	}

	public static void Play(){
		instance.recordControl.PlayFromResources();
	}

	public static void StopAll(){
		instance.recordControl.StopAll();
	}
	#endregion STATIC GAME INTERFACE
}
