// Stands in for UnityEngine.Input, KeyCode and Touch: the host sets keys, axes, joystick names and touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27, Space = 32, N = 110, F5 = 286, F12 = 293, JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339 }


	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static string[] s_Joysticks = new string[0];
		static Touch[] s_Touches = new Touch[0];

		// ---- host-facing ----
		// down for the next frame only
		public static void PressKey(KeyCode key) => s_Down.Add(key);
		public static void SetAxis(string name, float value) => s_Axes[name] = value;
		public static void SetJoystickNames(params string[] names) => s_Joysticks = names ?? new string[0];
		public static void SetTouches(params Touch[] touches) => s_Touches = touches ?? new Touch[0];

		internal static void EndFrame() => s_Down.Clear();
		internal static void Reset()
		{
			s_Down.Clear(); s_Axes.Clear();
			s_Joysticks = new string[0]; s_Touches = new Touch[0];
		}

		// ---- game-facing ---- (a key is held only in the frame it is pressed)
		public static bool GetKey(KeyCode key) => s_Down.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
		public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
		/// <summary>
		/// An unset axis gives 0 and the set value comes back unsmoothed, whereas Unity smooths
		/// GetAxis and throws for an axis missing from its input settings.
		/// </summary>
		public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
		public static float GetAxisRaw(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? (v > 0f ? 1f : v < 0f ? -1f : 0f) : 0f;
		public static string[] GetJoystickNames() => (string[])s_Joysticks.Clone();
		public static Touch[] touches => (Touch[])s_Touches.Clone();
		public static int touchCount => s_Touches.Length;

		// Unity's key names for joystick buttons: "joystick button 9"
		static KeyCode Key(string name)
		{
			string[] p = name.Split(' ');
			if (p.Length == 3 && p[0] == "joystick" && p[1] == "button") return KeyCode.JoystickButton0 + int.Parse(p[2]);
			// Only joystick button names are known here; names Unity also accepts, such as space
			// or escape, throw in this stub.
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
