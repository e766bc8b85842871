// Stand-in for UnityEngine.Transform: parent, ordered children, local position, rotation and scale.
// World positions follow the parents' positions and scales (rotation is kept but not applied to positions).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentField;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentField; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (parentField == newParent)
				return;
			Vector3 world = position;
			EngineLoop.ChangeActivation(gameObject, () => SetParentRaw(newParent));
			if (worldPositionStays)
				position = world;
		}

		internal void SetParentRaw(Transform newParent)
		{
			if (parentField != null)
				parentField.children.Remove(this);
			parentField = newParent;
			if (newParent != null)
				newParent.children.Add(this);
		}

		internal void CopyLocal(Transform source)
		{
			localPosition = source.localPosition;
			localRotation = source.localRotation;
			localScale = source.localScale;
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentField != null)
					t = t.parentField;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public int GetSiblingIndex() { return parentField == null ? 0 : parentField.children.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			if (parentField == null)
				return;
			parentField.children.Remove(this);
			parentField.children.Insert(Mathf.Clamp(index, 0, parentField.children.Count), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void DetachChildren()
		{
			foreach (Transform child in children.ToList())
				child.parent = null;
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentField)
				if (t == parent)
					return true;
			return false;
		}

		// A child's name, or a path of names below this transform ("Panel/Button").
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 lossyScale
		{
			get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
			set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
			set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 d = p - position;
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}

		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 translation) { localPosition += translation; }

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void LookAt(Transform target) { }
	}
}
