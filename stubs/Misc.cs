// Stands in for UnityEngine.Debug, Application, PlayerPrefs, Random, LayerMask, SystemInfo, SystemLanguage, TextAsset and Camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message);
		public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
		// pauses the editor: nothing to do in a player
		public static void Break() { }
	}


	public enum SystemLanguage { English = 10, Russian = 30 }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("NS_DATA_PATH");
				if (string.IsNullOrEmpty(p))
					p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "NuclearSunset");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string dataPath => Path.Combine(AppContext.BaseDirectory, "NuclearSunset_Data");
		public static int targetFrameRate { get; set; } = -1;

		public static void Quit() => PlayerLoop.QuitRequested = true;
		/// <summary>
		/// Only logs the URL, whereas Unity opens it with the system's default handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		// nothing is drawn: the screen's picture is a blank PNG of its size (the file is logged)
		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
			Debug.Log("CaptureScreenshot: " + filename);
		}

		public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
		public static string loadedLevelName => SceneManager.GetActiveScene().name;
		public static void LoadLevel(string name) => SceneManager.LoadScene(name);
		public static void LoadLevel(int index) => SceneManager.LoadScene(index);
		public static AsyncOperation LoadLevelAsync(string name) => SceneManager.LoadSceneAsync(name);
	}

	// kept in <persistentDataPath>/PlayerPrefs.xml, read on first use, written on each change and on Save
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_File;

		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.xml");
				if (s_Values != null && s_File == file) return s_Values;
				s_File = file;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(file))
				{
					var doc = new XmlDocument();
					doc.Load(file);
					foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
					{
						string k = e.GetAttribute("key"), v = e.GetAttribute("value");
						s_Values[k] = e.Name == "int" ? int.Parse(v, CultureInfo.InvariantCulture) : e.Name == "float" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
					}
				}
				return s_Values;
			}
		}
		internal static void Forget() { s_Values = null; }

		public static void Save()
		{
			Dictionary<string, object> values = Values;
			var doc = new XmlDocument();
			XmlElement root = doc.CreateElement("prefs");
			doc.AppendChild(root);
			foreach (var kv in values)
			{
				XmlElement e = doc.CreateElement(kv.Value is int ? "int" : kv.Value is float ? "float" : "string");
				e.SetAttribute("key", kv.Key);
				e.SetAttribute("value", Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
				root.AppendChild(e);
			}
			doc.Save(s_File);
		}
		/// <summary>
		/// Each change rewrites the file at once, whereas Unity keeps changes in memory until Save
		/// or quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
	}

	public static class Random
	{
		static System.Random s_Rng = new System.Random();
		public static void InitState(int seed) { s_Rng = new System.Random(seed); }
		/// <summary>
		/// Max is never returned here because NextDouble stays below 1, while Unity's float Range
		/// includes max.
		/// </summary>
		public static float Range(float min, float max) => min + (max - min) * (float)s_Rng.NextDouble();
		public static int Range(int min, int max) => max <= min ? min : s_Rng.Next(min, max);
		public static Vector2 insideUnitCircle
		{
			get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt((float)s_Rng.NextDouble()); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
		}
	}

	public struct LayerMask
	{
		// the game's layers (Unity's built-in ones at 0..5)
		static readonly string[] s_Names = new string[32];
		static LayerMask()
		{
			s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
			s_Names[9] = "Items"; s_Names[10] = "Player"; s_Names[11] = "NPC"; s_Names[12] = "EnemyRagdoll"; s_Names[13] = "NonCombatant"; s_Names[14] = "Plant"; s_Names[15] = "Cave";
		}
		int m_Mask;
		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";
		public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public static class SystemInfo
	{
		// stable for this machine and user
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				using (SHA1 sha = SHA1.Create())
					return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(id + "/" + Environment.UserName)).Select(b => b.ToString("x2")));
			}
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
				internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
			}


	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float farClipPlane = 1000f;
		/// <summary>
		/// Read-only and taken from the screen size, or 1 when the height is 0, whereas Unity's
		/// aspect can be set and follows the camera's pixel rectangle.
		/// </summary>
		public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

		// the enabled, active camera tagged MainCamera, else the first enabled one
		public static Camera main
		{
			get
			{
				Camera[] all = PlayerLoop.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray();
				// Falls back to the first enabled camera when none is tagged MainCamera, whereas
				// Unity returns null in that case.
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}

		public Ray ViewportPointToRay(Vector3 p)
		{
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			var local = new Vector3((p.x * 2f - 1f) * h * aspect, (p.y * 2f - 1f) * h, 1f);
			// The ray starts at the camera's position, whereas Unity starts it on the near clip
			// plane.
			return new Ray(transform.position, transform.TransformDirection(local));
		}
		public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Mathf.Max(1, Screen.width), p.y / Mathf.Max(1, Screen.height), p.z);
	}
}
