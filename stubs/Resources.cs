// Stands in for UnityEngine.Resources: files under <app>/Resources; "<path>.prefab" (plain XML, see DESIGN.md) is a
// GameObject template kept out of the scene, any other file (.xml...) a TextAsset. In a prefab, a reference value is a
// child path ("." = root), "@path" for another Resources asset, or for art (AudioClip, Sprite...) a blank one's name;
// lists/arrays of references are comma-separated; an Animator's runtimeAnimatorController is its spec (see
// RuntimeAnimatorController.Parse).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace UnityEngine
{

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		internal static void Forget() => s_Cache.Clear();
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Find(path, systemTypeInstance);
			return file == null ? null : Asset(file, systemTypeInstance);
		}
		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(Root, path);
			// Only a folder is read here, so a path naming a single asset file gives an empty
			// array in this stub, unlike Unity, where LoadAll on a file path returns the assets
			// held in that file.
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Where(f => Fits(f, type)).Select(f => Asset(f, type)).Where(o => o != null).ToArray();
		}

		static bool IsPrefab(string file) => file.EndsWith(".prefab", StringComparison.Ordinal);
		static bool Fits(string file, Type type) =>
			!file.EndsWith(".meta") && (IsPrefab(file) ? type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)
				: type.IsAssignableFrom(typeof(TextAsset)));

		static string Find(string path, Type type)
		{
			string full = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			return Directory.GetFiles(dir, name + ".*").OrderBy(f => IsPrefab(f) ? 0 : 1).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && Fits(f, type));
		}

		static Object Asset(string file, Type type)
		{
			if (!s_Cache.TryGetValue(file, out Object asset) || Object.IsNull(asset))
			{
				if (IsPrefab(file))
				{
					var doc = new XmlDocument();
					doc.Load(file);
					asset = LoadPrefab(doc.DocumentElement);
				}
				else asset = new TextAsset(File.ReadAllBytes(file));
				asset.name = Path.GetFileNameWithoutExtension(file);
				s_Cache[file] = asset;
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return asset;
		}

		// ---- the plain prefab XML ----
		static GameObject LoadPrefab(XmlElement root)
		{
			var go = new GameObject(root.GetAttribute("name"), true, new Transform());
			var refs = new List<KeyValuePair<Action<Object>, KeyValuePair<Type, string>>>();
			Build(go, root, refs);
			foreach (var r in refs)
			{
				string p = r.Value.Value;
				Transform t = p == "." || p == "" ? go.transform : go.transform.Find(p);
				if (t == null) throw new FormatException("Prefab " + go.name + ": no child " + p);
				Type ft = r.Value.Key;
				r.Key(ft == typeof(GameObject) ? (Object)t.gameObject : t.gameObject.GetComponent(ft));
			}
			foreach (Component c in PlayerLoop.Components(go, true).ToArray()) Serialization.FillReferences(c);
			return go;
		}

		static void Build(GameObject go, XmlElement e, List<KeyValuePair<Action<Object>, KeyValuePair<Type, string>>> refs)
		{
			go.name = e.GetAttribute("name");
			if (e.HasAttribute("layer")) go.layer = int.TryParse(e.GetAttribute("layer"), out int l) ? l : LayerMask.NameToLayer(e.GetAttribute("layer"));
			if (e.HasAttribute("tag")) go.tag = e.GetAttribute("tag");
			if (e.HasAttribute("active")) go.m_Active = bool.Parse(e.GetAttribute("active"));
			foreach (XmlElement ce in e.ChildNodes.OfType<XmlElement>())
			{
				if (ce.Name == "GameObject")
				{
					var child = new GameObject(ce.GetAttribute("name"));
					child.transform.SetParentRaw(go.transform);
					if (go.transform is RectTransform) child.transform.MakeRect();
					Build(child, ce, refs);
					continue;
				}
				Type type = ComponentType(ce.Name);
				object target = type == typeof(Transform) ? go.transform : type == typeof(RectTransform) ? go.transform.MakeRect() : go.GetComponent(type) ?? go.AddComponent(type);
				foreach (XmlAttribute a in ce.Attributes) Set(target, a.Name, a.Value, refs);
			}
		}

		static Type ComponentType(string name)
		{
			if (s_Types.TryGetValue(name, out Type t)) return t;
			Assembly engine = typeof(Object).Assembly;
			IEnumerable<Type> all = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == engine ? 1 : 0).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null); } });
			t = all.FirstOrDefault(x => typeof(Component).IsAssignableFrom(x) && !x.IsAbstract && (x.Name == name || x.FullName == name));
			if (t == null) throw new FormatException("Prefab: no component type " + name);
			return s_Types[name] = t;
		}

		// a field (public or [SerializeField], inherited private ones too) or a settable property
		static void Set(object target, string name, string value, List<KeyValuePair<Action<Object>, KeyValuePair<Type, string>>> refs)
		{
			FieldInfo f = Serialization.AllFields(target.GetType()).FirstOrDefault(x => x.Name == name && Serialization.IsSerialized(x));
			PropertyInfo p = f == null ? target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public) : null;
			if (f == null && (p == null || !p.CanWrite)) throw new FormatException("Prefab: " + target.GetType().Name + " has no field " + name);
			Type type = f != null ? f.FieldType : p.PropertyType;
			Action<object> assign = v => { if (f != null) f.SetValue(target, v); else p.SetValue(target, v); };
			Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			if (type == typeof(RuntimeAnimatorController))
				assign(RuntimeAnimatorController.Parse(value));
			else if (typeof(Object).IsAssignableFrom(type))
				Ref(refs, type, value, o => assign(o));
			else if (element != null && typeof(Object).IsAssignableFrom(element))
			{
				// a list of references: each a child path or an "@asset"
				string[] parts = value.Length == 0 ? new string[0] : value.Split(',');
				var list = (System.Collections.IList)Activator.CreateInstance(type.IsArray ? typeof(List<>).MakeGenericType(element) : type);
				for (int i = 0; i < parts.Length; i++) { list.Add(null); int at = i; Ref(refs, element, parts[i].Trim(), o => list[at] = o); }
				if (!type.IsArray) assign(list);
				else refs.Add(new KeyValuePair<Action<Object>, KeyValuePair<Type, string>>(o => { Array arr = Array.CreateInstance(element, list.Count); list.CopyTo(arr, 0); assign(arr); }, new KeyValuePair<Type, string>(typeof(GameObject), ".")));
			}
			else if (type.IsArray)
			{
				string[] parts = value.Length == 0 ? new string[0] : value.Split(',');
				Array arr = Array.CreateInstance(type.GetElementType(), parts.Length);
				for (int i = 0; i < parts.Length; i++) arr.SetValue(Convert(parts[i].Trim(), type.GetElementType()), i);
				assign(arr);
			}
			else assign(Convert(value, type));
		}

		// a reference: "@path" is another Resources asset (e.g. "@Items/bangage"), anything else a child path inside the prefab
		static void Ref(List<KeyValuePair<Action<Object>, KeyValuePair<Type, string>>> refs, Type type, string value, Action<Object> assign)
		{
			if (value.StartsWith("@")) assign(Load(value.Substring(1), type));
			else if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) assign((Object)Serialization.Blank(type, value, null, 0)); // missing art: a blank one
			else refs.Add(new KeyValuePair<Action<Object>, KeyValuePair<Type, string>>(assign, new KeyValuePair<Type, string>(type, value)));
		}

		internal static object Convert(string s, Type t)
		{
			var ci = CultureInfo.InvariantCulture;
			if (t == typeof(string)) return s;
			if (t == typeof(int)) return int.Parse(s, ci);
			if (t == typeof(float)) return float.Parse(s, ci);
			if (t == typeof(double)) return double.Parse(s, ci);
			if (t == typeof(long)) return long.Parse(s, ci);
			if (t == typeof(bool)) return bool.Parse(s);
			if (t.IsEnum) return Enum.Parse(t, s);
			float[] v = s.Split(';').Select(x => float.Parse(x, ci)).ToArray();
			if (t == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
			if (t == typeof(Vector2)) return new Vector2(v[0], v[1]);
			if (t == typeof(Quaternion)) return Quaternion.Euler(v[0], v[1], v[2]);
			if (t == typeof(Color)) return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
			throw new FormatException("Prefab: can't set a " + t.Name + " from \"" + s + "\"");
		}
	}
}
