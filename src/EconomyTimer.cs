/*
 * Counts down in UTC wall-clock time to a fixed end moment. While running, Update refreshes each
 * frame the remaining time as whole seconds, a long string and a short string. Callers set the
 * duration with Init, ResetTimer or AddTimer and then call StartTimer. When the end moment passes,
 * Update stops the timer and invokes OnTimerFinished.
 */
using UnityEngine;
using System;

public class EconomyTimer : MonoBehaviour {

	public delegate void TimerFinishedEvent();
	/// <summary>
	/// This is a public delegate field rather than an event, so assigning with = replaces any
	/// handler already attached.
	/// </summary>
	public TimerFinishedEvent OnTimerFinished;
	
	private DateTime startDate;
	private float timerDuration;
	private int timeRemainingInSeconds;
	private string timeRemainingAsString;
	private string timeRemainingAsStringShort;
	
	// the end point we have to reach before expiring
	private DateTime endDate;
	
	// is the timer running?
	private bool running;
	
	public void Init( float newTime )
	{
		this.startDate = DateTime.UtcNow;
		this.timerDuration = newTime;
		// The extra second means a duration of 60 puts the end 61 s away, so once seconds truncate
		// the first frames show 1m:00s.
		this.endDate = startDate.AddSeconds( timerDuration + 1.0f );
	}
	
	public void ResetTimer( float newTime )
	{
		// Stopping first lets StartTimer run again, since StartTimer ignores a call while running.
		StopTimer();
		
		this.startDate = DateTime.UtcNow;
		this.timerDuration = newTime;
		this.endDate = startDate.AddSeconds( timerDuration + 1.0f );
	}
	
	public void StartTimer()
	{
		if( running )
		{
			Debug.Log( "Timer running , call stop timer before starting new one!" );
			return;
		}
		
		// start the timer running
		running = true;
	}
	
	private void StopTimer()
	{
		running = false;
	}
	
	public string GetTimeRemaining()
	{
		return this.timeRemainingAsString;
	}
	
	public string GetTimeRemainingShortened()
	{
		return this.timeRemainingAsStringShort;
	}
	
	public int GetTimeRemainingInSeconds()
	{
		return this.timeRemainingInSeconds;
	}
	
	private void Update()
	{
		if( !running )
		{
			timeRemainingAsString = "0s";
			timeRemainingAsStringShort = "0m:00s";
			return;
		}
		
		DateTime currentTime = DateTime.UtcNow;
		
		int timeCompare = currentTime.CompareTo( endDate );
		
		// if the endTime has been reached or exceeded
		// then end the timer
		if( timeCompare >= 0 )
		{
			// Clearing running makes the finish callback fire on one frame only. Execution then
			// falls through, finds a negative difference and returns with zero strings.
			running = false;
			
			timeRemainingInSeconds = 0;
			timeRemainingAsString = "0s";
			timeRemainingAsStringShort = "0m:00s";
			
			if (OnTimerFinished != null) {
				OnTimerFinished();
			}
		}
		
		TimeSpan dateDiff = endDate - currentTime; 
		
		try
		{
			timeRemainingInSeconds = (int)(dateDiff.TotalSeconds);
			
			float totalMinutes = (float)dateDiff.TotalMinutes;
			if( totalMinutes < 0 )
			{
				timeRemainingAsString = "0s";
				timeRemainingAsStringShort = "0m:00s";
				
				return;
			}
		}
		catch( ArgumentOutOfRangeException e )
		{
			Debug.Log( e.Message );
			
			timeRemainingInSeconds = 0;
			timeRemainingAsString = "0s";
			timeRemainingAsStringShort = "0m:00s";
			
			return;
		}
		
		SetTimeRemainingString( dateDiff );
		SetTimeRemainingShortString( dateDiff );
	}
	
	private void SetTimeRemainingString( TimeSpan dateDiff )
	{
		try
		{
			// do the days first
			if( dateDiff.Days != 0 )
			{
				if( dateDiff.Days == 1 )
					timeRemainingAsString = dateDiff.Days.ToString() + " day";
				else
					timeRemainingAsString = dateDiff.Days.ToString() + " days"; 
			}
			else if( dateDiff.Hours != 0 )
			{
				// Hours are not padded; minutes and seconds are padded, so 1 h 5 min 7 s reads
				// 1h:05m:07s.
				timeRemainingAsString = dateDiff.Hours.ToString() + "h:" + dateDiff.Minutes.ToString("D2") + "m:" + dateDiff.Seconds.ToString("D2") + "s";
			}
			else if( dateDiff.Minutes != 0 )
			{
				timeRemainingAsString = dateDiff.Minutes.ToString() + "m:" + dateDiff.Seconds.ToString("D2") + "s";				
			}
			else
			{
				timeRemainingAsString = dateDiff.Seconds.ToString() + "s";
			}
		}
		catch( ArgumentOutOfRangeException e )
		{
			Debug.Log( e.Message );
			
			timeRemainingInSeconds = 0;
			timeRemainingAsString = string.Empty;
			
			return;
		}
	}
	
	private void SetTimeRemainingShortString( TimeSpan dateDiff )
	{
		try
		{
			// do the days first
			if( dateDiff.Days != 0 )
			{
				// The short form pads only seconds: 2 days 3 hours reads 2d:3h, and 1 h 5 min
				// reads 1h:5m.
				timeRemainingAsStringShort = dateDiff.Days.ToString() + "d:" + dateDiff.Hours.ToString() + "h";
			}
			else if( dateDiff.Hours != 0 )
			{
				timeRemainingAsStringShort = dateDiff.Hours.ToString() + "h:" + dateDiff.Minutes.ToString() + "m";
			}
			else 
			{
				// This covers everything under an hour, so 7 s reads 0m:07s.
				timeRemainingAsStringShort = dateDiff.Minutes.ToString() + "m:" + dateDiff.Seconds.ToString("D2") + "s";				
			}
		}
		catch( ArgumentOutOfRangeException e )
		{
			Debug.Log( e.Message );
			
			timeRemainingInSeconds = 0;
			timeRemainingAsStringShort = "0m:00s";
			
			return;
		}
	}
	
	public static EconomyTimer AddTimer( GameObject go, float duration )
	{
		if( go == null )
			return null;
		
		// Each call adds another component. The caller must still call StartTimer.
		EconomyTimer timer = go.AddComponent<EconomyTimer>();
		if( timer != null) 
			timer.ResetTimer( duration );
			
		return timer;
	}
}
