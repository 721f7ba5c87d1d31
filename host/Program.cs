// The start: plays the Unity player's part. Registers the scenes, loads MainMenu and runs frames (1/60 s) as the
// commands read from standard input (one a line) ask. The data folder is Application.persistentDataPath (NS_DATA_PATH).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class HostProgram
{
	public static void Main()
	{
		HostCommands.Boot();
		string line;
		while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == "quit")
				break;
			// Blank lines and lines starting with '#' are skipped, so scripts can hold remarks.
			if (line.Length > 0 && !line.StartsWith("#"))
				HostCommands.Run(line);
		}
	}
}

// The host's inputs, for the console and for tests in the same process.
public static class HostCommands
{
	const float WalkSpeed = 6f;   // m/s, the speed MoveControl moves at
	static bool registered;
	static Tee tee;
	static TextWriter console;   // Console.Out as SetOut left it: a synchronized wrapper of tee

	// Registers the scenes (once) and loads MainMenu. Returns what was printed.
	public static string Boot()
	{
		Capture();
		// Only text written after this offset is returned, so each call returns just its own
		// output.
		int start = tee.Length;
		if (!registered)
		{
			Levels.Register();
			registered = true;
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
		PlayerLoop.Frame();
		return tee.Since(start);
	}

	// Runs one command line; returns what it printed.
	public static string Run(string commandLine)
	{
		Capture();
		int start = tee.Length;
		Console.WriteLine("> " + commandLine);
		try
		{
			Execute(commandLine.Trim());
		}
		catch (Exception ex)
		{
			// Reflection wraps the handler's exception, so the inner one is printed.
			Console.WriteLine("error: " + (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex));
		}
		return tee.Since(start);
	}

	static void Capture()
	{
		// Console.Out is compared with the writer SetOut left, not with tee, since that writer
		// wraps tee. A writer set since then, for example by a test, gets a new Tee around it.
		if (Console.Out != console)
		{
			Console.SetOut(tee = new Tee(Console.Out));
			console = Console.Out;
		}
	}

	static void Execute(string line)
	{
		// This splits into the command and one rest, which keeps its spaces. An empty line throws
		// here, and Run prints that as an error.
		string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string command = words[0], rest = words.Length > 1 ? words[1].Trim() : "";
		switch (command)
		{
			case "frames":
				PlayerLoop.RunFrames(int.Parse(rest));
				break;
			case "wait":   // frames at 60 a second of real time, for what the game times by the clock (a sleep)
				var clock = System.Diagnostics.Stopwatch.StartNew();
				// The frame count is seconds times 60; for example, "wait 1.5" runs 90 frames, and
				// "wait 0.01" runs none.
				for (int frame = 1; frame <= float.Parse(rest, CultureInfo.InvariantCulture) * 60f; frame++)
				{
					PlayerLoop.Frame();
					// Frame n is held until n/60 s after the start. When the frames run behind, no
					// sleep happens, so they catch up without waiting.
					System.Threading.Thread.Sleep(Math.Max(0, frame * 1000 / 60 - (int)clock.ElapsedMilliseconds));
				}
				break;
			case "call":
				Call(rest);
				break;
			case "click":
				Click(rest);
				break;
			case "type":
				TypeText(rest);
				break;
			case "key":
				// The key name is matched without regard to case, and one frame runs so the press
				// is seen.
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
				PlayerLoop.Frame();
				break;
			case "axis":
				string[] axis = rest.Split(' ');
				// No frame runs here; the next command's frames see the value.
				Input.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
				break;
			case "joystick":
				Input.SetJoystickNames(rest.Length == 0 ? new string[0] : rest.Split(','));
				break;
			case "touch":
				Touch(rest);
				break;
			case "drag":
				Drag(rest);
				break;
			case "goto":
				Goto(rest);
				break;
			case "look":
				Look(rest);
				break;
			case "screen":
				PrintScreen();
				break;
			case "sounds":
				PrintSounds();
				break;
			case "graphics":
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "screen {0}x{1}, fog {2}..{3}, LOD bias {4:0.##}, far clip: {5}", UnityEngine.Screen.width, UnityEngine.Screen.height,
					RenderSettings.fogStartDistance, RenderSettings.fogEndDistance, QualitySettings.lodBias,
					string.Join(", ", UnityEngine.Object.FindObjectsOfType<Camera>().Select(c => string.Format(CultureInfo.InvariantCulture, "{0} {1}", c.name, c.farClipPlane)))));
				Console.WriteLine("fog colour (" + Rgb(RenderSettings.fogColor) + "), ambient (" + Rgb(RenderSettings.ambientLight) + "), sky blend "
					+ (RenderSettings.skybox != null ? RenderSettings.skybox.GetFloat("_Blend").ToString("0.##", CultureInfo.InvariantCulture) : "-") + ", lightmaps "
					+ string.Join(" ", LightmapSettings.lightmaps.Select(m => "(" + Rgb(m.lightmapFar.GetPixels().FirstOrDefault()) + ")")) + ", lights: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Light>().Select(l => l.name)));
				break;
			case "pause":
				PlayerLoop.ApplicationPause(rest == "on");
				break;
			default:
				Console.WriteLine("unknown command: " + command);
				break;
		}
	}

	// ---- call Type.Method [arg]: a scene button wired to a public handler ----
	static void Call(string rest)
	{
		string[] parts = rest.Split(new[] { ' ' }, 2);
		int dot = parts[0].LastIndexOf('.');
		if (dot < 0)
		{
			Console.WriteLine("call: expected Type.Method");
			return;
		}
		string typeName = parts[0].Substring(0, dot), methodName = parts[0].Substring(dot + 1);
		// This compares the simple name, so a namespace must not be given. The first type with
		// that name is used.
		var type = typeof(PlayerStats).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
		if (type == null || !typeof(Component).IsAssignableFrom(type))
		{
			Console.WriteLine("call: no component type " + typeName);
			return;
		}
		// A component that is not a Behaviour, such as a Transform, always counts as active.
		var target = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().FirstOrDefault(c => !(c is Behaviour b) || b.isActiveAndEnabled);
		if (target == null)
		{
			Console.WriteLine("call: no active " + typeName + " in the scene");
			return;
		}
		if (LockedOut(target.gameObject))
			return;
		var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
			.Where(m => m.Name == methodName && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0)).ToArray();
		if (methods.Length == 0)
		{
			Console.WriteLine("call: " + typeName + " has no public handler " + methodName + (parts.Length > 1 ? "(arg)" : "()"));
			return;
		}
		object[] args = null;
		if (parts.Length > 1)
		{
			var p = methods[0].GetParameters()[0].ParameterType;
			string a = parts[1].Trim();
			// Only int, float, bool and string parameters are accepted. Any other throws, and Run
			// prints the error.
			args = new object[] { p == typeof(int) ? int.Parse(a) : p == typeof(float) ? float.Parse(a, CultureInfo.InvariantCulture)
				: p == typeof(bool) ? bool.Parse(a) : p == typeof(string) ? (object)a : throw new ArgumentException("unsupported argument type " + p.Name) };
		}
		try
		{
			methods[0].Invoke(target, args);
		}
		catch (TargetInvocationException ex)
		{
			// A throwing handler is reported here, and the frame below still runs.
			Console.WriteLine(ex.InnerException.GetType().FullName + ": " + ex.InnerException.Message + "\n" + ex.InnerException.StackTrace);
		}
		PlayerLoop.Frame();
	}

	// The lock screen covers the menu: only its own controls take input while it is up.
	static bool LockedOut(GameObject target)
	{
		var lockScreen = UnityEngine.Object.FindObjectsOfType<LockScreen>().FirstOrDefault(s => s.isActiveAndEnabled);
		// IsChildOf is also true for the lock screen's own object.
		if (lockScreen == null || target.transform.IsChildOf(lockScreen.transform))
			return false;
		Console.WriteLine("the lock screen is up: " + target.name + " is covered");
		return true;
	}

	// ---- click NAME: the active Button on the object NAME ----
	static void Click(string name)
	{
		var go = FindActive(name, g => g.GetComponent<Button>() != null && g.GetComponent<Button>().isActiveAndEnabled);
		if (go == null)
		{
			Console.WriteLine("click: no active button " + name);
			return;
		}
		if (LockedOut(go))
			return;
		var button = go.GetComponent<Button>();
		if (!button.IsInteractable())
			Console.WriteLine("click: " + name + " is not interactable");
		else
			button.OnPointerClick(new PointerEventData(EventSystem.current));
		PlayerLoop.Frame();
	}

	static void TypeText(string rest)
	{
		string[] parts = rest.Split(new[] { ' ' }, 2);
		var go = FindActive(parts[0], g => g.GetComponent<InputField>() != null);
		if (go == null)
		{
			Console.WriteLine("type: no active input field " + parts[0]);
			return;
		}
		go.GetComponent<InputField>().text = parts.Length > 1 ? parts[1] : "";
	}

	// NAME, a path ending "Parent/Child", optionally "#k" for the k-th match in hierarchy order.
	static GameObject FindActive(string name, Func<GameObject, bool> accept)
	{
		return Find(name, accept, UnityEngine.Object.FindObjectsOfType<GameObject>());
	}

	static GameObject Find(string name, Func<GameObject, bool> accept, IEnumerable<GameObject> objects)
	{
		// "#k" counts from 1. A name starting with '#' or a k that is not a number keeps the whole
		// name, and nth is reset because TryParse leaves it at 0. A k of 0 or less never matches.
		int nth = 1, hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
			name = name.Substring(0, hash);
		else
			nth = 1;
		foreach (var go in objects)
			if (PathEndsWith(go.transform, name) && accept(go) && --nth == 0)
				return go;
		return null;
	}

	static bool PathEndsWith(Transform t, string path)
	{
		string[] names = path.Split('/');
		// This walks up from the last segment, so "A/B" matches any B whose parent is A, at any
		// depth.
		for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
			if (t == null || t.name != names[i])
				return false;
		return true;
	}

	// ---- goto / look ----
	// The player and the active object NAME; null (said why) when either is missing.
	static Transform PlayerAnd(string command, string name, out GameObject target)
	{
		var controller = UnityEngine.Object.FindObjectOfType<CharacterController>();
		target = FindActive(name, g => true);
		if (controller != null && target != null)
			return controller.transform;
		Console.WriteLine(command + ": " + (controller == null ? "no player in the scene" : "no active object " + name));
		return null;
	}

	static Vector3 Centre(GameObject go)
	{
		var collider = go.GetComponentInChildren<Collider>();
		return collider != null ? collider.bounds.center : go.transform.position;
	}

	// Walks the player (CharacterController.Move, a frame per step) to the object; triggers fire on the way. Not while MoveControl blocks movement.
	static void Goto(string name)
	{
		var player = PlayerAnd("goto", name, out GameObject target);
		if (player == null)
			return;
		if (MoveControl.Instance != null && MoveControl.Instance.BlockingMove)
		{
			Console.WriteLine("goto: the game blocks movement (MoveControl.BlockingMove), the player stays at " + Format(player.position));
			return;
		}
		var controller = player.GetComponent<CharacterController>();
		Vector3 goal = target.transform.position;
		// At most 36000 frames, which is 600 s at 60 frames a second, or 3.6 km at walking speed.
		int limit = 60 * 600;
		for (int frame = 0; frame < limit; frame++)
		{
			Vector3 d = goal - player.position;
			// Only horizontal distance counts; the height is left to the CharacterController.
			d.y = 0f;
			if (d.magnitude < 0.3f)
			{
				Console.WriteLine("at " + name + " " + Format(player.position));
				return;
			}
			player.rotation = Quaternion.Euler(0f, Quaternion.LookRotation(d).eulerAngles.y, 0f);
			Vector3 before = player.position;
			// At 1/60 s a frame this is 0.1 m a step, and the last step is shortened so it does
			// not overshoot.
			controller.Move(d.normalized * Mathf.Min(d.magnitude, WalkSpeed * PlayerLoop.FrameTime));
			PlayerLoop.Frame();
			// The comparison with null is also true for a player that was destroyed.
			if (player == null || !player.gameObject.activeInHierarchy)
			{
				PlayerLoop.Frame();
				Console.WriteLine("goto: the player left the scene, now in " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				return;
			}
			if (Time.timeScale == 0f)
			{
				Console.WriteLine("goto: stopped at " + Format(player.position) + ", the game is paused by a screen");
				return;
			}
			Vector3 moved = player.position - before;
			moved.y = 0f;
			// Less than 0.1 mm of horizontal movement in a frame counts as blocked.
			if (moved.magnitude < 0.0001f)
			{
				Console.WriteLine("goto: blocked at " + Format(player.position));
				return;
			}
		}
		Console.WriteLine("goto: not there after " + limit + " frames, at " + Format(player.position));
	}

	// Turns the body (yaw) and the camera (pitch) so the centre-screen ray meets the object.
	static void Look(string name)
	{
		var player = PlayerAnd("look", name, out GameObject target);
		if (player == null)
			return;
		var camera = player.GetComponentInChildren<Camera>().transform;
		Vector3 point = Centre(target), flat = point - player.position;
		flat.y = 0f;
		// When the object is straight above or below, the yaw is left as it is.
		if (flat.sqrMagnitude > 1e-6f)
			player.rotation = Quaternion.Euler(0f, Quaternion.LookRotation(flat).eulerAngles.y, 0f);
		Vector3 d = point - camera.position;
		// A positive pitch turns the camera down. For example, a point 2 m up and 2 m away gives
		// Atan2(2, 2) = 45°, so the pitch is -45°.
		float pitch = -Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
		camera.localRotation = Quaternion.Euler(pitch, 0f, 0f);
		PlayerLoop.Frame();
		Console.WriteLine("looking at " + name + " " + Format(point));
	}

	// ---- touch / drag: the touch screen over the HUD controls ----
	// The screen point of a UI object: the canvas is seen by the UI camera with a unit a pixel of a 720-high screen.
	static Vector2 ScreenPoint(GameObject go)
	{
		Vector3 p = go.transform.position;
		// On a 1080-high screen the scale is 1.5, so an x of 100 lands 150 px right of the centre.
		float scale = UnityEngine.Screen.height / 720f;
		return new Vector2(UnityEngine.Screen.width * 0.5f + p.x * scale, UnityEngine.Screen.height * 0.5f + p.y * scale);
	}

	// touch NAME [FRAMES]: a finger held on the object for some frames (1 by default).
	static void Touch(string rest)
	{
		string[] parts = rest.Split(' ');
		var go = FindActive(parts[0], g => g.transform is RectTransform);
		if (go == null)
		{
			Console.WriteLine("touch: no active UI object " + parts[0]);
			return;
		}
		Input.SetTouches(new UnityEngine.Touch { position = ScreenPoint(go) });
		PlayerLoop.RunFrames(parts.Length > 1 ? int.Parse(parts[1]) : 1);
		// Calling this with no touches lifts the finger.
		Input.SetTouches();
	}

	// drag NAME DX DY [FRAMES]: a finger put on the object, moved by (DX, DY) pixels, held some frames (30), lifted.
	static void Drag(string rest)
	{
		string[] parts = rest.Split(' ');
		var go = FindActive(parts[0], g => g.GetComponent<IDragHandler>() != null);
		if (go == null)
		{
			Console.WriteLine("drag: no active drag control " + parts[0]);
			return;
		}
		Vector2 start = ScreenPoint(go), end = start + new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
		var data = new PointerEventData(EventSystem.current) { position = start };
		// OnDrag gets one move to the end point, then the finger is held: 30 frames by default,
		// half a second.
		go.GetComponent<IBeginDragHandler>()?.OnBeginDrag(data);
		data.position = end;
		go.GetComponent<IDragHandler>().OnDrag(data);
		PlayerLoop.RunFrames(parts.Length > 3 ? int.Parse(parts[3]) : 30);
		go.GetComponent<IEndDragHandler>()?.OnEndDrag(data);
		PlayerLoop.Frame();
	}

	static string Format(Vector3 v)
	{
		return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);
	}

	// ---- screen: the active texts, buttons, partly filled images and images the game switches, in hierarchy order ----
	static void PrintScreen()
	{
		// The objects the game holds to switch on and off (its components' GameObject fields).
		var switched = new HashSet<object>(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.GetType().Assembly == typeof(PlayerStats).Assembly)
			.SelectMany(b => b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(GameObject)).Select(f => f.GetValue(b))));
		foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			var text = go.GetComponent<Text>();
			var parent = go.transform.parent;
			// A button's own first Text is printed as its caption, not as a separate text.
			bool label = parent != null && parent.GetComponent<Button>() != null && parent.GetComponentInChildren<Text>() == text;
			if (text != null && text.enabled && !label && !string.IsNullOrEmpty(text.text))
				Console.WriteLine("[Text] " + go.name + ": " + Flat(text.text));
			var button = go.GetComponent<Button>();
			if (button != null)   // a switched-off button still shows, it only takes no clicks
			{
				var caption = go.GetComponentInChildren<Text>();
				Console.WriteLine("[Button] " + go.name + (caption != null && !string.IsNullOrEmpty(caption.text) ? ": " + Flat(caption.text) : "") + Tint(go) + State(go) + (button.enabled ? "" : " (off)"));
			}
			var image = go.GetComponent<Image>();
			// A partly filled image is always listed; a full one only when the game holds it and
			// it is not a button.
			if (image != null && image.enabled && image.fillAmount < 1f)
				Console.WriteLine("[Image] " + go.name + " fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
			else if (image != null && image.enabled && button == null && switched.Contains(go))
				Console.WriteLine("[Image] " + go.name);
			// A picture placed on a picture (a marker on a map): where it is, and its turn if any.
			if (image != null && image.enabled && parent != null && parent.GetComponent<Image>() != null && ((RectTransform)go.transform).anchoredPosition != Vector2.zero)
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[Image] {0} at ({1:0.#}, {2:0.#}){3}", go.name, ((RectTransform)go.transform).anchoredPosition.x,
					((RectTransform)go.transform).anchoredPosition.y, go.transform.eulerAngles.z != 0f ? string.Format(CultureInfo.InvariantCulture, " turned {0:0}", go.transform.eulerAngles.z) : ""));
			var input = go.GetComponent<InputField>();
			if (input != null && input.enabled)
				Console.WriteLine("[InputField] " + go.name + ": " + input.text);
		}
	}

	// ---- sounds: every active audio source, its clip and the one-shots still sounding ----
	static void PrintSounds()
	{
		foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
		{
			var shots = source.PlayingOneShots;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[Audio] {0}:{1}{2}{3} volume {4:0.##}{5}", source.name,
				source.clip != null ? " " + source.clip.name + (source.isPlaying ? " playing" : " not playing") : "",
				shots.Length > 0 ? " one-shot " + string.Join(",", shots.Select(c => c.name)) : "", source.loop ? " loop" : "", source.volume, source.mute ? " muted" : ""));
		}
	}

	static string Rgb(Color c)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0:0.##};{1:0.##};{2:0.##}", c.r, c.g, c.b);
	}

	static string Flat(string text)
	{
		// Newlines are escaped so each item stays on one output line.
		return text.Replace("\n", "\\n");
	}

	// A button's animation away from its default state (e.g. the notepad's new-entry mark).
	static string State(GameObject go)
	{
		var animator = go.GetComponent<Animator>();
		var controller = animator != null && animator.isActiveAndEnabled ? animator.runtimeAnimatorController : null;
		if (controller == null)
			return "";
		int hash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
		string state = controller.lengths.Keys.Concat(controller.exits.Keys).FirstOrDefault(n => Animator.StringToHash(n) == hash);
		// The default state and a state whose name is not found both print nothing.
		return state == null || state == controller.defaultState ? "" : " (" + state + ")";
	}

	// A button's image tinted away from white (a gamepad highlight, a greyed offer).
	static string Tint(GameObject go)
	{
		var image = go.GetComponent<Image>();
		// Only exact white counts as untinted.
		if (image == null || image.color == Color.white)
			return "";
		return " (tint " + Rgb(image.color) + ")";
	}

	// Console output kept for Run's return value while it still goes to the console.
	sealed class Tee : TextWriter
	{
		/// <summary>
		/// TextWriter's other overloads end in these Write overrides, so the buffer keeps
		/// everything written.
		/// </summary>
		public readonly TextWriter Inner;
		readonly StringBuilder buffer = new StringBuilder();

		public Tee(TextWriter inner) { Inner = inner; }

		public override Encoding Encoding => Inner.Encoding;
		public int Length => buffer.Length;
		/// <summary>
		/// start must come from this same Tee; after Capture makes a new one, old offsets no longer
		/// apply.
		/// </summary>
		public string Since(int start) => buffer.ToString(start, buffer.Length - start);

		public override void Write(char value)
		{
			buffer.Append(value);
			Inner.Write(value);
		}

		public override void Write(string value)
		{
			buffer.Append(value);
			Inner.Write(value);
		}

		public override void WriteLine(string value)
		{
			buffer.Append(value).Append(Environment.NewLine);
			Inner.WriteLine(value);
		}
	}
}
