// Stand-in for the Unity engine: Transform (hierarchy, local and world placement) and RectTransform (its values).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each world value (position, rotation, lossyScale, TransformPoint) is recomputed on every
	/// read by walking up the parent chain from the local values, and SetParent keeps the engine's
	/// root list and activation in step. lossyScale here is the plain per-axis product of the
	/// parents' and own local scales, ignoring rotation, unlike Unity, whose lossyScale comes from
	/// the world matrix and shows skew under a rotated parent with non-uniform scale; SetParent
	/// with worldPositionStays inherits this when it rebuilds the local scale.
	/// </summary>
	public class Transform : Component
	{
		[NonSerialized] internal Vector3 m_LocalPosition;
		[NonSerialized] internal Quaternion m_LocalRotation = Quaternion.identity;
		[NonSerialized] internal Vector3 m_LocalScale = Vector3.one;
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

		// ---- hierarchy ----
		public Transform parent { get { return m_Parent; } }

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index) { return m_Children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent && !ReferenceEquals(p, null)) return;
			if (ReferenceEquals(p, null) && ReferenceEquals(m_Parent, null)) return;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (t == this) { Debug.LogError("Can't set the parent of a transform to itself or to one of its children"); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			GameObject go = m_GameObject;
			bool wasLive = go.IsLive;

			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else Engine.RemoveRoot(go);
			m_Parent = p;
			if (p != null)
			{
				p.m_Children.Add(this);
				if (go.m_InScene != p.gameObject.m_InScene) Engine.SetInScene(go, p.gameObject.m_InScene);
			}
			else if (go.m_InScene) Engine.AddRoot(go);

			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}

			bool nowLive = go.IsLive;
			if (wasLive && !nowLive) Engine.Deactivated(go);
			else if (!wasLive && nowLive) Engine.Activated(go);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) { Engine.SetRootIndex(m_GameObject, index); return; }
			List<Transform> s = m_Parent.m_Children;
			s.Remove(this);
			if (index < 0) index = 0;
			if (index > s.Count) index = s.Count;
			s.Insert(index, this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		// the k-th child of a name (only active ones if activeOnly)
		internal Transform FindDirectChild(string n, bool activeOnly = false, int k = 1)
		{
			foreach (Transform c in m_Children)
				if (!c.m_Destroyed && (!activeOnly || c.m_GameObject.activeSelf) && c.m_GameObject.name == n && --k == 0) return c;
			return null;
		}

		// the first active child of a name (GameObject.Find); `NAME#N` (the host's commands) the N-th active one
		internal Transform FindActiveChild(string n)
		{
			int hash = n.LastIndexOf('#'), k;
			if (hash < 0 || !int.TryParse(n.Substring(hash + 1), out k)) return FindDirectChild(n, true);
			return FindDirectChild(n.Substring(0, hash), true, k);
		}

		// a path of child names below this transform; inactive children too
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.FindDirectChild(part);
				if (t == null) return null;
			}
			return t;
		}
		[Obsolete] public Transform FindChild(string n) { return Find(n); }

		// ---- placement ----
		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = Quaternion.Normalize(value); } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
			set { localPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
			set { localRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
		}

		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
			return m_Parent != null ? m_Parent.TransformPoint(v) : v;
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = m_Parent != null ? m_Parent.InverseTransformPoint(p) : p;
			v = Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		public void Rotate(Vector3 eulers) { localRotation = m_LocalRotation * Quaternion.Euler(eulers); }

		internal virtual void CopyFrom(Transform src)
		{
			m_LocalPosition = src.m_LocalPosition;
			m_LocalRotation = src.m_LocalRotation;
			m_LocalScale = src.m_LocalScale;
		}
	}

	public class RectTransform : Transform
	{
		[NonSerialized] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[NonSerialized] internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[NonSerialized] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		[NonSerialized] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

		public Vector2 anchorMin { get { return m_AnchorMin; } set { Vector2 a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { Vector2 a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; } }
		public Vector2 pivot { get { return m_Pivot; } set { Vector2 a = anchoredPosition; m_Pivot = value; anchoredPosition = a; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { Vector2 a = anchoredPosition; m_SizeDelta = value; anchoredPosition = a; } }

		Vector2 ParentSize()
		{
			RectTransform p = m_Parent as RectTransform;
			return p != null ? p.rect.size : Vector2.zero;
		}

		// the rectangle in the local space of this transform (relative to the pivot)
		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize();
				Vector2 size = m_SizeDelta + Vector2.Scale(ps, m_AnchorMax - m_AnchorMin);
				return new Rect(-Vector2.Scale(m_Pivot, size), size);
			}
		}

		// where the anchors put the pivot, in the parent's local space
		Vector2 AnchorReference()
		{
			RectTransform p = m_Parent as RectTransform;
			if (p == null) return Vector2.zero;
			Rect pr = p.rect;
			Vector2 a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
			return pr.min + Vector2.Scale(pr.size, a);
		}

		public Vector2 anchoredPosition
		{
			get { return (Vector2)m_LocalPosition - AnchorReference(); }
			set { Vector2 r = AnchorReference(); m_LocalPosition = new Vector3(value.x + r.x, value.y + r.y, m_LocalPosition.z); }
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				Vector2 a = anchoredPosition;
				m_SizeDelta -= offset;
				anchoredPosition = a + Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				Vector2 a = anchoredPosition;
				m_SizeDelta += offset;
				anchoredPosition = a + Vector2.Scale(offset, m_Pivot);
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		internal override void CopyFrom(Transform src)
		{
			base.CopyFrom(src);
			RectTransform r = src as RectTransform;
			if (r == null) return;
			m_AnchorMin = r.m_AnchorMin;
			m_AnchorMax = r.m_AnchorMax;
			m_Pivot = r.m_Pivot;
			m_SizeDelta = r.m_SizeDelta;
		}
	}
}
