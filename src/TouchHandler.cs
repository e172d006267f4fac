/*
 * Turns finger and mouse input into EventManager one-touch and two-touch begin, move and end
 * events, and keeps a short history of samples and an idle timer. Each Update first records the
 * primary touch from Utils into lastTouch and lastTouches. It then maps raw input to events, using
 * handeledTouches from the last frame to close the old gesture when the finger count changes. The
 * right mouse button stands in for a two-finger gesture with distance 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchHandler : MonoBehaviour
{
  private static TouchHandler instance = null;
	private static UnityEngine.GameObject parentObject;

  public float tapTimeLimit = 0.4f;

	public float tapMagnitudeLimit = 10f;

  public bool isScreenTouched;

  public Vector2 lastTouchStartPoint = Vector2.zero;
  public float lastTouchStartTime;

  public TouchDetails lastTouch;
  public List<TouchDetails> lastTouches = new List<TouchDetails>();

  private bool shortTapPossible;

  public static float idleSince = 0;
  public float idleTime = 0;

  private int previousNumberOfTouches;
  private int handeledTouches;
  private Vector3 previousTouchPosition = Vector3.zero;
  private float previousTouchDistance = 0;

  public static TouchHandler GetInstance ()
  {
		// If no MainManager object exists, this logs and returns null, and the lookup is retried
		// on later calls.
		if (!instance)
		{
			parentObject = UnityEngine.GameObject.Find("MainManager");	
			
			if (parentObject != null)
			{
				instance = parentObject.GetComponent(typeof(TouchHandler)) as TouchHandler;
			}
			else
			{
				Debug.Log("WTF : no instance found for TouchHandler");
			}
		}
		return instance;
  }

  void Start ()
  {
    idleSince = Time.realtimeSinceStartup;
    Input.multiTouchEnabled = false;
    // The tap distance limit is scaled by the DPI ratio, so 10 becomes 20 at a ratio of 2.
    tapMagnitudeLimit *= Utils.GetDPIratio();
  }

  void Update ()
  {
    float time;
    int maxLastTouches = 20;
    Utils.TouchState touchState = Utils.getTouchState(0);

    if (touchState != Utils.TouchState.none)
    {
    	Vector2 point = Utils.getTouchPositionVector2(0);
    	time = Time.time;

    	// The start fields come from the previous begin, so moves and ends carry their gesture's
    	// origin. A begin overwrites them with its own point.
    	TouchDetails currentTouch = new TouchDetails(point, time, lastTouchStartPoint, lastTouchStartTime, touchState);
      if (touchState == Utils.TouchState.touchBegin)
      {
        isScreenTouched = true;
        lastTouchStartPoint = point;
        lastTouchStartTime = time;

        currentTouch.startPoint = lastTouchStartPoint;
        currentTouch.startTime = lastTouchStartTime;

        // The count is checked before adding, so the history can reach 21 entries: at 21, one is
        // removed and one is added.
        if (lastTouches.Count > maxLastTouches)
        {
          lastTouches.RemoveAt(0);
        }

        lastTouches.Add(currentTouch);

        if (Input.touchCount == 1 || Input.GetMouseButton(0))
        {
          shortTapPossible = true;
        }
      }
      else if (touchState == Utils.TouchState.touchEnd)
      {
        isScreenTouched = false;

        if (lastTouches.Count > maxLastTouches)
        {
          lastTouches.RemoveAt(0);
        }

        // An end sample takes the last recorded point, so a release records where the finger last
        // was.
        currentTouch.point = lastTouch.point;
        lastTouches.Add(currentTouch);
      }
      else
      {
        isScreenTouched = true;
        
        if (lastTouches.Count > maxLastTouches)
        {
          lastTouches.RemoveAt(0);
        }

        lastTouches.Add(currentTouch);
      }

      lastTouch = currentTouch;
    }


    if (Input.touchCount > 0)
    {
      idleSince = Time.realtimeSinceStartup;

      if (Input.touchCount == 1)
      {
        // Going from two fingers to one closes the two-finger gesture before single-touch events
        // resume.
        if (handeledTouches == 2)
        {
          EventManager.FireTwoTouchEnd(previousTouchPosition, previousTouchDistance);
        }

        Touch touch = Input.touches[0];
        if (touch.phase == TouchPhase.Began)
        {
          EventManager.FireOneTouchBegin(touch.position);
        }
        if (touch.phase == TouchPhase.Moved)
        {
          EventManager.FireOneTouchMove(touch.position);
        }
        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
          EventManager.FireOneTouchEnd(touch.position);
        }

        handeledTouches = 1;
        previousTouchPosition = touch.position;
        previousTouchDistance = 0;
      }
      else if (Input.touchCount == 2)
      {
        if (handeledTouches == 1)
        {
          EventManager.FireOneTouchEnd(previousTouchPosition);
        }

        Touch touch1 = Input.touches[0];
        Touch touch2 = Input.touches[1];
        // The midpoint and separation stand in for position and distance; fingers at (100,100) and
        // (300,100) give (200,100) and 200.
        Vector3 touch = (touch1.position + touch2.position) / 2;
        float dist = Vector2.Distance(touch1.position, touch2.position);

        // Begin versus move is decided by last frame's raw touch count.
        if (previousNumberOfTouches != 2)
        {
          EventManager.FireTwoTouchBegin(touch, dist);
        }
        else
        {
          EventManager.FireTwoTouchMove(touch, dist);
        }

        handeledTouches = 2;
        previousTouchPosition = touch;
        previousTouchDistance = dist;
      }
      else
      {
        // With three or more fingers, whichever gesture was active is ended and no further events
        // are sent.
        if (handeledTouches == 2)
        {
          EventManager.FireTwoTouchEnd(previousTouchPosition, previousTouchDistance);
        }
        if (handeledTouches == 1)
        {
          EventManager.FireOneTouchEnd(previousTouchPosition);
        }

        handeledTouches = 0;
        previousTouchPosition = Vector3.zero;
        previousTouchDistance = 0;
      }
    }
    else
    {
      // Here only a two-finger gesture is closed. handeledTouches stays 1 after a single finger
      // lifts, because its end came from the Ended phase.
      if (handeledTouches == 2)
      {
        EventManager.FireTwoTouchEnd(previousTouchPosition, previousTouchDistance);
        handeledTouches = 0;
      }
      if (Input.GetMouseButtonDown(0))
      {
        idleSince = Time.realtimeSinceStartup;
        EventManager.FireOneTouchBegin(Input.mousePosition);
      }
      else if (Input.GetMouseButton(0))
      {
        idleSince = Time.realtimeSinceStartup;
        EventManager.FireOneTouchMove(Input.mousePosition);
      }
      else if (Input.GetMouseButtonUp(0))
      {
        idleSince = Time.realtimeSinceStartup;
        EventManager.FireOneTouchEnd(Input.mousePosition);
      }

      if (Input.GetMouseButtonDown(1))
      {
        idleSince = Time.realtimeSinceStartup;
        EventManager.FireTwoTouchBegin(Input.mousePosition, 0);
      }
      else if (Input.GetMouseButton(1))
      {
        idleSince = Time.realtimeSinceStartup;
        EventManager.FireTwoTouchMove(Input.mousePosition, 0);
      }
      else if (Input.GetMouseButtonUp(1))
      {
        idleSince = Time.realtimeSinceStartup;
        EventManager.FireTwoTouchEnd(Input.mousePosition, 0);
      }
    }
    previousNumberOfTouches = Input.touchCount;

    // A tap stays possible only while exactly one finger or the left button is held. It is lost
    // once the press lasts tapTimeLimit (0.4 s) or drifts beyond tapMagnitudeLimit from its start.
    if (shortTapPossible && Input.touchCount != 1 && !Input.GetMouseButton(0))
    {
      shortTapPossible = false;
    }

    if (shortTapPossible)
    {
      if (lastTouch.time - lastTouch.startTime >= tapTimeLimit)
      {
        shortTapPossible = false;
      }
      else if ((lastTouch.point - lastTouch.startPoint).magnitude > tapMagnitudeLimit)
      {
        shortTapPossible = false;
      }
    }

    // This mirrors GetIdleTime in an instance field; idleSince is static and shared.
    idleTime = Time.realtimeSinceStartup - idleSince;
  }

  public static float GetIdleTime()
  {
    return Time.realtimeSinceStartup - idleSince;
  }
}
