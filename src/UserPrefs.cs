using System;
using System.Globalization;
using UnityEngine;

/*
 * The game's saved values. Stores through PlayerPrefs: bools as 0/1 ints, dates as the
 * DateTime binary value in text, so a date reads back exactly as it was written.
 */
public static class UserPrefs
{
	public static int getInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void setInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static float getFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static void setFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public static bool getBool(string key, bool defaultValue = false)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static void setBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static string getString(string key, string defaultValue = "")
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void setString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	// a missing key gives new DateTime(), which the settings read as "nothing stored"
	public static DateTime getDate(string key)
	{
		return getDate(key, new DateTime());
	}

	public static DateTime getDate(string key, DateTime defaultValue)
	{
		long binary;
		if (!PlayerPrefs.HasKey(key) || !long.TryParse(PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out binary))
			return defaultValue;
		return DateTime.FromBinary(binary);
	}

	public static void setDate(string key, DateTime value)
	{
		PlayerPrefs.SetString(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
