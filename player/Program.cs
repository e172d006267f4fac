using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The console player: does the host's part (device settings, boot scene, frame loop, input) and reads
// one command a line from standard input. Time only advances through commands (and the boot).
static class Program
{
	const string usage = "usage: dotnet run --project player [-- --data DIR] [-- --editor]";

	const string help =
		"commands:\n" +
		"  frames N                    run N frames (1/60 s each)\n" +
		"  wait SECONDS                run frames for that many simulated seconds\n" +
		"  tap PATH                    press the Button at that object path (as a finger does), then 1 frame\n" +
		"  touch X Y                   finger down and up at screen pixel X,Y (1 frame each)\n" +
		"  drag X1 Y1 X2 Y2 SECONDS    finger down at 1, moved each frame to 2 over SECONDS, up at 2\n" +
		"  key NAME                    press and release a key (escape = the phone's back button), 1 frame\n" +
		"  background | foreground     the app goes to the background / comes back, then 1 frame\n" +
		"  show [PATH]                 the active objects under PATH (default: all) with texts and buttons\n" +
		"  quit                        quit the app (also at the end of input)\n" +
		"  help                        this list";

	static int Main(string[] args)
	{
		string data = "data";
		bool editor = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--editor") editor = true;
			else if (args[i] == "--") continue;
			else { Console.Error.WriteLine("unknown option '" + args[i] + "'\n" + usage); return 2; }
		}

		PlayerHost.SetUp(data, editor);
		if (Resources.rootPath == null) Console.WriteLine("warning: no Assets/Resources folder found");

		if (editor)
			Console.WriteLine("ok: edit mode, data in " + Application.persistentDataPath);
		else
		{
			ResoucesLoader loader = PlayerHost.CreateBootScene();
			bool booted = PlayerHost.Boot(loader, out int frames);
			if (booted) Console.WriteLine("ok: booted in " + frames + " frames (" + Seconds(Time.unscaledTime) + "), app state " + Globals.appState);
			else Console.WriteLine("error: the boot did not finish in " + frames + " frames (" + Seconds(Time.unscaledTime) + "), app state " + Globals.appState);
		}

		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			string command = words[0].ToLowerInvariant();
			if (command == "quit" || command == "exit") break;
			try { Run(command, words, line.Trim().Substring(words[0].Length).Trim()); }
			catch (FormatException e) { Console.WriteLine("error: " + e.Message); }
			catch (Exception e) { Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message); }
		}

		if (Engine.quitRequested) Console.WriteLine("ok: the game quit (Application.Quit)");
		Engine.ApplicationQuit();
		Console.WriteLine("ok: quit");
		return 0;
	}

	static void Run(string command, string[] words, string rest)
	{
		switch (command)
		{
			case "help":
				Console.WriteLine(help);
				break;
			case "frames":
				int n = Int(words, 1, 1);
				Engine.RunFrames(n);
				Console.WriteLine("ok: " + n + " frames, " + Clock());
				break;
			case "wait":
				float seconds = Float(words, 1, 1);
				if (seconds < 0f) throw new FormatException("wait needs a duration of 0 or more seconds");
				Engine.RunSeconds(seconds);
				Console.WriteLine("ok: waited " + Seconds(seconds) + ", " + Clock());
				break;
			case "tap":
				Tap(rest);
				break;
			case "touch":
				Vector2 p = new Vector2(Float(words, 1, 2), Float(words, 2, 2));
				Input.SetTouch(0, p, TouchPhase.Began);
				Engine.Step();
				Input.SetTouch(0, p, TouchPhase.Ended);
				Engine.Step();
				Console.WriteLine("ok: touched " + Point(p) + ", " + Clock());
				break;
			case "drag":
				Drag(new Vector2(Float(words, 1, 5), Float(words, 2, 5)), new Vector2(Float(words, 3, 5), Float(words, 4, 5)), Float(words, 5, 5));
				break;
			case "key":
				Key(words.Length == 2 ? words[1] : throw new FormatException("key needs 1 argument: key NAME"));
				break;
			case "background":
			case "foreground":
				Engine.ApplicationPause(command == "background");
				Engine.Step();
				Console.WriteLine("ok: " + (command == "background" ? "in the background" : "in the foreground") + ", " + Clock());
				break;
			case "show":
				Show(rest);
				break;
			default:
				Console.WriteLine("error: unknown command '" + words[0] + "' (type help)");
				break;
		}
	}

	// ---- input ----

	// A finger's tap on a button goes through the UI event system: nothing reaches the UI while the
	// EventSystem is off (the game turns it off while touch is inactive); the Button checks interactable.
	static void Tap(string path)
	{
		if (path.Length == 0) { Console.WriteLine("error: tap needs a path: tap PATH"); return; }
		GameObject go = GameObject.Find(path);
		if (go == null) { Console.WriteLine("error: no active object '" + path + "'"); return; }
		Button button = go.GetComponent<Button>();
		if (button == null) { Console.WriteLine("error: '" + path + "' has no Button"); return; }

		EventSystem eventSystem = EventSystem.current;
		if (eventSystem == null)
		{
			Engine.Step();
			Console.WriteLine("blocked: input is off (no enabled EventSystem), nothing tapped, " + Clock());
			return;
		}
		bool interactable = button.IsInteractable();
		var pointer = new PointerEventData(eventSystem) { button = PointerEventData.InputButton.Left };
		try { ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerClickHandler); }
		catch (Exception e) { Debug.LogException(e); } // as Unity's event system does
		Engine.Step();
		Console.WriteLine((interactable ? "ok: tapped " : "ok: tapped (not interactable, no effect) ") + path + ", " + Clock());
	}

	static void Drag(Vector2 from, Vector2 to, float seconds)
	{
		int moves = Math.Max(1, (int)Math.Ceiling(seconds / Engine.frameStep - 1e-4));
		Input.SetTouch(0, from, TouchPhase.Began);
		Engine.Step();
		for (int i = 1; i <= moves; i++)
		{
			Input.SetTouch(0, Vector2.Lerp(from, to, (float)i / moves), TouchPhase.Moved);
			Engine.Step();
		}
		Input.SetTouch(0, to, TouchPhase.Ended);
		Engine.Step();
		Console.WriteLine("ok: dragged " + Point(from) + " to " + Point(to) + " in " + moves + " frames, " + Clock());
	}

	static void Key(string name)
	{
		KeyCode key;
		switch (name.ToLowerInvariant())
		{
			case "back": key = KeyCode.Escape; break;
			case "enter": key = KeyCode.Return; break;
			case "up": key = KeyCode.UpArrow; break;
			case "down": key = KeyCode.DownArrow; break;
			case "left": key = KeyCode.LeftArrow; break;
			case "right": key = KeyCode.RightArrow; break;
			default:
				if (!Enum.TryParse(name, true, out key) || int.TryParse(name, out _) || key == KeyCode.None)
				{
					Console.WriteLine("error: unknown key '" + name + "' (keys: " + string.Join(", ", Enum.GetNames(typeof(KeyCode)).Skip(1)) + ")");
					return;
				}
				break;
		}
		Input.PressKey(key);
		Engine.Step();
		Input.ReleaseKey(key);
		Console.WriteLine("ok: key " + key + ", " + Clock());
	}

	// ---- show ----

	// Active objects as an indented tree: name, the Text's text in quotes, [button] / [button, disabled].
	static void Show(string path)
	{
		var output = new StringBuilder();
		if (path.Length > 0)
		{
			GameObject go = GameObject.Find(path);
			if (go == null) { Console.WriteLine("error: no active object '" + path + "'"); return; }
			Tree(go.transform, 0, output);
		}
		else
			foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
				Tree(root.transform, 0, output);
		Console.Write(output.ToString());
		Console.WriteLine("ok: shown, " + Clock());
	}

	static void Tree(Transform t, int depth, StringBuilder output)
	{
		output.Append(' ', depth * 2).Append(t.name);
		Text text = t.GetComponent<Text>();
		if (text != null) output.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
		Button button = t.GetComponent<Button>();
		if (button != null) output.Append(button.IsInteractable() ? " [button]" : " [button, disabled]");
		output.Append('\n');
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf) Tree(child, depth + 1, output);
		}
	}

	// ---- formatting and arguments ----

	static string Clock() { return "t=" + Seconds(Time.unscaledTime); } // the app's clock: the game stops Time.time while paused
	static string Seconds(float s) { return s.ToString("0.###", CultureInfo.InvariantCulture) + " s"; }
	static string Point(Vector2 p) { return p.x.ToString(CultureInfo.InvariantCulture) + "," + p.y.ToString(CultureInfo.InvariantCulture); }

	static float Float(string[] words, int index, int count)
	{
		if (words.Length != count + 1) throw new FormatException(words[0] + " needs " + count + " argument(s) (type help)");
		if (!float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float v) || float.IsNaN(v) || float.IsInfinity(v) || v < -1e6f || v > 1e6f)
			throw new FormatException("not a number: '" + words[index] + "'");
		return v;
	}

	static int Int(string[] words, int index, int count)
	{
		if (words.Length != count + 1) throw new FormatException(words[0] + " needs " + count + " argument(s) (type help)");
		if (!int.TryParse(words[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) || v < 0)
			throw new FormatException("not a frame count: '" + words[index] + "'");
		return v;
	}
}
