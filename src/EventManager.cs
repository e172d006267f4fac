/*
 * Acts as a static event hub: each event has a raising method that invokes subscribers only when
 * at least one is attached. Events cover a test message, one- and two-finger touch begin, move and
 * end, game freeze and unfreeze, and world reset plus an after-reset step. Because the events are
 * static, subscribers stay referenced until they unsubscribe, as Conveyor does in OnDestroy.
 */
using UnityEngine;

public class EventManager : MonoBehaviour{
	public delegate void TestEventHandler(string testValue1, string testValue2);
	public static event TestEventHandler OnTestEvent;

	public static void FireTestEvent(string testValue1, string testValue2)
	{
		// Unlike the other events, a missing subscriber is logged here rather than silently
		// ignored.
		if(OnTestEvent != null)
		{
			OnTestEvent(testValue1, testValue2);
		}else{
			Debug.Log("nu este nimeni care sa raspunda la acest event");
		}
	}


	public delegate void OneTouchEventHandler(Vector3 touchPosition);

	public static event OneTouchEventHandler OneTouchBeginEvent;
	public static void FireOneTouchBegin(Vector3 touchPosition)
	{
		if(OneTouchBeginEvent != null)
		{
			// Handlers run in subscription order; an exception thrown by one stops the rest from
			// being called.
			OneTouchBeginEvent(touchPosition);
		}
	}

	public static event OneTouchEventHandler OneTouchMoveEvent;
	public static void FireOneTouchMove(Vector3 touchPosition)
	{
		if(OneTouchMoveEvent != null)
		{
			OneTouchMoveEvent(touchPosition);
		}
	}


	public static event OneTouchEventHandler OneTouchEndEvent;
	public static void FireOneTouchEnd(Vector3 touchPosition)
	{
		if(OneTouchEndEvent != null)
		{
			OneTouchEndEvent(touchPosition);
		}
	}



	public delegate void TwoTouchEventHandler(Vector3 touchPosition, float touchDistance);

	public static event TwoTouchEventHandler TwoTouchBeginEvent;
	public static void FireTwoTouchBegin(Vector3 touchPosition, float touchDistance)
	{
		if(TwoTouchBeginEvent != null)
		{
			TwoTouchBeginEvent(touchPosition, touchDistance);
		}
	}

	public static event TwoTouchEventHandler TwoTouchMoveEvent;
	public static void FireTwoTouchMove(Vector3 touchPosition, float touchDistance)
	{
		if(TwoTouchMoveEvent != null)
		{
			TwoTouchMoveEvent(touchPosition, touchDistance);
		}
	}


	public static event TwoTouchEventHandler TwoTouchEndEvent;
	public static void FireTwoTouchEnd(Vector3 touchPosition, float touchDistance)
	{
		if(TwoTouchEndEvent != null)
		{
			TwoTouchEndEvent(touchPosition, touchDistance);
		}
	}


	public delegate void GameFreezeStateEventHandler();

	public static event GameFreezeStateEventHandler GameFreezeEvent;
	public static void GameFreeze(){
		if(GameFreezeEvent != null) {
			GameFreezeEvent();
		}
	}
	
	public static event GameFreezeStateEventHandler GameUnfreezeEvent;
	public static void GameUnfreeze(){
		if(GameUnfreezeEvent != null) {
			GameUnfreezeEvent();
		}
	}


	public delegate void GlobalEventsHandler();
	
	public static event GlobalEventsHandler WorldResetEvent;
	/// <summary>
	/// The reset and after-reset events are raised by separate calls, so the order between them is
	/// set by the caller, not by this class.
	/// </summary>
	public static void WorldReset(){
		if(WorldResetEvent != null) {
			WorldResetEvent();
		}
	}

	public static event GlobalEventsHandler AfterWorldResetEvent;
	public static void AfterWorldReset(){
		if(AfterWorldResetEvent != null) {
			AfterWorldResetEvent();
		}
	}
}
