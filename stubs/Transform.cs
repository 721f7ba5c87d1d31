// Stands in for UnityEngine.Transform, RectTransform and RectTransformUtility: hierarchy, local/world position, rotation, scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		// ---- hierarchy ----
		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this) return;
			GameObject go = gameObject;
			bool was = go.activeInHierarchy;
			Reparent(p, worldPositionStays);
			bool now = go.activeInHierarchy;
			if (PlayerLoop.s_Building) return;
			if (!was && now) PlayerLoop.Activate(go);
			else if (was && !now) PlayerLoop.Deactivate(go);
		}
		internal void Reparent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			SetParentRaw(p);
			if (!worldPositionStays) return;
			position = pos; rotation = rot;
			Vector3 ps = p != null ? p.lossyScale : Vector3.one;
			m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}
		static float Div(float a, float b) => b == 0f ? a : a / b;

		internal void SetParentRaw(Transform p)
		{
			GameObject go = gameObject;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else PlayerLoop.s_Roots.Remove(go);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else if (!go.m_IsAsset && !go.m_Destroyed) PlayerLoop.s_Roots.Add(go);
		}

		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount => m_Children.Count;
		public Transform GetChild(int index) => m_Children[index];
		public IEnumerator GetEnumerator() => new List<Transform>(m_Children).GetEnumerator();
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				if (part == "..") next = t.m_Parent;
				else foreach (Transform c in t.m_Children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		List<Transform> Siblings => m_Parent != null ? m_Parent.m_Children : null;
		public void SetSiblingIndex(int index)
		{
			// a root transform keeps its place here, while Unity reorders root objects within the
			// scene.
			if (Siblings == null) return;
			Siblings.Remove(this);
			Siblings.Insert(Mathf.Clamp(index, 0, Siblings.Count), this);
		}

		// ---- local values ----
		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = Quaternion.Normalize(value); }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

		// ---- world values ----
		public Vector3 position
		{
			get => m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition;
			set => m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value;
		}
		public Quaternion rotation
		{
			get => m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
			set => m_LocalRotation = Quaternion.Normalize(m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value);
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// the product of the local scales, axis by axis, up the chain; Unity derives lossyScale
		/// from the world matrix, so the two differ once a rotated parent is scaled unevenly.
		/// </summary>
		public Vector3 lossyScale => m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale;

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent != null ? m_Parent.TransformPoint(local) : local;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public void Translate(Vector3 t) => Translate(t, Space.Self);
		public void Translate(Vector3 t, Space relativeTo) => position += relativeTo == Space.World ? t : TransformDirection(t);

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		// the GameObject's transform becomes a RectTransform (UI objects), keeping its place and values
		internal RectTransform MakeRect()
		{
			if (this is RectTransform r) return r;
			GameObject go = gameObject;
			var rt = new RectTransform { m_LocalPosition = m_LocalPosition, m_LocalRotation = m_LocalRotation, m_LocalScale = m_LocalScale, m_Parent = m_Parent };
			rt.m_GameObject = go;
			rt.m_Children.AddRange(m_Children);
			foreach (Transform c in m_Children) c.m_Parent = rt;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = rt;
			go.m_Components[0] = rt;
			m_Children.Clear();
			return rt;
		}
	}

	// Plain values: no layout pass; rect is sizeDelta around the pivot.
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		/// <summary>
		/// plain local x and y here; Unity measures it from the anchors' reference point, so the
		/// two agree only while the anchors meet at the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
			set { m_LocalPosition.x = value.x; m_LocalPosition.y = value.y; }
		}
		/// <summary>
		/// anchors are ignored; Unity adds the parent's size times (anchorMax - anchorMin) to
		/// sizeDelta, so this matches only while anchorMin equals anchorMax, e.g. the default 100
		/// by 100 gives (-50, -50, 100, 100).
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}

	// screen points onto a RectTransform's plane: directly for an overlay canvas (no camera), else along the camera's ray
	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (cam == null) world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			else
			{
				Ray ray = cam.ScreenPointToRay(screenPoint);
				Vector3 n = rect.forward;
				float den = Vector3.Dot(ray.direction, n);
				if (Mathf.Abs(den) < 1E-6f) return false;
				float d = Vector3.Dot(rect.position - ray.origin, n) / den;
				if (d < 0f) return false;
				world = ray.GetPoint(d);
			}
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
			ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 p) && rect.rect.Contains(p);
	}
}
