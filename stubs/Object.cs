// Stands in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour: the object model, its lifecycle and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		int m_Id = ++s_NextId;
		string m_Name = "";
		internal bool m_Destroyed;

		public virtual string name { get => m_Name; set => m_Name = value; }
		public int GetInstanceID() => m_Id;

		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && m_Destroyed;
		public override int GetHashCode() => m_Id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// ---- Instantiate ----
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);

		static Object Clone(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is GameObject g ? g : (original as Component)?.gameObject;
			if (src == null)
			{
				// an asset (texture, material...): a field-by-field copy
				var copy = (Object)original.MemberwiseClone();
				copy.m_Id = ++s_NextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = Serialization.CopyHierarchy(src, map);
			clone.name = src.name + "(Clone)";
			Serialization.CopyFields(map);
			clone.transform.position = src.transform.position;
			clone.transform.rotation = src.transform.rotation;
			if (!PlayerLoop.s_Building)
			{
				foreach (Object o in map.Values)
					if (o is Component c) Serialization.FillReferences(c);
				PlayerLoop.Activate(clone);
			}
			return original is GameObject ? clone : map[original];
		}

		// ---- Destroy ----
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			PlayerLoop.s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyObject(Object obj) => Destroy(obj, 0f);
		public static void DestroyObject(Object obj, float t) => Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A child marks its whole root here; Unity applies this only to root objects and gives
			// a warning for any other.
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		// ---- Find ----
		public static Object FindObjectOfType(Type type) => PlayerLoop.FindObjects(type, false).FirstOrDefault();
		public static Object[] FindObjectsOfType(Type type) => PlayerLoop.FindObjects(type, false).ToArray();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => PlayerLoop.FindObjects(typeof(T), false).Cast<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_IsAsset;        // prefab template: never in the scene
		internal bool m_DontDestroy;
		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity throws when a tag that is not
		/// defined in its tag list is set.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(new Transform());
			PlayerLoop.s_Roots.Add(this);
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset, Transform transform)
		{
			this.name = name;
			m_IsAsset = asset;
			Attach(transform);
			if (!asset) PlayerLoop.s_Roots.Add(this);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour mb) PlayerLoop.s_Behaviours.Add(mb);
			if (c is Collider col) Physics.s_Colliders.Add(col);
			if (c is NavMeshAgent nav) NavMeshAgent.s_Agents.Add(nav);
		}

		public Transform transform => (Transform)m_Components[0];
		public GameObject gameObject => this;
		public bool activeSelf => m_Active;
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || m_IsAsset) return false;
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.m_Active || t.gameObject.m_IsAsset) return false;
				return true;
			}
		}
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			m_Active = value;
			bool now = activeInHierarchy;
			if (PlayerLoop.s_Building) return;
			if (!was && now) PlayerLoop.Activate(this);
			else if (was && !now) PlayerLoop.Deactivate(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			// Asking for a Transform returns the existing one, whereas Unity refuses a second
			// Transform and returns null.
			if (type == typeof(RectTransform) || type == typeof(Transform))
			{
				if (type == typeof(RectTransform)) transform.MakeRect();
				return transform;
			}
			if (type.Namespace != null && (type.Namespace.StartsWith("UnityEngine.UI") || type.Namespace == "UnityEngine.EventSystems"))
				transform.MakeRect();
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (PlayerLoop.s_Building || transform.root.gameObject.m_IsAsset) return c;
			Serialization.FillReferences(c);
			if (activeInHierarchy && c is MonoBehaviour mb) PlayerLoop.Wake(mb);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		internal Component[] GetComponents(Type type) => m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();

		internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (Component c in GetComponents(type)) yield return c;
			foreach (Transform ch in transform.m_Children.ToArray())
				foreach (Component c in ch.gameObject.InChildren(type, includeInactive)) yield return c;
		}
		public Component GetComponentInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).FirstOrDefault();
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive).ToArray();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null && t.gameObject.activeInHierarchy) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));


		// ---- find ----
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in PlayerLoop.AllObjects(false))
				{
					if (go.name != parts[0] || (rooted && go.transform.parent != null)) continue;
					Transform t = go.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return PlayerLoop.AllObjects(false).FirstOrDefault(go => go.name == name);
		}
	}


	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject.transform;
		public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
		public bool CompareTag(string t) => m_GameObject.tag == t;

		public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponentInChildren(Type type, bool includeInactive) => m_GameObject.GetComponentInChildren(type, includeInactive);
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public Component GetComponentInParent(Type type) => m_GameObject.GetComponentInParent(type);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				OnEnabledChanged();
			}
		}
		public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
		internal virtual void OnEnabledChanged() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_EnableSent;

		internal override void OnEnabledChanged()
		{
			if (PlayerLoop.s_Building || !m_Awoken || m_GameObject == null || !m_GameObject.activeInHierarchy) return;
			if (enabled && !m_EnableSent) { m_EnableSent = true; PlayerLoop.Send(this, "OnEnable"); }
			else if (!enabled && m_EnableSent) { m_EnableSent = false; PlayerLoop.Send(this, "OnDisable"); }
		}


		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			PlayerLoop.s_Coroutines.Add(co);
			co.Advance();
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines()
		{
			foreach (Coroutine co in PlayerLoop.s_Coroutines.ToArray())
				if (co.m_Owner == this) co.Stop();
		}

	}
}
