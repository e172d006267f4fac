/*
 * Holds one dated set of economy values (per-level time lists, ad location settings, notification
 * settings, product price strings and a lives count) and moves it between a JSON string, UserPrefs
 * keys and other instances. LoadJson needs every JSON section and stops at the first one that is
 * missing or malformed. LoadFromPlayerPrefs fills each gap from the defaults kept in
 * EconomySettings, AdManager, NotificationsManager and IAPManager. Overwrite merges in another
 * instance only when its date is later. Every UserPrefs key is built as prefix + section key +
 * enum name + field suffix, so instances with different prefixes keep separate keys.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Prime31;
using UnityEngine;

public class EconomyVariableSettings
{
	/// <summary>
	/// Separates a level number from its times in the stored level-times string; the times
	/// themselves are joined with ','.
	/// </summary>
	const char valueSeperator = ';';
	/// <summary>
	/// Separates levels in the stored string; for example levels 1 and 2 encode as
	/// "1;30,45,60|2;40,50".
	/// </summary>
	const char arraySeperator = '|';

	/// <summary>
	/// Acts as the version stamp of the whole set: Overwrite accepts only a strictly later date,
	/// and a default DateTime read back from UserPrefs lets LoadFromPlayerPrefs refuse to load when
	/// defaults are not wanted.
	/// </summary>
	public DateTime date;

	/// <summary>
	/// Keyed by 1-based level number; each list holds that level's time values.
	/// </summary>
	public Dictionary<int, List<float>> levelTimes;
	public Dictionary<AdManager.AdLocationName, AdManager.AdLocation> adLocations;
	public Dictionary<NotificationsManager.NotificationName, NotificationsManager.Notification> notifications;
	public Dictionary<IAPManager.ProductIds, string> productPrices;
	public int livesForRecord;

	/// <summary>
	/// Prepended to every UserPrefs key read, written or deleted by this instance.
	/// </summary>
	string prefix = string.Empty;

	string datePPKey = "date_";
	string levelTimesPPKey = "levelTimes_";
	string adLocationsPPKey = "adLocations_";
	/// <summary>
	/// These suffixes name both the UserPrefs keys of an ad location and the fields of each
	/// ad-location object in the JSON.
	/// </summary>
	string adLocationsNamePPKey = "_name";
	string adLocationEnabledPPKey = "_enabled";
	string adLocationCooldownPPKey = "_cooldown";
	string adLocationDelayPPKey = "_delay";
	string adLocationTypePPKey = "_type";
	/// <summary>
	/// Stored only in UserPrefs; ad locations parsed from JSON always start with a default DateTime
	/// here.
	/// </summary>
	string adLocationLastDateShownPPKey = "_lastDate";

	string notificationsPPKey = "notifications_";
	string notificationsNameJSONKey = "_name";
	string notificationsCooldownsJSONKey = "_cooldowns";
	string notificationsDailyLimitJSONKey = "_dailyLimit";
	string notificationsRewardJSONKey = "_reward";

	string productPriceKeyPrefix = "productPrices_";
	/// <summary>
	/// Holds the same text as livesForRecordJSONKey; one is used for UserPrefs and the other for
	/// JSON.
	/// </summary>
	string livesForRecordPPKey = "livesForRecord";
	string livesForRecordJSONKey = "livesForRecord";

	public EconomyVariableSettings()
	{

	}

	public EconomyVariableSettings(string keyPrefix)
	{
		prefix = keyPrefix;
	}

	/// <summary>
	/// Clears the date and the four dictionaries; livesForRecord keeps its current value.
	/// </summary>
	public void Reset()
	{
		date = new DateTime();

		levelTimes = null;
		adLocations = null;
		productPrices = null;
		notifications = null;
	}

	#region Json

	public string ToJson()
	{
		// The result is also written to Debug.Log on every call.
		string json = Json.encode(this);
		Debug.Log("ToJson:\n" + json);
		return json;
	}

	/// <summary>
	/// Reads the sections in this order: date, level times, ad locations, notifications, lives. It
	/// returns false at the first missing or bad section, so sections read before the failure keep
	/// their new values. Product prices are not read from JSON.
	/// </summary>
	public bool LoadJson(string encodedJson, bool log = false)
	{
		// Cleared first so that a failed load cannot leave the old date or old level times in
		// place.
		date = new DateTime();
		levelTimes = null;

		var dict = Json.decode(encodedJson);

		if (dict == null)
		{
			if (log)
				Debug.Log("Failed decoding json!");
			return false;
		}

		var dict2 = dict as Dictionary<string, object>;
		if (dict2 == null)
		{
			if (log)
				Debug.Log("json response is null!");
			return false;
		}

		if (dict2.ContainsKey(datePPKey))
		{
			// The value is cast to string, so the date must be a JSON string that
			// DateTime.TryParse accepts.
			if (!DateTime.TryParse((string)dict2[datePPKey], out date))
			{
				if (log)
					Debug.Log("Could not parse date");
				return false;
			}
		}
		else
		{
			if (log)
				Debug.Log("Could not parse date");
			return false;
		}

		if (log)
		{
			Debug.Log("Decoding " + levelTimesPPKey);
		}
		if (!dict2.ContainsKey(levelTimesPPKey))
		{
			if (log)
				Debug.Log("Could not load " + levelTimesPPKey);
			return false;
		}
		var levelTimesObj = dict2[levelTimesPPKey];
		var levelTimesDict = levelTimesObj as Dictionary<string, object>;
		if (levelTimesDict == null)
		{
			if (log)
				Debug.Log("Could not load " + levelTimesPPKey);
			return false;
		}

		// Seeds every level from 1 to Globals.levelsCount with copies of the default times, so
		// levels the JSON omits keep their defaults. For example, {"3":[20,30,40]} replaces only
		// level 3.
		levelTimes = new Dictionary<int, List<float>>();
		for (int i = 1; i <= Globals.levelsCount; i++)
		{
			levelTimes[i] = new List<float>();

			foreach (var item in EconomySettings.timesForLevel[i])
			{
				levelTimes[i].Add(item);
			}
		}

		foreach (var item in levelTimesDict) {
			// JSON object keys are level numbers written as strings.
			int levelNumber = int.Parse(item.Key);
			var timeValues = item.Value as List<object>;

			var times = new List<float>();
			foreach (var timeValue in timeValues)
			{
				// Each value goes through ToString and float.Parse, so both integer and fractional
				// JSON numbers are accepted.
				times.Add(float.Parse(timeValue.ToString()));
			}
			if (times == null)
			{
				if (log)
					Debug.Log("no level times for " + levelNumber);
				return false;
			}

			// Replaces the whole list for that level; a level number outside the seeded range is
			// added as a new entry.
			levelTimes[levelNumber] = times;
		}

		if (log)
		{
			Debug.Log("Decoding " + adLocationsPPKey);
		}
		if (!dict2.ContainsKey(adLocationsPPKey))
		{
			if (log)
				Debug.Log("Could not load " + adLocationsPPKey);
			return false;
		}
		var adLocationsObj = dict2[adLocationsPPKey];
		// The out argument is the adLocations field itself, so a failed parse leaves that field
		// null.
		if (!TryParseAdLocations(adLocationsObj, out adLocations, log))
		{
			if (log)
				Debug.Log("Could not parse " + adLocationsPPKey);
			return false;
		}

		if (log)
		{
			Debug.Log("Decoding " + notificationsPPKey);
		}
		if (!dict2.ContainsKey(notificationsPPKey))
		{
			if (log)
				Debug.Log("Could not load " + notificationsPPKey);
			return false;
		}
		var notificationsObj = dict2[notificationsPPKey];
		if (!TryParseNotifications(notificationsObj, out notifications, log))
		{
			if (log)
				Debug.Log("Could not parse " + notificationsPPKey);
			return false;
		}

		if (log)
		{
			Debug.Log("Decoding " + livesForRecordJSONKey);
		}
		if (!dict2.ContainsKey(livesForRecordJSONKey))
		{
			if (log)
				Debug.Log("Could not load " + livesForRecordJSONKey);
			return false;
		}
		var livesForRecordObj = dict2[livesForRecordJSONKey];
		// The value goes through ToString before int.TryParse, so it may be a JSON number or a
		// numeric string.
		if (!int.TryParse(livesForRecordObj.ToString(), out livesForRecord))
		{
			if (log)
				Debug.Log("Could not parse " + livesForRecordJSONKey);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns null instead of a partly filled instance when any section fails to load.
	/// </summary>
	public static EconomyVariableSettings LoadFromJson(string keyPrefix, string encodedJson, bool log = false)
	{
		var evs = new EconomyVariableSettings(keyPrefix);
		if (evs.LoadJson(encodedJson, log))
		{
			return evs;
		}
		return null;
	}

	#endregion

	/// <summary>
	/// Merges only when newSettings is a different instance with a strictly later date; equal dates
	/// return false. Level times and prices are copied into new dictionaries that share the same
	/// value objects. Ad locations and notifications are merged by key, and local keys missing from
	/// newSettings stay. The lives count is always taken.
	/// </summary>
	public bool Overwrite(EconomyVariableSettings newSettings)
	{
		if (newSettings == null || this == newSettings)
			return false;

		int dateCompare = date.CompareTo(newSettings.date);
		if (dateCompare >= 0)
			return false;

		date = newSettings.date;
		if (newSettings.levelTimes != null)
			levelTimes = new Dictionary<int, List<float>>(newSettings.levelTimes);
		if (newSettings.productPrices != null)
			productPrices = new Dictionary<IAPManager.ProductIds, string>(newSettings.productPrices);
		if (newSettings.adLocations != null)
		{
			if (adLocations == null)
				adLocations = new Dictionary<AdManager.AdLocationName, AdManager.AdLocation>();

			foreach (var item in newSettings.adLocations)
			{
				if (adLocations.ContainsKey(item.Key))
				{
					// Takes the incoming configuration but keeps this instance's lastDateShown,
					// because JSON-parsed locations carry only a default date.
					adLocations[item.Key] = new AdManager.AdLocation(
						item.Value.enabled,
						item.Value.cooldown,
						item.Value.appFocusDelay,
						item.Value.type,
						adLocations[item.Key].lastDateShown
					);
				}
				else
				{
					adLocations.Add(item.Key, item.Value);
				}
			}
		}
		if (newSettings.notifications != null)
		{
			if (notifications == null)
				notifications = new Dictionary<NotificationsManager.NotificationName, NotificationsManager.Notification>();

			foreach (var item in newSettings.notifications)
			{
				if (notifications.ContainsKey(item.Key))
				{
					// Existing notifications are updated through Notification.Overwrite rather
					// than replaced.
					notifications[item.Key].Overwrite(item.Value);
				}
				else
				{
					notifications.Add(item.Key, item.Value);
				}
			}
		}

		livesForRecord = newSettings.livesForRecord;

		return true;
	}

	#region Load/Save/Delete from PlayerPrefs

	/// <summary>
	/// If the stored date equals default DateTime and useDefaults is false, it returns false and
	/// leaves every other field untouched. Otherwise it loads each section, filling gaps with
	/// defaults, and returns true.
	/// </summary>
	public bool LoadFromPlayerPrefs(bool useDefaults = true)
	{
		var ppKey = prefix + datePPKey;
		date = UserPrefs.getDate(ppKey);

		if (date == new DateTime() && !useDefaults)
			return false;

		LoadLevelTimes_CustomEncoding();
		LoadProductPrices();
		LoadAdLocations();
		LoadNotifications();

		ppKey = prefix + livesForRecordPPKey;
		livesForRecord = UserPrefs.getInt(ppKey, EconomySettings.livesForRecord);

		return true;
	}

	/// <summary>
	/// Parses the single encoded string written by SaveLevelTimes_CustomEncoding. Entries are added
	/// with Add, so levelTimes must not already contain these level numbers.
	/// </summary>
	void LoadLevelTimes_CustomEncoding()
	{
		var key = prefix + levelTimesPPKey;
		var levelTimesString = UserPrefs.getString(key);

		if (levelTimes == null)
			levelTimes = new Dictionary<int, List<float>>();

		int levelsCount = Globals.levelsCount;
		int timesCountForEachLevel = EconomySettings.timesCountForEachLevel;

		// With nothing stored, each level from 1 to levelsCount gets the first
		// timesCountForEachLevel default values.
		if (levelTimesString == null || levelTimesString == string.Empty || levelTimesString == string.Empty)
		{
			for (int i = 0; i < levelsCount; i++)
			{
				var times = new List<float>();
				for (int j = 0; j < timesCountForEachLevel; j++)
				{
					times.Add(EconomySettings.timesForLevel[i + 1][j]);
				}
				levelTimes.Add(i + 1, times);
			}
		}
		else
		{
			string[] levels = levelTimesString.Split(arraySeperator);

			if (levels != null && levels.Length > 0)
			{
				for (int i = 0; i < levels.Length; i++)
				{
					string[] keyArr = levels[i].Split(valueSeperator);

					// Segments that do not split into exactly a level number and a times part are
					// skipped.
					if (keyArr != null && keyArr.Length == 2)
					{
						var levelNumber = int.Parse(keyArr[0]);

						var times = new List<float>();
						string[] timesArr = keyArr[1].Split(',');
						for (int j = 0; j < timesArr.Length; j++)
						{
							times.Add(float.Parse(timesArr[j]));
						}

						levelTimes.Add(levelNumber, times);
					}
				}

				// Assumes the stored levels were 1 to levels.Length. Any later levels get
				// defaults; for example, with 10 levels and 7 stored segments, levels 8 to 10 are
				// filled in.
				for (int i = levels.Length; i < Globals.levelsCount; i++)
				{
					var times = new List<float>();
					for (int j = 0; j < timesCountForEachLevel; j++)
					{
						times.Add(EconomySettings.timesForLevel[i + 1][j]);
					}
					levelTimes.Add(i + 1, times);
				}
			}
		}
	}

	/// <summary>
	/// Every ProductIds value except None gets a price. After an application version change the
	/// stored price is ignored in favour of the English default; otherwise the stored price is
	/// used, with that default as fallback.
	/// </summary>
	void LoadProductPrices()
	{
		var ppKey = string.Empty;
		var defPrice = string.Empty;
		productPrices = new Dictionary<IAPManager.ProductIds, string>();
		foreach (IAPManager.ProductIds item in System.Enum.GetValues(typeof(IAPManager.ProductIds)))
		{
			if (item == IAPManager.ProductIds.None)
				continue;

			ppKey = prefix + productPriceKeyPrefix + item.ToString();
			if (Economy.applicationVersionChanged)
			{
				defPrice = IAPManager.GetDefaultFormattedPrice(item, Languages.english);
			}
			else
			{
				defPrice = UserPrefs.getString(ppKey, IAPManager.GetDefaultFormattedPrice(item, Languages.english));
			}
			productPrices.Add(item, defPrice);
		}
	}

	/// <summary>
	/// The cooldown key marks whether a location was saved. A missing cooldown (read back as -1)
	/// takes the AdManager default for that location; otherwise the other four fields are read,
	/// with -1 as the fallback for type and delay.
	/// </summary>
	void LoadAdLocations()
	{
		adLocations = new Dictionary<AdManager.AdLocationName, AdManager.AdLocation>();
		var ppKey = string.Empty;
		foreach (AdManager.AdLocationName item in System.Enum.GetValues(typeof(AdManager.AdLocationName)))
		{
			if (item == AdManager.AdLocationName.None)
				continue;

			// For example, the cooldown of PlayerDeath is stored under prefix +
			// "adLocations_PlayerDeath_cooldown".
			ppKey = prefix + adLocationsPPKey + item.ToString() + adLocationCooldownPPKey;
			int cooldown = UserPrefs.getInt(ppKey, -1);
			if (cooldown != -1)
			{
				ppKey = prefix + adLocationsPPKey + item.ToString() + adLocationEnabledPPKey;
				bool enabled = UserPrefs.getBool(ppKey);

				ppKey = prefix + adLocationsPPKey + item.ToString() + adLocationTypePPKey;
				AdManager.InterstitialAdType type = (AdManager.InterstitialAdType)UserPrefs.getInt(ppKey, -1);

				ppKey = prefix + adLocationsPPKey + item.ToString() + adLocationLastDateShownPPKey;
				var lastDateShown = UserPrefs.getDate(ppKey);

				ppKey = prefix + adLocationsPPKey + item.ToString() + adLocationDelayPPKey;
				int delay = UserPrefs.getInt(ppKey, -1);

				if (!adLocations.ContainsKey(item))
					adLocations.Add(item, new AdManager.AdLocation(enabled, cooldown, delay, type, lastDateShown));
				else
					adLocations[item] = new AdManager.AdLocation(enabled, cooldown, delay, type, lastDateShown);
			}
			else
			{
				if (!adLocations.ContainsKey(item))
					adLocations.Add(item, AdManager.defaultAdLocations[item]);
				else
					adLocations[item] = AdManager.defaultAdLocations[item];
			}
		}
	}

	/// <summary>
	/// Each NotificationName except None is loaded from its encoded string through
	/// Notification.Decode. If the key is absent or decoding fails, the NotificationsManager
	/// default is used instead.
	/// </summary>
	void LoadNotifications()
	{
		notifications = new Dictionary<NotificationsManager.NotificationName, NotificationsManager.Notification>();

		string ppKey, encoded;
		foreach (NotificationsManager.NotificationName item in Enum.GetValues(typeof(NotificationsManager.NotificationName)))
		{
			if (item == NotificationsManager.NotificationName.None)
				continue;

			var doLoadDefault = true;
			ppKey = prefix + notificationsPPKey + item.ToString();
			if (UserPrefs.HasKey(ppKey))
			{
				encoded = UserPrefs.getString(ppKey);
				if (!notifications.ContainsKey(item))
					notifications.Add(item, new NotificationsManager.Notification());
				else
					Debug.Log("LoadNotifications: notification already exists for key: " + ppKey);

				if (notifications[item].Decode(encoded))
				{
					doLoadDefault = false;
				}
				else
				{
					Debug.Log("LoadNotifications: notification decoding failed for key: " + ppKey);
				}
			}

			if (doLoadDefault)
			{
				if (!notifications.ContainsKey(item))
					notifications.Add(item, NotificationsManager.defaultNotifications[item]);
				else
					notifications[item] = NotificationsManager.defaultNotifications[item];

				// A defaulted DailyReward notification has lastCompleted set to the current UTC
				// time.
				if (item == NotificationsManager.NotificationName.DailyReward)
					notifications[item].lastCompleted = DateTime.UtcNow;
			}
		}
	}

	/// <summary>
	/// Each section saver skips its section when it is null. UserPrefs.Save is not called here.
	/// </summary>
	public void SaveToPlayerPrefs()
	{
		var ppKey = prefix + datePPKey;
		UserPrefs.setDate(ppKey, date);

		SaveLevelTimes_CustomEncoding();
		SaveAdLocations();
		SaveNotifications();
		SaveProductPrices();

		ppKey = prefix + livesForRecordPPKey;
		UserPrefs.setInt(ppKey, livesForRecord);
	}

	/// <summary>
	/// Writes one float per key as prefix + "levelTimes_" + (level - 1) + "_" + index; for example,
	/// the third time of level 3 goes under "levelTimes_2_2". DeleteFromPlayerPrefs removes keys in
	/// this layout.
	/// </summary>
	void SaveLevelTimes()
	{
		if (levelTimes == null)
			return;

		var ppKey = new StringBuilder();
		int tempLength = 0;
		ppKey.Append(prefix);
		ppKey.Append(levelTimesPPKey);
		foreach (var levelItem in levelTimes)
		{
			tempLength = ppKey.Length;

			ppKey.Append((levelItem.Key - 1).ToString());
			ppKey.Append("_");

			var times = levelItem.Value;
			for (int i = 0; i < times.Count; i++)
			{
				ppKey.Append(i.ToString());
				UserPrefs.setFloat(ppKey.ToString(), times[i]);
				// Trims only the index digits, leaving the level part of the key for the next time
				// value.
				ppKey.Length -= i.ToString().Length;
			}
			ppKey.Length = tempLength;
		}
	}

	/// <summary>
	/// Encodes all levels into one string, for example {1:[30,45], 2:[40]} becomes "1;30,45|2;40".
	/// An empty or null dictionary writes nothing and leaves the stored string as it was.
	/// </summary>
	void SaveLevelTimes_CustomEncoding()
	{
		if (levelTimes == null || levelTimes.Count == 0)
			return;

		var levelsEncoded = new StringBuilder();
		foreach (var levelItem in levelTimes)
		{
			levelsEncoded.Append(levelItem.Key.ToString());
			levelsEncoded.Append(valueSeperator);
			var times = levelItem.Value;

			for (int i = 0; i < times.Count; i++)
			{
				levelsEncoded.Append(times[i].ToString());
				levelsEncoded.Append(",");
			}
			// Drops the trailing ','. For a level with no times it drops the ';' instead, and the
			// loader then skips that segment.
			levelsEncoded.Length--;
			levelsEncoded.Append(arraySeperator);
		}
		// Drops the final arraySeperator.
		levelsEncoded.Length--;

		var key = prefix + levelTimesPPKey;
		UserPrefs.setString(key, levelsEncoded.ToString());
	}

	void SaveAdLocations()
	{
		if (adLocations == null)
			return;

		var ppKey = new StringBuilder();
		ppKey.Append(prefix);
		ppKey.Append(adLocationsPPKey);
		int tempLength = ppKey.Length;
		foreach (var item in adLocations)
		{
			ppKey.Append(item.Key.ToString());
			ppKey.Append(adLocationEnabledPPKey);
			UserPrefs.setBool(ppKey.ToString(), item.Value.enabled);
			ppKey.Length -= adLocationEnabledPPKey.Length;

			ppKey.Append(adLocationCooldownPPKey);
			UserPrefs.setInt(ppKey.ToString(), item.Value.cooldown);
			ppKey.Length -= adLocationCooldownPPKey.Length;

			ppKey.Append(adLocationDelayPPKey);
			UserPrefs.setInt(ppKey.ToString(), item.Value.appFocusDelay);
			ppKey.Length -= adLocationDelayPPKey.Length;

			ppKey.Append(adLocationTypePPKey);
			UserPrefs.setInt(ppKey.ToString(), (int)item.Value.type);
			ppKey.Length -= adLocationTypePPKey.Length;

			ppKey.Append(adLocationLastDateShownPPKey);
			UserPrefs.setDate(ppKey.ToString(), item.Value.lastDateShown);
			ppKey.Length -= adLocationLastDateShownPPKey.Length;

			ppKey.Length = tempLength;
		}
	}

	void SaveNotifications()
	{
		if (notifications == null)
			return;

		string ppKey, encoded;
		foreach (var item in notifications)
		{
			ppKey = prefix + notificationsPPKey + item.Key.ToString();
			// Each notification is stored as the single string produced by its own Encode, which
			// LoadNotifications reads back through Decode.
			encoded = item.Value.Encode();
			UserPrefs.setString(ppKey, encoded);
		}
	}

	void SaveProductPrices()
	{
		if (productPrices == null)
			return;

		var ppKey = new StringBuilder();
		ppKey.Append(prefix);
		ppKey.Append(productPriceKeyPrefix);
		int tempLength = ppKey.Length;
		foreach (var item in productPrices)
		{
			// None entries are skipped, matching LoadProductPrices, which never creates them.
			if (item.Key != IAPManager.ProductIds.None)
			{
				ppKey.Append(item.Key.ToString());
				UserPrefs.setString(ppKey.ToString(), item.Value);
				ppKey.Length = tempLength;
			}
		}
	}

	/// <summary>
	/// Removes the date, both level-time key layouts and the keys of every entry currently in
	/// memory, then flushes with UserPrefs.Save. Keys for ad locations, notifications or products
	/// not loaded into this instance are not removed.
	/// </summary>
	public void DeleteFromPlayerPrefs()
	{
		int levelsCount = Globals.levelsCount;
		int timesCountForEachLevel = EconomySettings.timesCountForEachLevel;

		var ppKey = prefix + datePPKey;
		UserPrefs.DeleteKey(ppKey);

		// Covers the per-float key layout of SaveLevelTimes for levels 0 to levelsCount-1 and
		// indices 0 to timesCountForEachLevel-1.
		for (int i = 0; i < levelsCount; i++)
		{
			for (int j = 0; j < timesCountForEachLevel; j++)
			{
				ppKey = prefix + levelTimesPPKey + i.ToString() + "_" + j.ToString();
				UserPrefs.DeleteKey(ppKey);
			}
		}

		ppKey = prefix + levelTimesPPKey;
		UserPrefs.DeleteKey(ppKey);

		if (productPrices != null)
		{
			foreach (var item in productPrices)
			{
				if (item.Key != IAPManager.ProductIds.None)
				{
					ppKey = prefix + productPriceKeyPrefix + item.Key.ToString();
					UserPrefs.DeleteKey(ppKey);
				}
			}
		}

		if (adLocations != null)
		{
			foreach (var item in adLocations)
			{
				ppKey = prefix + adLocationsPPKey + item.Key.ToString() + adLocationEnabledPPKey;
				UserPrefs.DeleteKey(ppKey);

				ppKey = prefix + adLocationsPPKey + item.Key.ToString() + adLocationCooldownPPKey;
				UserPrefs.DeleteKey(ppKey);

				ppKey = prefix + adLocationsPPKey + item.Key.ToString() + adLocationDelayPPKey;
				UserPrefs.DeleteKey(ppKey);

				ppKey = prefix + adLocationsPPKey + item.Key.ToString() + adLocationTypePPKey;
				UserPrefs.DeleteKey(ppKey);

				ppKey = prefix + adLocationsPPKey + item.Key.ToString() + adLocationLastDateShownPPKey;
				UserPrefs.DeleteKey(ppKey);
			}
		}

		if (notifications != null)
		{
			foreach (var item in notifications)
			{
				ppKey = prefix + notificationsPPKey + item.Key.ToString();
				UserPrefs.DeleteKey(ppKey);
			}
		}

		UserPrefs.Save();
	}

	#endregion

	#region Getters and Setters

	/// <summary>
	/// Returns a new array, so changing it does not change levelTimes. Returns null when times are
	/// not loaded or the level is absent.
	/// </summary>
	public float[] GetTimesForLevel(int levelNumber)
	{
		if (levelTimes == null || !levelTimes.ContainsKey(levelNumber))
			return null;

		return levelTimes[levelNumber].ToArray();
	}

	#endregion

	#region JSON CanParse

	/// <summary>
	/// Expects a JSON array of objects, each with "_name", "_enabled", "_cooldown", "_delay" and
	/// "_type". Only BackToMenu, PlayerDeath and LevelReset are accepted as names. A repeated name
	/// overwrites the earlier entry, and an empty array succeeds with an empty dictionary.
	/// </summary>
	bool TryParseAdLocations(object obj, out Dictionary<AdManager.AdLocationName, AdManager.AdLocation> adLocations, bool log = false)
	{
		// On every failure path the out dictionary is set back to null, so callers never see a
		// partial result.
		adLocations = new Dictionary<AdManager.AdLocationName, AdManager.AdLocation>();

		if (obj == null)
		{
			if (log)
				Debug.Log("Data is null");
			adLocations = null;
			return false;
		}

		var collection = obj as List<object>;

		if (collection == null)
		{
			if (log)
				Debug.Log("Could not cast to object list");
			adLocations = null;
			return false;
		}

		var parsedAnyAdLocations = 0;

		// Casts and parses inside the loop can throw; the catch turns any exception into a null
		// result and false.
		try
		{
			foreach (var item in collection)
			{
				var data = item as Dictionary<string, object>;

				if (data == null)
				{
					if (log)
						Debug.Log("Could not cast to dict");
					adLocations = null;
					return false;
				}

				if (!data.ContainsKey(adLocationsNamePPKey))
				{
					if (log)
						Debug.Log("Could not find " + adLocationsNamePPKey + " key");
					adLocations = null;
					return false;
				}
				var s = (string)data[adLocationsNamePPKey];
				AdManager.AdLocationName item_name = AdManager.AdLocationName.None;
				if (s == AdManager.AdLocationName.BackToMenu.ToString())
					item_name = AdManager.AdLocationName.BackToMenu;
				else if (s == AdManager.AdLocationName.PlayerDeath.ToString())
					item_name = AdManager.AdLocationName.PlayerDeath;
				else if (s == AdManager.AdLocationName.LevelReset.ToString())
					item_name = AdManager.AdLocationName.LevelReset;
				if (item_name == AdManager.AdLocationName.None)
				{
					if (log)
						Debug.Log(s + " is not a valid ad location name");
					adLocations = null;
					return false;
				}

				if (!data.ContainsKey(adLocationEnabledPPKey))
				{
					adLocations = null;
					return false;
				}
				// Cast directly, so "_enabled" must be a JSON boolean.
				var item_enabled = (bool)data[adLocationEnabledPPKey];

				if (!data.ContainsKey(adLocationCooldownPPKey))
				{
					adLocations = null;
					return false;
				}
				var item_cooldown = int.Parse(data[adLocationCooldownPPKey].ToString());

				if (!data.ContainsKey(adLocationDelayPPKey))
				{
					adLocations = null;
					return false;
				}
				var item_delay = int.Parse(data[adLocationDelayPPKey].ToString());

				if (!data.ContainsKey(adLocationTypePPKey))
				{
					adLocations = null;
					return false;
				}
				// The type is stored as the integer value of InterstitialAdType.
				var item_type = (AdManager.InterstitialAdType)int.Parse(data[adLocationTypePPKey].ToString());

				// Add or overwrite ad location
				if (!adLocations.ContainsKey(item_name))
					adLocations.Add(item_name, new AdManager.AdLocation(item_enabled, item_cooldown, item_delay, item_type, new DateTime()));
				else
					adLocations[item_name] = new AdManager.AdLocation(item_enabled, item_cooldown, item_delay, item_type, new DateTime());

				parsedAnyAdLocations++;
			}
		}
		catch (Exception e)
		{
			if (log)
				Debug.Log("Could not parse " + e.Message);
			adLocations = null;
			return false;
		}

		if (log)
			Debug.Log("Parsed " + parsedAnyAdLocations + " ad locations settings");

		return true;
	}

	/// <summary>
	/// Expects a JSON array of objects with "_name", "_cooldowns" (an array of encoded time spans),
	/// "_dailyLimit" and "_reward". The name must match a NotificationName other than None, and the
	/// last duplicate wins. Any failure or exception returns false with a null dictionary.
	/// </summary>
	bool TryParseNotifications(object obj, out Dictionary<NotificationsManager.NotificationName, NotificationsManager.Notification> notifications, bool log = false)
	{
		notifications = new Dictionary<NotificationsManager.NotificationName, NotificationsManager.Notification>();

		if (obj == null)
		{
			if (log)
				Debug.Log("Data is null");
			notifications = null;
			return false;
		}

		var collection = obj as List<object>;

		if (collection == null)
		{
			if (log)
				Debug.Log("Could not cast to object list");
			notifications = null;
			return false;
		}

		var parsedAnyNotifications = 0;

		try
		{
			foreach (var item in collection)
			{
				var data = item as Dictionary<string, object>;

				if (data == null)
				{
					if (log)
						Debug.Log("Could not cast to dict");
					notifications = null;
					return false;
				}

				if (!data.ContainsKey(notificationsNameJSONKey))
				{
					if (log)
						Debug.Log("Could not find " + notificationsNameJSONKey + " key");
					notifications = null;
					return false;
				}
				string key = (string)data[notificationsNameJSONKey];
				NotificationsManager.NotificationName key_name = NotificationsManager.NotificationName.None;
				// Compares against every enum name, so matching is exact and case-sensitive; the
				// text "None" is rejected by the check below.
				foreach (NotificationsManager.NotificationName item_key in System.Enum.GetValues(typeof(NotificationsManager.NotificationName)))
				{
					if (key == item_key.ToString())
					{
						key_name = item_key;
						break;
					}
				}
				if (key_name == NotificationsManager.NotificationName.None)
				{
					if (log)
						Debug.Log(key + " is not a valid notification name");
					notifications = null;
					return false;
				}

				if (!data.ContainsKey(notificationsCooldownsJSONKey))
				{
					if (log)
						Debug.Log("Could not find " + notificationsCooldownsJSONKey + " key");
					notifications = null;
					return false;
				}
				var cooldownsList = data[notificationsCooldownsJSONKey] as List<object>;
				if (cooldownsList == null)
				{
					if (log)
						Debug.Log("Could not cast " + notificationsCooldownsJSONKey + " to object list");
					notifications = null;
					return false;
				}
				List<TimeSpan> cooldowns = new List<TimeSpan>();
				foreach (var cooldownItem in cooldownsList)
				{
					TimeSpan cooldown;
					// A non-string cooldown becomes null through the as cast before it is decoded.
					if (!DecodeTimeSpan(cooldownItem as string, out cooldown))
					{
						if (log)
							Debug.Log("Could not decode cooldown");
						notifications = null;
						return false;
					}
					cooldowns.Add(cooldown);
				}

				if (!data.ContainsKey(notificationsDailyLimitJSONKey))
				{
					notifications = null;
					return false;
				}
				// Both numbers go through ToString and int.Parse, so fractional values throw and
				// are handled by the catch.
				var dailyLimit = int.Parse(data[notificationsDailyLimitJSONKey].ToString());

				if (!data.ContainsKey(notificationsRewardJSONKey))
				{
					notifications = null;
					return false;
				}
				var reward = int.Parse(data[notificationsRewardJSONKey].ToString());

				// Add or overwrite notification
				if (!notifications.ContainsKey(key_name))
					notifications.Add(key_name, new NotificationsManager.Notification(key_name, cooldowns, dailyLimit, reward, 0, 0));
				else
					notifications[key_name] = new NotificationsManager.Notification(key_name, cooldowns, dailyLimit, reward, 0, 0);

				parsedAnyNotifications++;
			}
		}
		catch (Exception e)
		{
			if (log)
				Debug.Log("Could not parse " + e.Message);
			notifications = null;
			return false;
		}

		if (log)
			Debug.Log("Parsed " + parsedAnyNotifications + " notifications settings");

		return true;
	}

	/// <summary>
	/// Delegates the time-span format entirely to Utils.
	/// </summary>
	bool DecodeTimeSpan(string encoded, out TimeSpan timeSpan)
	{
		return Utils.DecodeTimeSpan(encoded, out timeSpan);
	}

	string EncodeTimeSpan(TimeSpan timeSpan)
	{
		// A zero TimeSpan encodes as an empty string instead of going through Utils.
		if (timeSpan != new TimeSpan())
			return Utils.EncodeTimeSpan(timeSpan);
		else
			return string.Empty;
	}

	bool DecodeTimeSpanList(string encoded, out List<TimeSpan> timeSpanList)
	{
		// Uses '|' to join list items, the same character as arraySeperator.
		char timeSpanListSeperator = '|';
		return Utils.DecodeTimeSpanList(encoded, out timeSpanList, timeSpanListSeperator);
	}

	string EncodeTimeSpanList(List<TimeSpan> timeSpanList)
	{
		char timeSpanListSeperator = '|';
		return Utils.EncodeTimeSpanList(timeSpanList, timeSpanListSeperator);
	}

	#endregion
}
