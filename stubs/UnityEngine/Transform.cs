/*
 * Stand-in for Unity's Transform: the parent/child hierarchy with local and world position,
 * rotation and scale (world values composed through the parents, as in Unity).
 */
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }
	/// <summary>The uGUI transform; the stand-in lays nothing out.</summary>
	public class RectTransform : Transform { public Vector2 sizeDelta, anchoredPosition, pivot, anchorMin, anchorMax; }

	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		/// <summary>
		/// Nothing in this stub sets hasChanged when the transform moves, unlike Unity, which sets
		/// it to true on any change of position, rotation, scale or parent.
		/// </summary>
		public bool hasChanged { get; set; }

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent)) return;
			// As in Unity, an object can't become its own parent or its descendant's child.
			for (var t = p; t != null; t = t._parent)
				if (ReferenceEquals(t, this)) { Debug.LogError("Cannot set the parent of " + name + " to itself or its child"); return; }
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (_parent != null) _parent.children.Remove(this);
			else Host.RemoveRoot(gameObject);
			_parent = p;
			if (p != null) p.children.Add(this);
			else if (!gameObject.isAsset) Host.AddRoot(gameObject);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				var ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (gameObject.isAsset) return;
			bool nowActive = gameObject.activeInHierarchy;
			if (wasActive && !nowActive) Host.Deactivated(gameObject);
			else if (!wasActive && nowActive) Host.Activated(gameObject);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		/// <summary>
		/// A root object always reports index 0 and SetSiblingIndex does nothing for it, whereas
		/// Unity orders root objects within their scene.
		/// </summary>
		public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (_parent == null) return;
			_parent.children.Remove(this);
			_parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (t == p) return true; return false; }
		public void DetachChildren() { foreach (var c in children.ToArray()) c.parent = null; }

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform found = null;
				foreach (var c in t.children) if (c.gameObject.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return _parent == null ? m : _parent.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return localToWorldMatrix.MultiplyVector(v); }
		public Vector3 InverseTransformVector(Vector3 v) { return worldToLocalMatrix.MultiplyVector(v); }

		public void Translate(Vector3 t) { Translate(t, Space.Self); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(Vector3 t, Space relativeTo)
		{
			position += relativeTo == Space.World ? t : TransformDirection(t);
		}
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(Vector3 euler, Space relativeTo)
		{
			var q = Quaternion.Euler(euler);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
		public void LookAt(Transform target) { LookAt(target.position); }
	}
}
