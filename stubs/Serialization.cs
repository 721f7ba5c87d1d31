// Stands in for Unity's serialization: filling a scene's serialized fields (scenes are not written here),
// the serialized-field copy of Instantiate, and the attribute types the game marks fields with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }

	internal static class Serialization
	{
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// every instance field of the type and its bases (private ones of the bases too)
		internal static FieldInfo[] AllFields(Type type)
		{
			if (s_Fields.TryGetValue(type, out FieldInfo[] r)) return r;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return s_Fields[type] = list.ToArray();
		}

		internal static bool IsSerialized(FieldInfo f) =>
			!f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
			&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

		static bool IsGame(Type t) => t.Assembly != s_Engine && !t.Assembly.FullName.StartsWith("System") && t.Assembly != typeof(object).Assembly;

		static bool IsSerializableClass(Type t) =>
			t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
			&& t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null;

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		// ---- serialized reference filling ----
		internal static void FillReferences(Component c)
		{
			if (c.m_Destroyed || !IsGame(c.GetType())) return;
			FillObject(c, c.gameObject, 0);
		}

		static void FillObject(object target, GameObject owner, int depth)
		{
			foreach (FieldInfo f in AllFields(target.GetType()))
			{
				if (!IsGame(f.DeclaringType) || !IsSerialized(f) || f.GetValue(target) != null) continue;
				object v = Blank(f.FieldType, f.Name, owner, depth);
				if (v != null) f.SetValue(target, v);
			}
		}

		internal static object Blank(Type t, string fieldName, GameObject owner, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t)) return Activator.CreateInstance(t);
			// Unity leaves an unassigned object reference null, but this stub fills it: a game
			// type gets the first object of that type found (or stays null under an asset root),
			// an engine GameObject or component gets a new child GameObject named after the field,
			// carrying a concrete component and made a RectTransform under a UI parent, and any
			// other engine object becomes a blank instance named after the field.
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (IsGame(t))
				{
					if (owner.transform.root.gameObject.m_IsAsset) return null;
					return PlayerLoop.FindObjects(t, true).FirstOrDefault();
				}
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
				if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				{
					Type concrete = Concrete(t);
					if (concrete == null) return null;
					var go = new GameObject(fieldName);
					go.transform.SetParentRaw(owner.transform);
					if (t == typeof(GameObject)) return go;
					if (owner.transform is RectTransform) go.transform.MakeRect();
					return go.AddComponent(concrete);
				}
				Type asset = Concrete(t);
				if (asset == null) return null;
				var a = (Object)(asset.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(asset, true) : RuntimeHelpers.GetUninitializedObject(asset));
				a.name = fieldName;
				return a;
			}
			if (depth < 7 && IsSerializableClass(t))
			{
				object o = Activator.CreateInstance(t);
				FillObject(o, owner, depth + 1);
				return o;
			}
			return null;
		}

		static Type Concrete(Type t)
		{
			if (!t.IsAbstract) return t;
			return s_Engine.GetTypes().FirstOrDefault(x => !x.IsAbstract && t.IsAssignableFrom(x) && x.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
		}

		// ---- Instantiate: copy the hierarchy, then the fields with references inside it remapped ----
		internal static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false, src.transform is RectTransform ? new RectTransform() : new Transform());
			go.m_Active = src.m_Active;
			go.layer = src.layer;
			go.tag = src.tag;
			Transform s = src.transform, d = go.transform;
			d.m_LocalPosition = s.m_LocalPosition; d.m_LocalRotation = s.m_LocalRotation; d.m_LocalScale = s.m_LocalScale;
			if (s is RectTransform sr && d is RectTransform dr) { dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta; }
			map[src] = go; map[s] = d;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform ch in s.m_Children)
				CopyHierarchy(ch.gameObject, map).transform.SetParentRaw(d);
			return go;
		}

		internal static void CopyFields(Dictionary<Object, Object> map)
		{
			foreach (var pair in map.ToArray())
			{
				if (!(pair.Key is Component) || pair.Key is Transform) continue;
				foreach (FieldInfo f in AllFields(pair.Key.GetType()))
				{
					Type dt = f.DeclaringType;
					if (dt == typeof(Object) || dt == typeof(Component) || dt == typeof(MonoBehaviour) || f.IsStatic) continue;
					if (IsGame(dt) ? !IsSerialized(f) : f.IsInitOnly) continue;
					f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map, 0));
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsArray)
			{
				var src = (Array)v;
				Array a = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) a.SetValue(CopyValue(src.GetValue(i), map, depth), i);
				return a;
			}
			if (IsList(t))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(CopyValue(e, map, depth));
				return l;
			}
			if (depth < 7 && t.IsClass && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
				&& t.GetConstructor(Type.EmptyTypes) != null && (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == s_Engine))
			{
				object c = Activator.CreateInstance(t);
				foreach (FieldInfo f in AllFields(t))
					if (IsSerialized(f)) f.SetValue(c, CopyValue(f.GetValue(v), map, depth + 1));
				return c;
			}
			return v;
		}
	}
}
