/*
 * Parses the command-line options, sets up the host, then either builds and boots the boot scene
 * (play mode) or skips it (edit mode), and finally reads standard input one line at a time and
 * hands each line to Run. Commands advance the simulated clock through Engine.Step, RunFrames and
 * RunSeconds. They feed touches and keys to Input, and inspect or edit the scene through
 * GameObject.Find and reflection. Most commands print one line starting with "ok:", "error:" or
 * "blocked:" that ends with the clock. The parse helpers throw FormatException, and the loop in
 * Main turns it into an error line, so a bad command never ends the session.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The console player: does the host's part (device settings, boot scene, frame loop, input) and reads
// one command a line from standard input. Time only advances through commands (and the boot).
static class Program
{
	const string usage = "usage: dotnet run --project player [-- --data DIR] [-- --editor] [-- --debug]";

	/// <summary>
	/// Printed by the help command. Keep it in step with the cases in Run and the argument counts
	/// the parse helpers demand.
	/// </summary>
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
		"                              (edit mode: also local pose, mesh, colliders, scripts, inactive objects)\n" +
		"  place NAME [X Y Z]          drag the prefab Assets/Prefabs/NAME.prefab into the scene\n" +
		"  move PATH X Y Z             set the object's position (world)\n" +
		"  rotate PATH X Y Z           set its rotation (euler degrees)\n" +
		"  scale PATH X Y Z            set its local scale\n" +
		"  set PATH TYPE.FIELD VALUE   set a field/property of its component TYPE (VALUE: number, bool, enum,\n" +
		"                              X Y Z, an object path, Assets/... prefab, null)\n" +
		"  call PATH TYPE.METHOD [ARGS] call a method of its component (ARGS split by ';')\n" +
		"                              (these 6 only with --editor; each then runs 2 frames: the remote moves,\n" +
		"                              then its piece follows)\n" +
		"  quit                        quit the app (also at the end of input)\n" +
		"  help                        this list";

	/// <summary>
	/// Returns 2 on an unknown option and 0 otherwise, including when the boot did not finish.
	/// </summary>
	static int Main(string[] args)
	{
		// The default data folder is relative to the working directory.
		string data = "data";
		bool editor = false, debug = false;
		for (int i = 0; i < args.Length; i++)
		{
			// A trailing "--data" with no value fails this test and falls through to the
			// unknown-option branch. A bare "--" is skipped, so the options may follow dotnet
			// run's separator.
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--editor") editor = true;
			else if (args[i] == "--debug") debug = true;
			else if (args[i] == "--") continue;
			else { Console.Error.WriteLine("unknown option '" + args[i] + "'\n" + usage); return 2; }
		}

		// Must run before the boot scene is built, because the game reads the data path, the
		// screen size and the edit/play flags from here.
		PlayerHost.SetUp(data, editor);
		// A missing Resources folder only warns; the session goes on.
		if (Resources.rootPath == null) Console.WriteLine("warning: no Assets/Resources folder found");

		if (editor)
			Console.WriteLine("ok: edit mode, data in " + Application.persistentDataPath);
		else
		{
			// Only play mode builds and boots the boot scene.
			ResoucesLoader loader = PlayerHost.CreateBootScene();
			bool booted = PlayerHost.Boot(loader, out int frames);
			// Either way the session continues to read commands, so a failed boot can still be
			// inspected with show.
			if (booted) Console.WriteLine("ok: booted in " + frames + " frames (" + Seconds(Time.unscaledTime) + "), app state " + Globals.appState);
			else Console.WriteLine("error: the boot did not finish in " + frames + " frames (" + Seconds(Time.unscaledTime) + "), app state " + Globals.appState);
			// Renamed so that paths given to tap or show do not need the "(Clone)" suffix.
			if (debug) UnityEngine.Object.Instantiate(Resources.Load<GameObject>("DebugTools")).name = "DebugTools"; // a development build's debug objects
		}

		string line;
		// The loop ends at the end of input, on quit or exit, or when the game itself asked to
		// quit.
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			// A null separator splits on any whitespace, and RemoveEmptyEntries drops runs of it.
			string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are skipped, so scripts piped in can carry
			// comments.
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			string command = words[0].ToLowerInvariant();
			if (command == "quit" || command == "exit") break;
			// The third argument is the line after the command word with its inner spacing kept,
			// so paths with spaces work for tap and show. Example: "tap Canvas/Play Button" gives
			// "Canvas/Play Button".
			try { Run(command, words, line.Trim().Substring(words[0].Length).Trim()); }
			catch (FormatException e) { Console.WriteLine("error: " + e.Message); }
			catch (Exception e) { Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message); }
		}

		if (Engine.quitRequested) Console.WriteLine("ok: the game quit (Application.Quit)");
		// Runs whether the game asked to quit or the input ended.
		Engine.ApplicationQuit();
		Console.WriteLine("ok: quit");
		return 0;
	}

	static void Run(string command, string[] words, string rest)
	{
		// The designer's acts (the scene view and the inspector): in play mode the player is the device.
		if (Application.isPlaying && new[] { "place", "move", "rotate", "scale", "set", "call" }.Contains(command))
		{
			Console.WriteLine("error: " + command + " is a designer's act, only with --editor");
			return;
		}
		switch (command)
		{
			case "help":
				Console.WriteLine(help);
				break;
			case "frames":
				// Needs exactly one non-negative integer, so "frames 0" runs nothing and only
				// prints the clock.
				int n = Int(words, 1, 1);
				Engine.RunFrames(n);
				Console.WriteLine("ok: " + n + " frames, " + Clock());
				break;
			case "wait":
				float seconds = Float(words, 1, 1);
				// Float has already rejected NaN, infinity and values beyond ±1e6.
				if (seconds < 0f) throw new FormatException("wait needs a duration of 0 or more seconds");
				Engine.RunSeconds(seconds);
				Console.WriteLine("ok: waited " + Seconds(seconds) + ", " + Clock());
				break;
			case "tap":
				Tap(rest);
				break;
			case "touch":
				Vector2 p = new Vector2(Float(words, 1, 2), Float(words, 2, 2));
				// A touch takes two frames: the finger is down for one frame and lifted on the
				// next.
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
				// A throw expression inside the conditional rejects zero or several names before
				// Key runs.
				Key(words.Length == 2 ? words[1] : throw new FormatException("key needs 1 argument: key NAME"));
				break;
			case "background":
			case "foreground":
				// True pauses the app and false resumes it; the extra frame lets the game react.
				Engine.ApplicationPause(command == "background");
				Engine.Step();
				Console.WriteLine("ok: " + (command == "background" ? "in the background" : "in the foreground") + ", " + Clock());
				break;
			case "show":
				Show(rest);
				break;
			case "place":
				PlacePrefab(words);
				break;
			case "move":
			case "rotate":
			case "scale":
				Pose(command, words);
				break;
			case "set":
			case "call":
				SetOrCall(command, words);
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
		// The path comes from the rest of the line, so object names may contain spaces.
		if (path.Length == 0) { Console.WriteLine("error: tap needs a path: tap PATH"); return; }
		// GameObject.Find returns only active objects, so a hidden button reports "no active
		// object".
		GameObject go = GameObject.Find(path);
		if (go == null) { Console.WriteLine("error: no active object '" + path + "'"); return; }
		Button button = go.GetComponent<Button>();
		if (button == null) { Console.WriteLine("error: '" + path + "' has no Button"); return; }

		EventSystem eventSystem = EventSystem.current;
		if (eventSystem == null)
		{
			// Still steps one frame, so a blocked tap advances time like a real one.
			Engine.Step();
			Console.WriteLine("blocked: input is off (no enabled EventSystem), nothing tapped, " + Clock());
			return;
		}
		// Read before the click because the click's handler may change the button's state. The
		// value only picks the message.
		bool interactable = button.IsInteractable();
		// The Left button is used because a UI Button reacts only to left-button clicks.
		var pointer = new PointerEventData(eventSystem) { button = PointerEventData.InputButton.Left };
		// A handler that throws is logged, and the command still runs its frame and reports.
		try { ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerClickHandler); }
		catch (Exception e) { Debug.LogException(e); } // as Unity's event system does
		Engine.Step();
		Console.WriteLine((interactable ? "ok: tapped " : "ok: tapped (not interactable, no effect) ") + path + ", " + Clock());
	}

	static void Drag(Vector2 from, Vector2 to, float seconds)
	{
		// The number of Moved frames, at least 1. The -1e-4 keeps float error from adding a frame.
		// Example with 1/60 s frames: 0.5 s gives 30 moves, not 31, and 0 s gives 1. The whole
		// drag takes moves + 2 frames.
		int moves = Math.Max(1, (int)Math.Ceiling(seconds / Engine.frameStep - 1e-4));
		Input.SetTouch(0, from, TouchPhase.Began);
		Engine.Step();
		for (int i = 1; i <= moves; i++)
		{
			// The fraction i/moves reaches exactly 1 on the last move, so the finger is at 'to'
			// before it lifts.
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
				// Enum.TryParse ignores case but also accepts numbers, so numeric names are
				// refused by int.TryParse. None is refused as well.
				if (!Enum.TryParse(name, true, out key) || int.TryParse(name, out _) || key == KeyCode.None)
				{
					// Skip(1) drops the first name, None, whose value is 0.
					Console.WriteLine("error: unknown key '" + name + "' (keys: " + string.Join(", ", Enum.GetNames(typeof(KeyCode)).Skip(1)) + ")");
					return;
				}
				break;
		}
		Input.PressKey(key);
		Engine.Step();
		// The release is not stepped here; it takes effect on the frame the next command runs.
		Input.ReleaseKey(key);
		Console.WriteLine("ok: key " + key + ", " + Clock());
	}

	// ---- show ----

	// Active objects as an indented tree: name, the Text's text in quotes, [button] / [button, disabled].
	static void Show(string path)
	{
		var output = new StringBuilder();
		// An empty path lists every root object.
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
		// Two spaces of indent per level of depth.
		output.Append(' ', depth * 2).Append(t.name);
		Text text = t.GetComponent<Text>();
		// Newlines are escaped so that each object stays on one output line.
		if (text != null) output.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
		Image image = t.GetComponent<Image>();
		if (image != null && image.sprite != null) output.Append(" <").Append(image.sprite.name).Append('>');
		Button button = t.GetComponent<Button>();
		if (button != null) output.Append(button.IsInteractable() ? " [button]" : " [button, disabled]");
		Rigidbody body = t.GetComponent<Rigidbody>();
		// Moving bodies show their velocity. Kinematic ones show their rotation instead, and only
		// when it is not zero.
		if (body != null) output.Append(" at ").Append(Vec(t.position)).Append(body.isKinematic ? "" : " moving " + Vec(body.velocity))
			.Append(!body.isKinematic || t.eulerAngles == Vector3.zero ? "" : " turned " + Vec(t.eulerAngles));
		if (!Application.isPlaying) Shape(t, output); // edit mode: the pieces' geometry
		output.Append('\n');
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			// Play mode skips inactive children and their subtrees. Edit mode lists them, and
			// Shape marks them [inactive].
			if (child.gameObject.activeSelf || !Application.isPlaying) Tree(child, depth + 1, output);
		}
	}

	// Local pose (rotation when not zero, scale when not one), mesh and vertex count, collider size; [inactive].
	static void Shape(Transform t, StringBuilder output)
	{
		if (!t.gameObject.activeSelf) output.Append(" [inactive]");
		output.Append(" pos ").Append(Vec(t.localPosition));
		if (t.localEulerAngles != Vector3.zero) output.Append(" rot ").Append(Vec(t.localEulerAngles));
		if (t.localScale != Vector3.one) output.Append(" scale ").Append(Vec(t.localScale));
		MeshFilter filter = t.GetComponent<MeshFilter>();
		// sharedMesh is read so that inspecting does not give the object its own mesh copy, as
		// .mesh would.
		if (filter != null && filter.sharedMesh != null) output.Append(" mesh ").Append(filter.sharedMesh.name).Append(' ').Append(filter.sharedMesh.vertexCount).Append('v');
		foreach (Collider c in t.GetComponents<Collider>())
		{
			output.Append(c.isTrigger ? " trigger " : " collider ");
			if (c is BoxCollider box) output.Append("box ").Append(Vec(box.size));
			else if (c is SphereCollider sphere) output.Append("sphere r=").Append(Num(sphere.radius));
			else if (c is CapsuleCollider capsule) output.Append("capsule r=").Append(Num(capsule.radius)).Append(" h=").Append(Num(capsule.height));
			else output.Append(c.GetType().Name);
		}
		// Lists the name of every script on the object, base classes not included.
		foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>()) output.Append(" {").Append(mb.GetType().Name).Append('}');
	}

	// ---- edit mode: what a designer does in the scene and the inspector ----

	// The editor's drag of a prefab into the scene: a copy named as the prefab (no "(Clone)").
	static void PlacePrefab(string[] words)
	{
		// Two words (NAME) or five (NAME X Y Z), which is why the Float calls below pass a count
		// of 4.
		if (words.Length != 2 && words.Length != 5) throw new FormatException("place needs NAME or NAME X Y Z");
		string asset = "Assets/Prefabs/" + words[1] + ".prefab";
		GameObject prefab = UnityEditor.AssetDatabase.LoadAssetAtPath<GameObject>(asset);
		if (prefab == null) { Console.WriteLine("error: no prefab " + asset); return; }
		// An asset opened with AssetDatabase is only a template; Instantiate makes the scene copy.
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		if (words.Length == 5) go.transform.position = new Vector3(Float(words, 2, 4), Float(words, 3, 4), Float(words, 4, 4));
		Engine.RunFrames(2);
		ControllerGeneric controller = go.GetComponent<ControllerGeneric>();
		// Names the remote only when the placed object has a ControllerGeneric whose remoteControl
		// is set after the two frames.
		string remote = controller != null && controller.remoteControl != null ? ", remote " + controller.remoteControl.name : "";
		Console.WriteLine("ok: placed " + go.name + " at " + Vec(go.transform.position) + remote + ", " + Clock());
	}

	// move/rotate/scale PATH X Y Z: the object's handles in the scene view.
	static void Pose(string command, string[] words)
	{
		if (words.Length < 5) throw new FormatException(command + " needs PATH X Y Z");
		int n = words.Length;
		// The last three words are the vector. The count n - 1 always matches the word count, so
		// only the number and range checks apply.
		var v = new Vector3(Float(words, n - 3, n - 1), Float(words, n - 2, n - 1), Float(words, n - 1, n - 1));
		// The path is every word between the command and the vector, so it may contain spaces.
		// Example: "move Level/Big Rock 1 2 3" gives the path "Level/Big Rock" and the vector
		// (1,2,3).
		string path = string.Join(" ", words, 1, n - 4);
		GameObject go = GameObject.Find(path);
		if (go == null) { Console.WriteLine("error: no active object '" + path + "'"); return; }
		// Move sets the world position, while rotate and scale set local values.
		if (command == "move") go.transform.position = v;
		else if (command == "rotate") go.transform.localEulerAngles = v;
		else go.transform.localScale = v;
		Engine.RunFrames(2);
		Console.WriteLine("ok: " + command + " " + path + " " + Vec(v) + ", " + Clock());
	}

	// set PATH TYPE.FIELD VALUE (the inspector) / call PATH TYPE.METHOD ARG;ARG (an inspector button).
	static void SetOrCall(string command, string[] words)
	{
		// Tries each word from the third on that holds a dot after its first character as
		// TYPE.MEMBER, with the words before it as the path. The first split whose object exists
		// and has that component wins. Example: "set Level/Big Rock Piece.speed 2" gives the path
		// "Level/Big Rock", the type Piece and the value "2".
		for (int i = 2; i < words.Length; i++)
		{
			int dot = words[i].IndexOf('.');
			if (dot <= 0) continue;
			GameObject go = GameObject.Find(string.Join(" ", words, 1, i - 1));
			// IsType also matches base classes by short name, so a base type picks the first
			// component derived from it.
			Component c = go == null ? null : go.GetComponents<Component>().FirstOrDefault(x => IsType(x.GetType(), words[i].Substring(0, dot)));
			if (c == null) continue;
			string member = words[i].Substring(dot + 1), value = string.Join(" ", words, i + 1, words.Length - i - 1);
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			if (command == "set")
			{
				FieldInfo f = null; PropertyInfo p = null;
				// Walks up the base types with DeclaredOnly because private members of a base
				// class are not returned from the derived type. At each level a field is preferred
				// over a property.
				for (Type b = c.GetType(); b != null && f == null && p == null; b = b.BaseType)
				{
					f = b.GetField(member, all | BindingFlags.DeclaredOnly);
					p = f == null ? b.GetProperty(member, all | BindingFlags.DeclaredOnly) : null;
				}
				// A property without a setter counts as missing.
				if (f == null && (p == null || !p.CanWrite)) { Console.WriteLine("error: " + c.GetType().Name + " has no field '" + member + "'"); return; }
				if (f != null) f.SetValue(c, Value(value, f.FieldType)); else p.SetValue(c, Value(value, p.PropertyType));
				Engine.RunFrames(2);
				Console.WriteLine("ok: set " + c.GetType().Name + "." + member + " = " + value + ", " + Clock());
			}
			else
			{
				// Arguments are split by ';' so that a single argument such as a vector can
				// contain spaces. An empty rest means no arguments.
				string[] args = value.Length == 0 ? new string[0] : value.Split(';');
				// Picks the first method with that name whose required parameters number at most
				// the given arguments and whose total is at least that. Static methods are
				// included; Invoke ignores the target for them.
				MethodInfo m = c.GetType().GetMethods(all | BindingFlags.Static).FirstOrDefault(x => x.Name == member
					&& x.GetParameters().Count(q => !q.IsOptional) <= args.Length && args.Length <= x.GetParameters().Length);
				if (m == null) { Console.WriteLine("error: " + c.GetType().Name + " has no method '" + member + "' taking " + args.Length + " argument(s)"); return; }
				ParameterInfo[] ps = m.GetParameters();
				// Trailing parameters with no argument get their declared default values.
				object result = m.Invoke(c, ps.Select((q, k) => k < args.Length ? Value(args[k].Trim(), q.ParameterType) : q.DefaultValue).ToArray());
				Engine.RunFrames(2);
				Console.WriteLine("ok: called " + c.GetType().Name + "." + member + (m.ReturnType == typeof(void) ? "" : " = " + result) + ", " + Clock());
			}
			// Only the first matching split is acted on.
			return;
		}
		Console.WriteLine("error: " + command + " needs PATH TYPE." + (command == "set" ? "FIELD VALUE" : "METHOD [ARGS]") + " with an active object that has that component");
	}

	static bool IsType(Type t, string name)
	{
		for (; t != null; t = t.BaseType) if (t.Name == name) return true;
		return false;
	}

	// A typed value from the command's text.
	static object Value(string text, Type type)
	{
		// Splitting on spaces and commas lets a Vector3 be written "1 2 3" or "1,2,3".
		string[] w = text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
		// A string gets the whole text, spaces included.
		if (type == typeof(string)) return text;
		if (type == typeof(bool)) return bool.Parse(text);
		if (type.IsEnum) return Enum.Parse(type, text, true);
		if (type == typeof(Vector3)) return new Vector3(Number(w, 0, 3), Number(w, 1, 3), Number(w, 2, 3));
		// Integers and other primitives are parsed as one float and then converted. "3" becomes 3,
		// and Convert rounds "2.7" to 3 for an int.
		if (type.IsPrimitive) return Convert.ChangeType(Number(w, 0, 1), type, CultureInfo.InvariantCulture);
		if (typeof(UnityEngine.Object).IsAssignableFrom(type))
		{
			if (text == "null") return null;
			// Text starting with "Assets/" loads a prefab asset, and ".prefab" is added when
			// missing. Any other text names an active scene object.
			GameObject go = text.StartsWith("Assets/") ? UnityEditor.AssetDatabase.LoadAssetAtPath<GameObject>(text.EndsWith(".prefab") ? text : text + ".prefab") : GameObject.Find(text);
			if (go == null) throw new FormatException("no object '" + text + "'");
			// True for GameObject and its base types, which take the object itself. Other types
			// take the object's component of that type.
			if (type.IsAssignableFrom(typeof(GameObject))) return go;
			return go.GetComponent(type) ?? throw new FormatException("'" + text + "' has no " + type.Name);
		}
		throw new FormatException("cannot set a " + type.Name + " from the player");
	}

	static float Number(string[] w, int index, int count)
	{
		// Needs exactly the expected count of numbers, so a Vector3 with two numbers is refused.
		if (w.Length != count) throw new FormatException("needs " + count + " number(s)");
		return float.Parse(w[index], NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Rounds to 3 decimals. Adding 0f turns a negative zero into 0, so -0.0001 prints "0" rather
	/// than "-0".
	/// </summary>
	static string Num(float f) { return ((float)Math.Round(f, 3) + 0f).ToString("0.###", CultureInfo.InvariantCulture); }
	static string Vec(Vector3 v) { return "(" + Num(v.x) + "," + Num(v.y) + "," + Num(v.z) + ")"; }

	// ---- formatting and arguments ----

	static string Clock() { return "t=" + Seconds(Time.unscaledTime); } // the app's clock: the game stops Time.time while paused
	static string Seconds(float s) { return s.ToString("0.###", CultureInfo.InvariantCulture) + " s"; }
	/// <summary>
	/// InvariantCulture keeps '.' as the decimal mark whatever the machine's locale.
	/// </summary>
	static string Point(Vector2 p) { return p.x.ToString(CultureInfo.InvariantCulture) + "," + p.y.ToString(CultureInfo.InvariantCulture); }

	static float Float(string[] words, int index, int count)
	{
		// The command must have exactly count arguments after its word, so every Float and Int
		// call in one command passes the same count.
		if (words.Length != count + 1) throw new FormatException(words[0] + " needs " + count + " argument(s) (type help)");
		// Rejects text that is not a number, NaN, infinity and anything beyond ±1e6.
		if (!float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float v) || float.IsNaN(v) || float.IsInfinity(v) || v < -1e6f || v > 1e6f)
			throw new FormatException("not a number: '" + words[index] + "'");
		return v;
	}

	static int Int(string[] words, int index, int count)
	{
		if (words.Length != count + 1) throw new FormatException(words[0] + " needs " + count + " argument(s) (type help)");
		// Negative counts are rejected; zero is allowed.
		if (!int.TryParse(words[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) || v < 0)
			throw new FormatException("not a frame count: '" + words[index] + "'");
		return v;
	}
}
