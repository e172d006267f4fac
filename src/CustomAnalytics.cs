/*
 * Sends gameplay analytics to Flurry through the Prime31 wrapper. Each Log method builds a
 * string-to-string parameter dictionary and passes it to LogEvent under an event name, often
 * "Level " plus the level padded to three digits. Counts are first bucketed by GetRoundedValues or
 * GetFloatRoundedValues using the static threshold tables, so each parameter takes only a few
 * distinct values. Init starts the session that later events are logged into. Several methods read
 * Economy's static totals at the moment they are called.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomAnalytics
{
	//Determines if logs will be enabled in runtime. ** Better not to use them in non debugging versions **
	private static bool enableLogs = false;

	public const string EventCategory_Game = "Game";
	public const string EventCategory_Menu = "Menu";
	public const string EventCategory_Help = "Help";



	#region API Key
	//Flurry API Key
	private static string apiKey = "YOUR_FLURRY_API_KEY";
	#endregion

	#region rounding values
	/// <summary>
	/// Each table lists (x = bound, y = step) pairs in ascending x. Values below the first bound
	/// round to multiples of its step; values between two bounds round in the upper bound's step,
	/// counted down from that bound; values at or above the last bound are clamped to it. With this
	/// table and three digits, 7 gives 007, 37 gives 035 and 120 gives 100.
	/// </summary>
	public static Vector2[] roundingValues_LivesSpentBetweenCheckpoints = new Vector2[] {
		new Vector2(15, 1),
		new Vector2(50, 5),
		new Vector2(100, 25)
	};

	public static Vector2[] roundingValues_PointsEarnedByAttempts = new Vector2[] {
		new Vector2(30, 1),
		new Vector2(100, 5),
		new Vector2(1000, 25)
	};

	public static Vector2[] roundingValues_LivesSpentToLevel = new Vector2[] {
		new Vector2(50, 1),
		new Vector2(500, 5),
		new Vector2(5000, 50),
		new Vector2(50000, 250),
		new Vector2(100000, 1000)
	};

	public static Vector2[] roundingValues_LivesPurchasedToLevel = new Vector2[] {
		new Vector2(1000, 5),
		new Vector2(10000, 50),
		new Vector2(50000, 500)
	};

	public static Vector2[] roundingValues_LivesRewardedToLevel = new Vector2[] {
		new Vector2(500, 5),
		new Vector2(10000, 50),
		new Vector2(100000, 500)
	};

	public static Vector2[] roundingValues_WildcardsSpentToLevel = new Vector2[] {
		new Vector2(100, 1),
		new Vector2(1000, 5),
		new Vector2(10000, 50)
	};

	public static Vector2[] roundingValues_TotalLives = new Vector2[] {
		new Vector2(100, 10),
		new Vector2(500, 50),
		new Vector2(2500, 250)
	};

	
	/// <summary>
	/// Used with GetFloatRoundedValues, so the steps are fractional: ratios under 2 round to 0.1,
	/// ratios between 2 and 4 round to 0.5, and anything from 4 up reports 4.0.
	/// </summary>
	public static Vector2[] roundingValues_LivesRewardedSpentRatio = new Vector2[] {
		new Vector2(2.0f, 0.1f),
		new Vector2(4.0f, 0.5f)
	};


	/// <summary>
	/// Shared by the lives-purchase and wildcard-purchase counts in LogPlayTimeTrigger; both cap at
	/// 80.
	/// </summary>
	public static Vector2[] roundingValues_LivesPurchases = new Vector2[] {
		new Vector2(10, 1),
		new Vector2(80, 5)
	};


	public static Vector2[] roundingValues_PointsEarned = new Vector2[] {
		new Vector2(30, 5),
		new Vector2(120, 10),
		new Vector2(300, 20)
	};

	/// <summary>
	/// Counts days since first run: exact below 10, steps of 5 up to 40, steps of 10 up to 120,
	/// capped there.
	/// </summary>
	public static Vector2[] roundingValues_ActualTimePassed = new Vector2[] {
		new Vector2(10, 1),
		new Vector2(40, 5),
		new Vector2(120, 10)
	};

	/// <summary>
	/// Shared by the started and achieved record logs, which tell their counts apart with a text
	/// suffix.
	/// </summary>
	public static Vector2[] roundingValues_recordAttempts = new Vector2[] {
		new Vector2(150, 1),
		new Vector2(1000, 25)
	};

	/// <summary>
	/// Used for the lives-available fields of both LogWildcardUse overloads and of
	/// LogRecordAttemptStarted.
	/// </summary>
	public static Vector2[] roundingValues_AdByLivesAvailable = new Vector2[] {
		new Vector2(100, 1),
		new Vector2(10000, 25)
	};

	public static Vector2[] roundingValues_WildcardsByWildcardsAvailable = new Vector2[] {
		new Vector2(100, 1),
		new Vector2(1000, 3)
	};

	public static Vector2[] roundingValues_WildcardUseByLivesSpent = new Vector2[] {
		new Vector2(200, 1),
		new Vector2(3000, 10)
	};

	/// <summary>
	/// Seconds: exact below 300, then steps of 10, and 1800 or more reports 1800.
	/// </summary>
	public static Vector2[] roundingValues_FinishTime = new Vector2[] {
		new Vector2(300, 1),
		new Vector2(1800, 10)
	};
	#endregion


	#region math

	//
	//Returns a string with the rounded value, according to the round values. To see the float rounded values, USE OTHER FUNCTION!!!
	//
	public static string GetRoundedValues(int value, Vector2[] roundingValues, int stringLength = 6) 
	{
		//If the value is 0 return immediatly
		try 
		{
			// Zero returns first, padded by the D format to stringLength digits, so a length of 6
			// gives 000000. D only pads, so longer numbers are never cut.
			if (value == 0)
				return value.ToString("D" + stringLength);
			
			float tempValue; 
			int roundedValue;
			
			
			//If there are no rounding values, return the value
			if (roundingValues == null || roundingValues.Length == 0) 
			{
				// A null or empty table turns off bucketing, so the exact value is sent, padded.
				return value.ToString("D" + stringLength);
			}
			
			
			//If the given value is greater or equal to the last rounding value
			if (value >= roundingValues[roundingValues.Length - 1].x) 
			{
				// Clamping: any value at or above the last bound reports that bound, e.g. 5000
				// lives spent per checkpoint reports 100.
				return ((int)roundingValues[roundingValues.Length - 1].x).ToString("D" + stringLength);
			}
			
			
			//If the number of rounding is only one round OR the value is lower than first position, assign the first position rounding precision
			if (roundingValues.Length == 1 || value < roundingValues[0].x) 
			{
				// Example with the finish-time table {(300,1),(1800,10)} and length 4: 125 is
				// below 300, so 125/1 rounds to 125 and the result is 0125.
				tempValue = (float)value;
				tempValue /= roundingValues[0].y;
				roundedValue = Mathf.RoundToInt(tempValue) * (int)roundingValues[0].y;
				return roundedValue.ToString("D" + stringLength);
			}
			
			
			//Else, search for the proper precision between the two ranges
			for (int i = roundingValues.Length - 2; i >= 0; i--) 
			{
				// Pairs are scanned from the top down, and only values strictly between two bounds
				// match. A value equal to an inner bound, such as 50 in the checkpoint table,
				// matches no range and falls through to the exact return.
				if (value > roundingValues[i].x && value < roundingValues[i+1].x) 
				{
					// Offsets are measured down from the upper bound, so results land on that
					// bound minus whole steps: 37 in the checkpoint table gives (37-50)/5 = -2.6,
					// which rounds to -3, and 50-15 = 35.
					tempValue = (float)value - roundingValues[i+1].x;
					tempValue /= roundingValues[i+1].y;
					// Mathf.RoundToInt rounds halves to the even integer: 45 in the points table
					// gives (45-120)/10 = -7.5, which rounds to -8, so the result is 120-80 = 40.
					roundedValue = (int)roundingValues[i+1].x + Mathf.RoundToInt(tempValue) * (int)roundingValues[i+1].y;
					return roundedValue.ToString("D" + stringLength);
				}
			}
			
			// Reached only when the value equals an inner bound.
			return value.ToString("D" + stringLength);
		}
		catch (System.Exception exc) 
		{
			// Any exception is logged and gives an empty string, which the callers join into their
			// parameter text unchanged.
			Debug.Log("GetRoundedValues failed for '" + value + "' : " + exc.Message);
			return string.Empty;
		}
	}

	//
	//Returns a string with the rounded value, according to the round values. As the decialPoints increase, the value decreases!!
	//
	public static string GetFloatRoundedValues(float value, Vector2[] roundingValues, int decimalPoints = 1) 
	{
		//If the value is 0 return immediatly
		try 
		{
			// Same bucketing as GetRoundedValues, but the result is a fixed-point string with
			// decimalPoints decimals from the F format, so 1.234 with one decimal reads 1.2.
			if (value == 0f)
				return value.ToString("F" + decimalPoints);
			
			float tempValue; 
			float roundedValue;
			
			
			//If there are no rounding values, return the value
			if (roundingValues == null || roundingValues.Length == 0) 
			{
				return value.ToString("F" + decimalPoints);
			}
			
			
			//If the given value is greater or equal to the last rounding value
			if (value >= roundingValues[roundingValues.Length - 1].x) 
			{
				// With the ratio table, the value 100 that LogPlayTimeTrigger uses when nothing
				// was spent reports 4.0.
				return roundingValues[roundingValues.Length - 1].x.ToString("F" + decimalPoints);
			}
			
			
			//If the number of rounding is only one round OR the value is lower than first position, assign the first position rounding precision
			if (roundingValues.Length == 1 || value < roundingValues[0].x) 
			{
				tempValue = value;
				tempValue /= roundingValues[0].y;
				// Float steps carry binary error (12 * 0.1f is slightly above 1.2), which the F
				// format hides by rounding the printed digits.
				roundedValue = Mathf.RoundToInt(tempValue) * roundingValues[0].y;
				return roundedValue.ToString("F" + decimalPoints);
			}
			
			
			//Else, search for the proper precision between the two ranges
			for (int i = roundingValues.Length - 2; i >= 0; i--) 
			{
				if (value > roundingValues[i].x && value < roundingValues[i+1].x) 
				{
					// Example: a ratio of 3.3 gives (3.3-4)/0.5 = -1.4, which rounds to -1, so the
					// result is 4 - 0.5 = 3.5.
					tempValue = value - roundingValues[i+1].x;
					tempValue /= roundingValues[i+1].y;
					roundedValue = roundingValues[i+1].x + Mathf.RoundToInt(tempValue) * roundingValues[i+1].y;
					return roundedValue.ToString("F" + decimalPoints);
				}
			}
			
			// Reached for values equal to an inner bound, and for NaN, which fails every
			// comparison and prints as NaN.
			return value.ToString("F" + decimalPoints);
		}
		catch (System.Exception exc) 
		{
			Debug.Log(exc.Message);
			return string.Empty;
		}
	}
	#endregion

	#region Custom events
	
	//
	//Init flurry
	//
	public static void Init() 
	{
		// Starts the Flurry session with the API key above; the Log methods below assume this has
		// already run.
		Prime31.FlurryAnalytics.startSession(apiKey, false);
	}


	//
	//Number of lives spent between checkpoints
	//
	public static void LogLivesSpentBetweenCheckpoints(int levelNumber, int fromCheckPointNumber, int toCheckPointNumber, int livesSpent) 
	{
		string startingEventName = "Level " + levelNumber.ToString("D3");
		Dictionary<string, string> dict = new Dictionary<string, string>();
		// The value joins both checkpoints and the bucketed count: checkpoints 2 and 3 with 37
		// lives spent give 02-03:035.
		dict.Add("Lives Spent between Checkpoints", fromCheckPointNumber.ToString("D2") + "-" + toCheckPointNumber.ToString("D2") + ":" + GetRoundedValues(livesSpent, roundingValues_LivesSpentBetweenCheckpoints, 3));
		LogEvent(startingEventName, dict);
	}


	//
	//Number of lives spent between a checkpoint and the level end
	//
	public static void LogLivesSpentCheckpointToExit(int levelNumber, int checkPointNumber, int livesSpent) 
	{
		string startingEventName = "Level " + levelNumber.ToString("D3");
		Dictionary<string, string> dict = new Dictionary<string, string>();
		// Uses the same table as between checkpoints but pads to four digits: checkpoint 4 with
		// 120 lives gives 04:0100.
		dict.Add("Lives Spent - Checkpoint to Exit", checkPointNumber.ToString("D2") + ":" + GetRoundedValues(livesSpent, roundingValues_LivesSpentBetweenCheckpoints, 4));
		LogEvent(startingEventName, dict);
	}


	//
	//Points earned by given number of attempts per level
	//
	public static void LogPointsEarnedByAttempts(int levelNumber, int points, int numberOfTries) 
	{
		string startingEventName = "Level " + levelNumber.ToString("D3");
		Dictionary<string, string> dict = new Dictionary<string, string>();
		// The points value is sent exactly; only the number of tries is bucketed, so 3 points
		// after 47 tries gives 3:0045.
		dict.Add("Points Earned by Attemps", points.ToString() + ":" + GetRoundedValues(numberOfTries, roundingValues_PointsEarnedByAttempts, 4));
		LogEvent(startingEventName, dict);
	}


	//
	// Number of resources spent/purchased/rewarded to get to the level
	//
	public static void LogFirstLevelPlay(int levelNumber)
	{
		string startingEventName = "Level " + levelNumber.ToString("D3");
		Dictionary<string, string> dict = new Dictionary<string, string>();

		// Reads Economy's running totals as they stand at the time of the call, so the values
		// reflect everything spent, bought and rewarded up to that moment.
		dict.Add("Lives Spent to Level", GetRoundedValues(Economy.totalLivesSpent, roundingValues_LivesSpentToLevel, 6));
		dict.Add("Lives Purchased to Level", GetRoundedValues(Economy.totalLivesPurchased, roundingValues_LivesPurchasedToLevel, 6));
		dict.Add("Lives Rewarded to Level", GetRoundedValues(Economy.totalLivesRewarded, roundingValues_LivesRewardedToLevel, 6));

		dict.Add("Wildcards Spent to Level", GetRoundedValues(Economy.totalWildcardsSpent, roundingValues_WildcardsSpentToLevel, 6));
		// A null table turns off bucketing, so wildcards purchased and rewarded are sent exactly,
		// padded to six digits.
		dict.Add("Wildcards Purchased to Level", GetRoundedValues(Economy.totalWildcardsPurchased, null, 6));
		dict.Add("Wildcards Rewarded to Level", GetRoundedValues(Economy.totalWildcardsRewarded, null, 6));

		LogEvent(startingEventName, dict);
	}

	//
	//Wildcards / Number of lives available per Level
	//
	public static void LogWildcardUse(int levelNumber) 
	{
		// This overload reads Economy.lives and Economy.livesSpentPerWildcard itself; the overload
		// below takes the same two counts as arguments and sends an identical event. The level
		// goes into the Per level parameter instead of the event name.
		string startingEventName = "Level " + levelNumber.ToString("D3");
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("Per level", startingEventName);
		dict.Add("By lives available", GetRoundedValues(Economy.lives, roundingValues_AdByLivesAvailable, 4));
		dict.Add("By lives spent", GetRoundedValues(Economy.livesSpentPerWildcard, roundingValues_WildcardUseByLivesSpent, 4));
		LogEvent("Wildcard Use", dict);

		
	}

	//
	//Wildcards / Number of lives available per Level
	//
	public static void LogWildcardUse(int levelNumber, int availableLives, int spentLives) 
	{
		string startingEventName = "Level " + levelNumber.ToString("D3");
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("Per level", startingEventName);
		dict.Add("By lives available", GetRoundedValues(availableLives, roundingValues_AdByLivesAvailable, 4));
		dict.Add("By lives spent", GetRoundedValues(spentLives, roundingValues_WildcardUseByLivesSpent, 4));
		LogEvent("Wildcard Use", dict);
	}



	//
	//Number of record attempts started and archived
	//
	public static void LogRecordAttemptStarted(int levelNumber, int livesAvailable, int attemptsStarted) 
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("By Level", levelNumber.ToString("D3") + " - Started");
		dict.Add("Started by Lives Available", GetRoundedValues(livesAvailable, roundingValues_AdByLivesAvailable, 4));
		// The " - Started" suffix, and " - Achieved" below, keep the two counts apart under the
		// shared Count By Users parameter of the Record event.
		dict.Add("Count By Users", GetRoundedValues(attemptsStarted, roundingValues_recordAttempts, 3) + " - Started");
		LogEvent("Record", dict);
	}

	public static void LogRecordAttemptAchieved(int levelNumber, int atemptsCount, int attemptsAchieved) 
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("By Level", levelNumber.ToString("D3") + " - Achieved");
		// The number of attempts to achieve a record is sent exactly, without bucketing.
		dict.Add("Achieved by Attempts", atemptsCount.ToString());
		dict.Add("Count By Users", GetRoundedValues(attemptsAchieved, roundingValues_recordAttempts, 3) + " - Achieved");
		LogEvent("Record", dict);
	}


	//
	//Triggered on X playtime
	//
	public static void LogPlayTimeTrigger(string playTimeFormatted, int livesRewardedPerPlayTime, int livesSpentPerPlayTime, int totalLivesRewarded, int totalLivesSpent, int totalLivesPurchases, int totalWildcardsPurchases, bool removeAdsPurchased, bool unlockArenasPurchased, int points, int daysSinceFirstRun) 
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();



		// With zero lives spent, the ratio is set to 100 instead of dividing, and the table clamps
		// it to 4.0. Otherwise 12 rewarded over 5 spent gives 2.4, then (2.4-4)/0.5 = -3.2, which
		// rounds to -3, so the result is 2.5.
		float livesRewardedSpentPerPlaytimeRatio = 100;
		if (livesSpentPerPlayTime != 0) 
		{
			livesRewardedSpentPerPlaytimeRatio = (float)livesRewardedPerPlayTime / (float)livesSpentPerPlayTime;
		}
		dict.Add("Lives - Rewarded / Spent Ratio", playTimeFormatted + ":" + GetFloatRoundedValues(livesRewardedSpentPerPlaytimeRatio, roundingValues_LivesRewardedSpentRatio, 1));


		float totalLivesRewardedSpentRatio = 100;
		if (totalLivesSpent != 0) 
		{
			totalLivesRewardedSpentRatio = (float)totalLivesRewarded / (float)totalLivesSpent;
		}
		dict.Add("Total Lives - Rewarded / Spent Ratio", playTimeFormatted + ":" + GetFloatRoundedValues(totalLivesRewardedSpentRatio, roundingValues_LivesRewardedSpentRatio, 1));

        dict.Add("Total Lives Spent", playTimeFormatted + ":" + GetRoundedValues(totalLivesSpent, roundingValues_TotalLives, 4));
		dict.Add("Total Lives Rewarded", playTimeFormatted + ":" + GetRoundedValues(totalLivesRewarded, roundingValues_TotalLives, 4));
		// Level Reached is not bucketed: the highest finished level from Economy is padded to
		// three digits by the "000" format.
		dict.Add("Level Reached", playTimeFormatted + ":" + Economy.GetHighestFinishedLevel(true).ToString("000"));
		dict.Add("Lives Purchases", playTimeFormatted + ":" + GetRoundedValues(totalLivesPurchases, roundingValues_LivesPurchases, 2));
		// Reuses the lives-purchase table at two digits, so 85 wildcard purchases report 80.
		dict.Add("Wildcards Purchases", playTimeFormatted + ":" + GetRoundedValues(totalWildcardsPurchases, roundingValues_LivesPurchases, 2));
		dict.Add("Points Earned", playTimeFormatted + ":" + GetRoundedValues(points, roundingValues_PointsEarned, 3));
		dict.Add("Actual Time Passed", playTimeFormatted + ":" + GetRoundedValues(daysSinceFirstRun, roundingValues_ActualTimePassed, 3));


		LogEvent("Play Time", dict);
	}


	//
	//Level finish time
	//
	public static void LogFinishTime(int levelNumber, float levelTimeInSeconds) 
	{
		string startingEventName = "Level " + levelNumber.ToString("D3");
		Dictionary<string, string> dict = new Dictionary<string, string>();
		// Seconds are first rounded to a whole number (halves go to even, so 90.5 gives 90) and
		// then bucketed: 1234 gives (1234-1800)/10 = -56.6, which rounds to -57, so the result is
		// 1230.
		dict.Add("Finish Time", GetRoundedValues(Mathf.RoundToInt(levelTimeInSeconds), roundingValues_FinishTime, 4));
		LogEvent(startingEventName, dict);
	}

	
#region In app purchase by play time
	public static void LogIAPByPlayTime(IAPManager.ProductIds pType, string playTimeFormatted) 
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();

		string productTypeString = string.Empty;
		// A ProductIds value without a case here leaves productTypeString empty, giving a
		// parameter value like "12:30:" with nothing after the colon.
		switch (pType) 
		{
			case IAPManager.ProductIds.LivesPack1:
				productTypeString = "spheres pack 1";
				break;
			case IAPManager.ProductIds.LivesPack2:
				productTypeString = "spheres pack 2";
				break;
			case IAPManager.ProductIds.LivesPack3:
				productTypeString = "spheres pack 3";
				break;

			
			case IAPManager.ProductIds.WildcardsPack1:
				productTypeString = "wildcards pack 1";
				break;
			case IAPManager.ProductIds.WildcardsPack2:
				productTypeString = "wildcards pack 2";
				break;
			case IAPManager.ProductIds.WildcardsPack3:
				productTypeString = "wildcards pack 3";
				break;

			
			case IAPManager.ProductIds.RemoveAds:	
				productTypeString = "remove ads";
				break;
			case IAPManager.ProductIds.Unlock:
				productTypeString = "unlock all";
				break;
		}


		dict.Add("Purchase by Play Time", playTimeFormatted + ":" + productTypeString);
		LogEvent("In-App Purchase", dict);
	}
#endregion	
	

	public static void LogNotificationsEvent(string parameterName, string parameterValue) 
	{
		// A null name or value drops the event silently; nothing reaches Flurry.
		if (parameterName == null)
			return;

		if (parameterValue == null)
			return;

		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add(parameterName, parameterValue);
		LogEvent("Notifications", dict);
	}	

    public static void LogUIEvent(string parameterName, string parameterValue) 
    {
        if (parameterName == null)
            return;

        if (parameterValue == null)
            return;

        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(parameterName, parameterValue);
        LogEvent("UI", dict);
    }
	#endregion
	

	#region Hooks
	/// <summary>
	/// Every Log method ends here. The trailing false tells Flurry the event is not timed. When
	/// enableLogs is set, the name and parameters are also written to the Unity log first.
	/// </summary>
	private static void LogEvent(string eventName, Dictionary<string, string> dict) 
	{
		if (enableLogs) 
		{
			Debug.Log("Logging event " + eventName + " with params");
			Prime31.Utils.logObject(dict);
		}

		// Without a dictionary, the overload with no parameters is used, so the event is still
		// recorded by name.
		if (dict != null) 
		{
			Prime31.FlurryAnalytics.logEvent(eventName, dict, false);
		}
		else 
		{
			Prime31.FlurryAnalytics.logEvent(eventName, false);
		}
	}

	/// <summary>
	/// Begins a timed Flurry event; EndTimedEvent must later be called with the same eventName to
	/// close it.
	/// </summary>
	private static void StartTimedEvent(string eventName, Dictionary<string, string> dict) 
	{
		if (enableLogs) 
		{
			Debug.Log("Starting event " + eventName + " with params");
			Prime31.Utils.logObject(dict);
		}

		if (dict != null) 
		{
			Prime31.FlurryAnalytics.logEvent(eventName, dict, true);
		}
		else 
		{
			Prime31.FlurryAnalytics.logEvent(eventName, true);
		}
	}

	private static void EndTimedEvent(string eventName, Dictionary<string, string> dict) 
	{
		if (enableLogs) 
		{
			Debug.Log("Ending event " + eventName + " with params");
			Prime31.Utils.logObject(dict);
		}

		if (dict != null) 
		{
			// Parameters given here are sent along when the timed event is closed.
			Prime31.FlurryAnalytics.endTimedEvent(eventName, dict);
		}
		else 
		{
			Prime31.FlurryAnalytics.endTimedEvent(eventName);
		}
	}
	#endregion
}
