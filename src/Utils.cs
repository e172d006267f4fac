using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Utils
{
	//====================
	// Touch
	//====================

	public enum TouchState { unknown, none, touchBegin, touchMove, touchEnd };

	// Screen heights are measured against this many pixels, so touch distances mean the same on every device
	private const float referenceScreenSize = 640f;
	// Touch distance (in reference units) a finger may cover in one frame at 60 fps
	private const float touchLimitPerFrame = 100f;
	// Screen.dpi of the device the tap limits were tuned on
	private const float referenceDPI = 160f;

	// State of touch i; touch 0 falls back to the left mouse button when the screen is not touched
	public static TouchState getTouchState(int i)
	{
		if (Input.touchCount > i)
		{
			TouchPhase phase = Input.touches[i].phase;
			if (phase == TouchPhase.Began)
				return TouchState.touchBegin;
			if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
				return TouchState.touchEnd;
			return TouchState.touchMove;
		}

		if (i == 0 && Input.touchCount == 0)
		{
			if (Input.GetMouseButtonDown(0))
				return TouchState.touchBegin;
			if (Input.GetMouseButtonUp(0))
				return TouchState.touchEnd;
			if (Input.GetMouseButton(0))
				return TouchState.touchMove;
		}

		return TouchState.none;
	}

	public static Vector2 getTouchPositionVector2(int i)
	{
		if (Input.touchCount > i)
			return Input.touches[i].position;
		return Input.mousePosition;
	}

	// Screen pixels -> resolution independent touch units
	public static float GetScreenTouchMultiplier()
	{
		float size = Math.Min(Screen.width, Screen.height);
		if (size <= 0)
			return 1f;
		return referenceScreenSize / size;
	}

	// Largest touch move (in touch units) taken in one frame; a slow frame covers more of the finger's move
	public static float GetScreenTouchLimit(bool scaleWithFps, float fps)
	{
		if (!scaleWithFps || fps <= 0)
			return touchLimitPerFrame;
		return touchLimitPerFrame * 60f / Mathf.Clamp(fps, 10f, 60f);
	}

	public static float GetDPIratio()
	{
		if (Screen.dpi <= 0)
			return 1f;
		return Screen.dpi / referenceDPI;
	}

	//====================
	// Layers, colors, numbers
	//====================

	// LayerMask converts to int, so one method serves LayerMask fields and LayerMask.GetMask results
	public static bool IsInLayerMask(GameObject gameObject, int layerMask)
	{
		return (layerMask & (1 << gameObject.layer)) != 0;
	}

	public static Color SetAlpha(this Color color, float alpha)
	{
		color.a = alpha;
		return color;
	}

	public static float RoundFloat(float value, int decimals)
	{
		return (float)Math.Round((double)value, decimals, MidpointRounding.AwayFromZero);
	}

	public static void GetSplitedTime(float time, out int minutes, out int seconds, out int hundredths)
	{
		int totalHundredths = (int)Math.Round(time * 100.0, MidpointRounding.AwayFromZero);
		minutes = totalHundredths / 6000;
		seconds = (totalHundredths / 100) % 60;
		hundredths = totalHundredths % 100;
	}

	//====================
	// Text forms (invariant culture, round trip)
	//====================

	public static string Vector3ToString(Vector3 v)
	{
		return FloatToString(v.x) + "," + FloatToString(v.y) + "," + FloatToString(v.z);
	}

	public static Vector3 StringToVector3(string s)
	{
		float[] f = StringToFloats(s, 3);
		return new Vector3(f[0], f[1], f[2]);
	}

	public static string QuaternionToString(Quaternion q)
	{
		return FloatToString(q.x) + "," + FloatToString(q.y) + "," + FloatToString(q.z) + "," + FloatToString(q.w);
	}

	public static Quaternion StringToQuaternion(string s)
	{
		float[] f = StringToFloats(s, 4);
		return new Quaternion(f[0], f[1], f[2], f[3]);
	}

	private static string FloatToString(float f)
	{
		return f.ToString("R", CultureInfo.InvariantCulture);
	}

	private static float[] StringToFloats(string s, int count)
	{
		string[] parts = s.Trim('(', ')', ' ').Split(',');
		if (parts.Length != count)
			throw new FormatException("Expected " + count + " numbers in \"" + s + "\"");
		float[] result = new float[count];
		for (int i = 0; i < count; i++)
			result[i] = float.Parse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		return result;
	}

	// TimeSpan as "[-][d.]hh:mm:ss[.fffffff]" (the "c" format): it holds no ';' and no '|'
	public static string EncodeTimeSpan(TimeSpan timeSpan)
	{
		return timeSpan.ToString("c", CultureInfo.InvariantCulture);
	}

	public static bool DecodeTimeSpan(string encoded, out TimeSpan timeSpan)
	{
		if (string.IsNullOrEmpty(encoded))
		{
			timeSpan = new TimeSpan();
			return false;
		}
		return TimeSpan.TryParse(encoded.Trim(), CultureInfo.InvariantCulture, out timeSpan);
	}

	public static string EncodeTimeSpanList(List<TimeSpan> timeSpans, char separator)
	{
		StringBuilder sb = new StringBuilder();
		if (timeSpans != null)
		{
			for (int i = 0; i < timeSpans.Count; i++)
			{
				if (i > 0)
					sb.Append(separator);
				sb.Append(EncodeTimeSpan(timeSpans[i]));
			}
		}
		return sb.ToString();
	}

	// An empty text is an empty list
	public static bool DecodeTimeSpanList(string encoded, out List<TimeSpan> timeSpans, char separator)
	{
		timeSpans = new List<TimeSpan>();
		if (string.IsNullOrEmpty(encoded))
			return true;

		foreach (string part in encoded.Split(separator))
		{
			TimeSpan timeSpan;
			if (!DecodeTimeSpan(part, out timeSpan))
			{
				timeSpans = null;
				return false;
			}
			timeSpans.Add(timeSpan);
		}
		return true;
	}

	//====================
	// Bounds and alignment (RemoteControl)
	//====================

	public static bool AreEqualBounds(Bounds a, Bounds b)
	{
		return a.center == b.center && a.size == b.size;
	}

	public static Bounds CopyOfBounds(Bounds bounds)
	{
		Bounds copy = bounds;
		return copy;
	}

	// Each returns the remote's centre with one axis moved against the parent:
	// LeftOut: just outside the parent's min side, LeftIn: just inside it, Center: on the parent's centre,
	// RightIn: just inside the max side, RightOut: just outside it. Left is -x, -y (bottom), -z (back).

	public static Vector3 GetPositionAlignXLeftOut(Bounds remote, Bounds parent) { return WithAxis(remote.center, 0, Min(parent, 0) - remote.extents.x); }
	public static Vector3 GetPositionAlignXLeftIn(Bounds remote, Bounds parent) { return WithAxis(remote.center, 0, Min(parent, 0) + remote.extents.x); }
	public static Vector3 GetPositionAlignXCenter(Bounds remote, Bounds parent) { return WithAxis(remote.center, 0, parent.center.x); }
	public static Vector3 GetPositionAlignXRightIn(Bounds remote, Bounds parent) { return WithAxis(remote.center, 0, Max(parent, 0) - remote.extents.x); }
	public static Vector3 GetPositionAlignXRightOut(Bounds remote, Bounds parent) { return WithAxis(remote.center, 0, Max(parent, 0) + remote.extents.x); }

	public static Vector3 GetPositionAlignYLeftOut(Bounds remote, Bounds parent) { return WithAxis(remote.center, 1, Min(parent, 1) - remote.extents.y); }
	public static Vector3 GetPositionAlignYLeftIn(Bounds remote, Bounds parent) { return WithAxis(remote.center, 1, Min(parent, 1) + remote.extents.y); }
	public static Vector3 GetPositionAlignYCenter(Bounds remote, Bounds parent) { return WithAxis(remote.center, 1, parent.center.y); }
	public static Vector3 GetPositionAlignYRightIn(Bounds remote, Bounds parent) { return WithAxis(remote.center, 1, Max(parent, 1) - remote.extents.y); }
	public static Vector3 GetPositionAlignYRightOut(Bounds remote, Bounds parent) { return WithAxis(remote.center, 1, Max(parent, 1) + remote.extents.y); }

	public static Vector3 GetPositionAlignZLeftOut(Bounds remote, Bounds parent) { return WithAxis(remote.center, 2, Min(parent, 2) - remote.extents.z); }
	public static Vector3 GetPositionAlignZLeftIn(Bounds remote, Bounds parent) { return WithAxis(remote.center, 2, Min(parent, 2) + remote.extents.z); }
	public static Vector3 GetPositionAlignZCenter(Bounds remote, Bounds parent) { return WithAxis(remote.center, 2, parent.center.z); }
	public static Vector3 GetPositionAlignZRightIn(Bounds remote, Bounds parent) { return WithAxis(remote.center, 2, Max(parent, 2) - remote.extents.z); }
	public static Vector3 GetPositionAlignZRightOut(Bounds remote, Bounds parent) { return WithAxis(remote.center, 2, Max(parent, 2) + remote.extents.z); }

	private static float Min(Bounds b, int axis)
	{
		return Axis(b.center, axis) - Axis(b.extents, axis);
	}

	private static float Max(Bounds b, int axis)
	{
		return Axis(b.center, axis) + Axis(b.extents, axis);
	}

	private static float Axis(Vector3 v, int axis)
	{
		return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
	}

	private static Vector3 WithAxis(Vector3 v, int axis, float value)
	{
		if (axis == 0) v.x = value;
		else if (axis == 1) v.y = value;
		else v.z = value;
		return v;
	}
}
