// Stands in for Unity's player loop: scene registry and loading, the frame (fixed steps, Update, coroutines, LateUpdate,
// end-of-frame destroys and loads), message calls by reflection, coroutines and their yield instructions, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public const float FrameTime = 1f / 60f;
		public static bool QuitRequested { get; internal set; }

		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		internal static bool s_Building, s_InFrame, s_EndOfFrame;
		static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
		static int s_PendingScene = -1;
		static AsyncOperation s_PendingOp;
		internal static Scene s_ActiveScene = new Scene(-1, "");
		static float s_FixedAccumulator;

		// ---- host-facing ----
		public static void RegisterScene(string name, Action build)
		{
			s_Scenes.RemoveAll(s => s.Key == name);
			s_Scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static void Reset()
		{
			foreach (GameObject go in s_Roots.ToArray()) DestroyNow(go);
			s_Roots.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear();
			Physics.s_Colliders.Clear(); Physics.s_Contacts.Clear(); NavMeshAgent.s_Agents.Clear();
			s_PendingScene = -1; s_PendingOp = null; s_Building = s_InFrame = s_EndOfFrame = false;
			s_ActiveScene = new Scene(-1, "");
			s_FixedAccumulator = 0f;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Resources.Forget();
			PlayerPrefs.Forget();
		}

		// the player going to the background (true) and back (false): OnApplicationPause to every active script
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) Send(mb, "OnApplicationPause", paused);
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Frame()
		{
			s_InFrame = true;
			try
			{
				if (s_PendingScene >= 0) LoadPending();
				Time.BeginFrame();
				float dt = Time.deltaTime;
				s_FixedAccumulator += dt;
				while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
				{
					s_FixedAccumulator -= Time.fixedDeltaTime;
					Time.s_InFixed = true;
					RunStarts();
					Physics.MarkPaths();
					Call("FixedUpdate");
					Physics.Step();
					StepCoroutines(Coroutine.Wait.FixedUpdate);
					Time.s_InFixed = false;
				}
				RunStarts();
				Call("Update");
				StepCoroutines(Coroutine.Wait.Update);
				NavMeshAgent.StepAll();
				RunStarts();
				Call("LateUpdate");
				s_EndOfFrame = true;
				StepCoroutines(Coroutine.Wait.EndOfFrame);
				s_EndOfFrame = false;
				RunDestroys();
				if (s_PendingScene >= 0) LoadPending();
				Input.EndFrame();
			}
			finally { s_InFrame = false; s_EndOfFrame = false; Time.s_InFixed = false; }
		}

		// ---- scenes ----
		internal static int SceneIndex(string name) => s_Scenes.FindIndex(s => s.Key == name);

		internal static AsyncOperation RequestLoad(int index, string what)
		{
			if (index < 0 || index >= s_Scenes.Count)
			{
				Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			s_PendingScene = index;
			s_PendingOp = new AsyncOperation();
			return s_PendingOp;
		}

		static void LoadPending()
		{
			int index = s_PendingScene;
			AsyncOperation op = s_PendingOp;
			s_PendingScene = -1; s_PendingOp = null;
			foreach (GameObject go in s_Roots.ToArray())
				if (!go.m_DontDestroy) DestroyNow(go);
			s_DestroyQueue.RemoveAll(d => Object.IsNull(d.Key));
			s_ActiveScene = new Scene(index, s_Scenes[index].Key);
			var before = new HashSet<GameObject>(s_Roots);
			s_Building = true;
			try { s_Scenes[index].Value(); }
			finally { s_Building = false; }
			GameObject[] built = s_Roots.Where(g => !before.Contains(g)).ToArray();
			foreach (GameObject root in built)
				foreach (Component c in Components(root, true).ToArray())
					Serialization.FillReferences(c);
			foreach (GameObject root in s_Roots.ToArray()) Activate(root);
			op.Complete();
		}

		// ---- lifecycle ----
		internal static IEnumerable<Component> Components(GameObject go, bool includeInactive)
		{
			if (!includeInactive && !go.m_Active) yield break;
			foreach (Component c in go.m_Components.ToArray()) yield return c;
			foreach (Transform ch in go.transform.m_Children.ToArray())
				foreach (Component c in Components(ch.gameObject, includeInactive)) yield return c;
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
			if (!mb.m_Awoken) { mb.m_Awoken = true; Send(mb, "Awake"); }
			if (mb.enabled && !mb.m_EnableSent && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) { mb.m_EnableSent = true; Send(mb, "OnEnable"); }
		}

		// Awake / OnEnable for what just became active in the hierarchy
		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in Components(go, false))
				if (c is MonoBehaviour mb) Wake(mb);
				else if (c is Behaviour b) b.OnEnabledChanged();
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in Components(go, true))
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb);
					if (mb.m_EnableSent) { mb.m_EnableSent = false; Send(mb, "OnDisable"); }
				}
				else if (c is Behaviour b) b.OnEnabledChanged();
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in s_Coroutines.ToArray()) if (co.m_Owner == mb) co.Stop();
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				Component[] all = Components(go, true).ToArray();
				foreach (Component c in all)
					if (c is MonoBehaviour mb)
					{
						StopCoroutines(mb);
						if (mb.m_EnableSent) { mb.m_EnableSent = false; Send(mb, "OnDisable"); }
					}
				foreach (Component c in all)
					if (c is MonoBehaviour mb && mb.m_Awoken) Send(mb, "OnDestroy");
				if (go.m_Destroyed) return;
				go.transform.SetParentRaw(null);
				s_Roots.Remove(go);
				foreach (Component c in Components(go, true).ToArray()) { Forget(c); c.m_GameObject.m_Destroyed = true; }
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb);
					if (mb.m_EnableSent) { mb.m_EnableSent = false; Send(mb, "OnDisable"); }
					if (mb.m_Awoken) Send(mb, "OnDestroy");
				}
				c.m_GameObject.m_Components.Remove(c);
				Forget(c);
			}
			else obj.m_Destroyed = true;
		}

		static void Forget(Component c)
		{
			if (c is MonoBehaviour mb) s_Behaviours.Remove(mb);
			if (c is Collider col) Physics.s_Colliders.Remove(col);
			if (c is NavMeshAgent nav) NavMeshAgent.s_Agents.Remove(nav);
			c.m_Destroyed = true;
		}

		static void RunDestroys()
		{
			var due = s_DestroyQueue.Where(d => d.Value <= Time.time).ToList();
			s_DestroyQueue.RemoveAll(d => d.Value <= Time.time);
			foreach (var d in due) DestroyNow(d.Key);
		}

		// ---- finding ----
		internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
		{
			foreach (GameObject root in s_Roots.ToArray())
				foreach (GameObject go in Walk(root, includeInactive)) yield return go;
		}
		static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
		{
			if (go.m_Destroyed || (!includeInactive && !go.m_Active)) yield break;
			yield return go;
			foreach (Transform ch in go.transform.m_Children.ToArray())
				foreach (GameObject g in Walk(ch.gameObject, includeInactive)) yield return g;
		}
		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			if (type == typeof(GameObject)) return AllObjects(includeInactive).Cast<Object>();
			return AllObjects(includeInactive).SelectMany(go => go.m_Components).Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).Cast<Object>();
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				if (m != null) break;
			}
			return s_Methods[(type, name)] = m;
		}

		internal static bool Send(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator e && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { LogException(ex.InnerException ?? ex); }
			return true;
		}

		internal static void LogException(Exception ex) => Console.Out.WriteLine(ex.GetType().FullName + ": " + ex.Message + "\n" + ex.StackTrace);

		static bool Runs(MonoBehaviour mb) => !mb.m_Destroyed && mb.m_Started && mb.enabled && mb.m_GameObject.activeInHierarchy;

		static void Call(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb)) Send(mb, message);
		}

		// again while a Start enables scripts that have not started yet
		static void RunStarts()
		{
			for (bool more = true; more;)
			{
				more = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
					if (!mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.enabled && mb.m_GameObject.activeInHierarchy)
					{
						mb.m_Started = more = true;
						Send(mb, "Start");
					}
			}
		}

		static void StepCoroutines(Coroutine.Wait phase)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (!co.m_Done && co.Ready(phase)) co.Advance();
		}
	}

	public static class Time
	{
		/// <summary>
		/// Keeps the frame's time even inside FixedUpdate in this stub, unlike Unity, where
		/// Time.time read from FixedUpdate returns Time.fixedTime.
		/// </summary>
		public static float time { get; private set; }
		public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Internal here, so scripts cannot set it, unlike Unity, where Time.fixedDeltaTime is a
		/// public read/write property.
		/// </summary>
		internal static float fixedDeltaTime = 0.02f;
		/// <summary>
		/// Advances by FrameTime once per frame in this stub instead of following the real clock as
		/// in Unity, so it stays the same within a frame and WaitForSecondsRealtime counts whole
		/// frames.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		static float s_TimeScale = 1f;
		public static float timeScale
		{
			get => s_TimeScale;
			set { if (value < 0f) throw new ArgumentException("Time.timeScale is out of range. Needs to be between 0 and 100."); s_TimeScale = value; }
		}
		static float s_DeltaTime;
		internal static bool s_InFixed;

		internal static void BeginFrame()
		{
			frameCount++;
			// Every frame lasts exactly FrameTime, scaled by timeScale, in this stub, unlike
			// Unity, which measures the real time between frames.
			s_DeltaTime = PlayerLoop.FrameTime * s_TimeScale;
			unscaledDeltaTime = PlayerLoop.FrameTime;
			time += s_DeltaTime;
			unscaledTime += PlayerLoop.FrameTime;
			realtimeSinceStartup += PlayerLoop.FrameTime;
		}
		internal static void Reset()
		{
			time = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = s_DeltaTime = 0f;
			frameCount = 0;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			s_InFixed = false;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_Until;
		public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < m_Until;
	}

	public class AsyncOperation : YieldInstruction
	{
		bool m_Done;
		public bool isDone => m_Done;
		/// <summary>
		/// Jumps straight from 0 to 1 in this stub, unlike Unity, where progress rises in steps
		/// while a scene loads.
		/// </summary>
		public float progress => m_Done ? 1f : 0f;
		internal void Complete() { m_Done = true; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Update, FixedUpdate, EndOfFrame }
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal bool m_Done;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		Wait m_Wait;
		int m_Frame;              // not before this frame
		float m_Until;            // WaitForSeconds: scaled time
		object m_On;              // Coroutine / AsyncOperation waited on

		internal Coroutine(MonoBehaviour owner, IEnumerator root) { m_Owner = owner; m_Root = root; m_Stack.Push(root); }

		internal void Stop() { m_Done = true; PlayerLoop.s_Coroutines.Remove(this); }

		internal bool Ready(Wait phase)
		{
			if (phase != m_Wait || Time.frameCount < m_Frame) return false;
			if (m_Owner.m_Destroyed) { Stop(); return false; }
			if (m_Until > 0f && Time.time < m_Until) return false;
			if (m_On is Coroutine c && !c.m_Done) return false;
			if (m_On is AsyncOperation op && !op.isDone) return false;
			return true;
		}

		internal void Advance()
		{
			m_Until = 0f; m_On = null;
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { PlayerLoop.LogException(ex); Stop(); return; }
				if (m_Done) return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				int next = Time.frameCount + 1;
				switch (y)
				{
					case IEnumerator e: m_Stack.Push(e); continue;
					case WaitForEndOfFrame _:
						m_Wait = Wait.EndOfFrame;
						m_Frame = PlayerLoop.s_InFrame && !PlayerLoop.s_EndOfFrame ? Time.frameCount : next;
						return;
					case WaitForSeconds w: m_Wait = Wait.Update; m_Frame = next; m_Until = Time.time + w.m_Seconds; return;
					case Coroutine c: m_Wait = Wait.Update; m_Frame = next; m_On = c; return;
					case AsyncOperation op: m_Wait = Wait.Update; m_Frame = next; m_On = op; return;
					default: m_Wait = Wait.Update; m_Frame = next; return;
				}
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly int m_Index; readonly string m_Name;
		internal Scene(int index, string name) { m_Index = index; m_Name = name; }
		public string name => m_Name;
		public int buildIndex => m_Index;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => PlayerLoop.s_ActiveScene;
		public static void LoadScene(string sceneName) => PlayerLoop.RequestLoad(PlayerLoop.SceneIndex(sceneName), sceneName);
		public static void LoadScene(int sceneBuildIndex) => PlayerLoop.RequestLoad(sceneBuildIndex, sceneBuildIndex.ToString());
		/// <summary>
		/// Loads just as LoadScene does here: the whole scene is built at once at the end of the
		/// current frame or the start of the next. Unity instead spreads an async load over several
		/// frames in the background.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName) => PlayerLoop.RequestLoad(PlayerLoop.SceneIndex(sceneName), sceneName);
	}
}
