// Stand-in for UnityEngine.Transform and RectTransform (every GameObject gets a RectTransform).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentT == null ? localPos : parentT.TransformPoint(localPos);
			set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? localRot : parentT.rotation * localRot;
			set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		/// <summary>
		/// Scales multiply component by component here, and rotation between levels is ignored.
		/// Unity derives lossyScale from the full world matrix, so the results differ when a
		/// rotated child sits under a parent with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

		/// <summary>Local point to world: this level's scale, rotation, translation, then the parent's.</summary>
		public Vector3 TransformPoint(Vector3 p)
		{
			var v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			var v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		internal bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT)) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent would make a cycle"); return; }
			bool was = go.activeInHierarchy;
			SetParentQuiet(p, worldPositionStays);
			bool now = go.activeInHierarchy;
			if (!was && now) Runtime.Activate(go);
			else if (was && !now) Runtime.Deactivate(go);
		}
		/// <summary>Re-parents without activation messages (Instantiate activates the copy itself).</summary>
		internal void SetParentQuiet(Transform p, bool worldPositionStays)
		{
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			if (parentT != null) Runtime.RemoveRef(parentT.children, this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
		}

		/// <summary>A child by name, or by path "a/b" below this transform (inactive children too).</summary>
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in t.children) if (!c.destroyed && c.go.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string n) => Find(n);

		public IEnumerator GetEnumerator() { for (int i = 0; i < children.Count; i++) yield return children[i]; }

		internal virtual void CopyFrom(Transform o) { localPos = o.localPos; localRot = o.localRot; localScl = o.localScl; }
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		/// <summary>Maps to localPosition x/y.</summary>
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		/// <summary>Size from sizeDelta, centred on the pivot (0.5, 0.5).</summary>
		public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);

		internal override void CopyFrom(Transform o)
		{
			base.CopyFrom(o);
			if (o is RectTransform r) sizeDelta = r.sizeDelta;
		}
	}
}
