/*
 * Measures a run on Time.realtimeSinceStartup, which ignores Time.timeScale, so it keeps counting
 * while the game is paused unless StopTimer is called. Time from finished segments builds up in
 * sessionTimeKeep, and the running segment is added on read. Once the total passes gameTimeLimit
 * it is clamped, and the hitlimit state blocks StartTimer until ResetTimer.
 */
using UnityEngine;

public class GameTimeKeeper : MonoBehaviour 
{	
	private static GameTimeKeeper instance;
	private static GameObject parentObject;

	private enum TimerState {reset = 0, running = 1, paused = 2, hitlimit = -1};
	private TimerState sessionTimerState;

	private float sessionTimeKeep = 0.0f;
	private float sessionTimeStart = 0.0f;
	private float gameTimeLimit = 3599.99f;
	

	
	
	
	
	/// <summary>
	/// Finds the object named "GameTimeKeeper", or creates it with the component when none exists.
	/// A found object without the component leaves instance null.
	/// </summary>
	public static GameTimeKeeper GetInstance()
	{
		if(!instance)
		{ 
			parentObject = GameObject.Find("GameTimeKeeper"); 
			if(parentObject != null)
			{
				instance = parentObject.GetComponent<GameTimeKeeper>();
			}
			else
			{
				parentObject = new GameObject("GameTimeKeeper"); 
				instance = parentObject.AddComponent<GameTimeKeeper>();
			}
		}    
		
		return instance;  
	}
	
	
	public void ResetTimer()
	{
		sessionTimerState = TimerState.reset;
		sessionTimeKeep = 0.0f;
		sessionTimeStart = 0.0f;
	}

	public void StartTimer()
	{
		// Calls while running or after hitting the limit are ignored, so a second start does not
		// move the segment start.
		if (sessionTimerState == TimerState.reset || sessionTimerState == TimerState.paused)
		{
			sessionTimerState = TimerState.running;
			sessionTimeStart = Time.realtimeSinceStartup;
		}
	}
	
	public void StopTimer()
	{
		if (sessionTimerState == TimerState.running)
		{
			sessionTimerState = TimerState.paused;
			// For example, starting at 10.0 and stopping at 12.5 adds 2.5 to the kept time.
			sessionTimeKeep += Time.realtimeSinceStartup - sessionTimeStart;

			if (sessionTimeKeep > gameTimeLimit)
			{
				sessionTimerState = TimerState.hitlimit;
				sessionTimeKeep = gameTimeLimit;
			}
		}
	}

    public bool IsStarted()
    {
        // Paused and hitlimit also count as started.
        if (sessionTimerState == TimerState.reset)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

	public float GetTimer(int decimals = 2)
	{
		float timeResult = sessionTimeKeep;
		
		if (sessionTimerState == TimerState.running)
		{
			timeResult += Time.realtimeSinceStartup - sessionTimeStart;
		}
		
		// This read can itself clamp the time and switch to hitlimit, fixing the value at
		// gameTimeLimit.
		if (timeResult > gameTimeLimit)
		{
			sessionTimerState = TimerState.hitlimit;
			sessionTimeKeep = gameTimeLimit;
			timeResult = gameTimeLimit;
		}

		timeResult = Utils.RoundFloat(timeResult, decimals);
		
		return timeResult;
	}

	public void GetTimer(out int minutes, out int seconds, out int hundreds)
	{
		// Uses the default 2 decimals before splitting.
		float timerValue = GetTimer();
		Utils.GetSplitedTime(timerValue, out minutes, out seconds, out hundreds);
	}

	public override string ToString()
	{
		int timeMinutes;
		int timeSeconds;
		int timeHundreds;
		
		GetTimer(out timeMinutes, out timeSeconds, out timeHundreds);
		
		// For example, 1 minute, 5 seconds and 7 hundredths give "01:05.07".
		return timeMinutes.ToString("00")+":"+timeSeconds.ToString("00")+"."+timeHundreds.ToString("00");
	}	
}
