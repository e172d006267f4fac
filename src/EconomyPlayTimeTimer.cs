using UnityEngine;

public class EconomyPlayTimeTimer : MonoBehaviour {

	public delegate void PlayTimeTriggerEventHandler(string newTimeTrigger);
	public event PlayTimeTriggerEventHandler PlayTimeTriggerEvent;
	
	public static string[] playTimeTriggerValues = new string[] { "m00","m05","m10","m15","m30","m45","m60","m90","h02","h03","h04","h05","h07","h10","h15","h20","h30","h45","h60","h80","h99" };
	
	private int frameCount;
	// count of frames to skip
	private int frameResetCounter = 60;
	private bool running;
	private float totalPlayTime;
	private string lastTimeTrigger;
	private float lastTime;
	
	public static int GetTimeInSecondsForTriggerValue(string triggerValue)
	{
		if( triggerValue == null || triggerValue == string.Empty )
			return 0;
		
		// will start with an "m" or and "h"
		char firstChar = triggerValue[0];
		int multiplier = 0;
		
		// multipler for seconds
		switch( firstChar )
		{
		case 'm':
			multiplier = 60;
			break;
			
		case 'h':
			multiplier = 3600;
			break;
		}
		
		// get the number value at the end of the trigger value
		int numberValue = 0;
		int.TryParse( triggerValue.Substring( 1 ), out numberValue );
		
		// return the number of seconds for this trigger
		return multiplier*numberValue;
	}
	
	public static string GetPlayTimeFormatted( int playTimeInSeconds )
	{
		for( int i = 1; i < playTimeTriggerValues.Length; i++ )
		{
			if( playTimeInSeconds >= GetTimeInSecondsForTriggerValue( playTimeTriggerValues[i-1] ) && playTimeInSeconds < GetTimeInSecondsForTriggerValue( playTimeTriggerValues[i] ) )
				return playTimeTriggerValues[i-1];
		}
		
		return playTimeTriggerValues[playTimeTriggerValues.Length-1];
	}
	
	private void FirePlayTimeTriggerEvent( string newTimeTrigger )
	{
		if( PlayTimeTriggerEvent != null )
			PlayTimeTriggerEvent( newTimeTrigger );
	}
	
	private void Update()
	{
		if( !running )
			return;
		
		if( ( ++frameCount ) < frameResetCounter )
			return;
		
		// reset
		frameCount = 0;
		
		// have we exceeded any play trigger values?
		
		// add the time passed since the last check, to the playtime
		float timeDelta = Time.realtimeSinceStartup - lastTime;
		totalPlayTime += timeDelta;
		
		// reset the last time
		lastTime = Time.realtimeSinceStartup;
		
		// check the play time trigger
		CheckTrigger();
	}
	
	public void Init( int tPlayTime )
	{
		totalPlayTime = tPlayTime;
		lastTimeTrigger = GetPlayTimeFormatted( tPlayTime );
	}
	
	public void StartTimer()
	{
		Debug.Log( "Starting play time timer!" );

		// set up the time
		lastTime = Time.realtimeSinceStartup;
		
		// start the timer
		running = true;
	}
	
	public void PauseTimer()
	{
		running = false;
		
		// add the time passed since the last check, to the playtime
		float timeDelta = Time.realtimeSinceStartup - lastTime;
		totalPlayTime += timeDelta;
		
		// reset the last time
		lastTime = Time.realtimeSinceStartup;

		Debug.Log( "Pausing play time timer! " + totalPlayTime );
	
		// check the trigger last - incase this pushed the play time over the limit!
		CheckTrigger();
	}
	
	private void CheckTrigger()
	{
		// can't go any higher than the limit!
		if( lastTimeTrigger == playTimeTriggerValues[playTimeTriggerValues.Length-1] )
			return;
		
		if( lastTimeTrigger != string.Empty )
		{
			int index = 0;
			for( index = 0; index < playTimeTriggerValues.Length; index++ )
			{
				if( playTimeTriggerValues[index] == lastTimeTrigger )
					break;
			}
			
			int nextTriggerValue = GetTimeInSecondsForTriggerValue( playTimeTriggerValues[index+1] );
			if( nextTriggerValue == 0 )
				return;
			
			if( totalPlayTime > nextTriggerValue ) 
			{
				lastTimeTrigger = playTimeTriggerValues[index+1];
				FirePlayTimeTriggerEvent( playTimeTriggerValues[index+1] );
			}
		}
	}
	
	public int GetTotalPlayTime()
	{
		return Mathf.RoundToInt( totalPlayTime );
	}
	
	public int GetTotalPlayTimeInMinutes()
	{
		return Mathf.RoundToInt( totalPlayTime / 60.0f );
	}
	
	public string GetLastTimeTrigger()
	{
		return this.lastTimeTrigger;
	}
}
