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

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (parentField == newParent)
				return;
			// as the engine does, a transform is never its own ancestor
			for (Transform t = newParent; t != null; t = t.parentField)
				if (t == this)
				{
					Debug.LogError("Cannot make " + name + " a child of itself or of its own child " + newParent.name);
					return;
				}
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

		public void SetSiblingIndex(int index)
		{
			// A transform with no parent is left alone here. Unity would reorder it among the
			// scene's root objects.
			if (parentField == null)
				return;
			parentField.children.Remove(this);
			parentField.children.Insert(Mathf.Clamp(index, 0, parentField.children.Count), this);
		}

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

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 d = p - position;
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}

	}
}
