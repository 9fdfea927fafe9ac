// Stand-in for the Unity engine: positions, parents and children; not Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	// World position = parent position + parent lossyScale * localPosition (component by component).
	// Rotation is only stored as Euler angles (a child's world angles add its parent's); it is not
	// applied to children's positions, and nothing here rotates a collider.
	public class Transform : Component
	{
		internal Vector3 localPos;
		internal Vector3 localScl = Vector3.one;
		internal Vector3 localEuler;
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.position + Vector3.Scale(parentT.lossyScale, localPos); }
			set { localPos = parentT == null ? value : Divide(value - parentT.position, parentT.lossyScale); }
		}

		public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

		internal Vector3 WorldEuler => parentT == null ? localEuler : parentT.WorldEuler + localEuler;

		// Read back in 0..360, as Unity does.
		public Vector3 localEulerAngles
		{
			get { return Wrap(localEuler); }
			set { localEuler = value; }
		}

		public Vector3 eulerAngles
		{
			get { return Wrap(WorldEuler); }
			set { localEuler = parentT == null ? value : value - parentT.WorldEuler; }
		}

		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value, true); }
		}

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		// worldPositionStays keeps the world position, scale and angles, as in Unity.
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT))
			{
				return;
			}
			Vector3 worldPos = position;
			Vector3 worldScale = lossyScale;
			Vector3 worldEuler = WorldEuler;
			bool wasOn = gameObject.IsActiveLive;
			if (parentT != null)
			{
				parentT.children.Remove(this);
			}
			parentT = p;
			if (p != null)
			{
				p.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPos;
				localScl = p == null ? worldScale : Divide(worldScale, p.lossyScale);
				eulerAngles = worldEuler;
			}
			if (wasOn != gameObject.IsActiveLive)
			{
				Engine.RefreshTree(gameObject);
			}
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			localEuler += eulers;
		}

		private static Vector3 Divide(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		private static Vector3 Wrap(Vector3 v)
		{
			return new Vector3(Mathf.Repeat(v.x, 360), Mathf.Repeat(v.y, 360), Mathf.Repeat(v.z, 360));
		}
	}

	// Every GameObject's transform is one of these. Anchors and pivot sit in the middle of the
	// parent, so anchoredPosition is the local x and y.
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPos.x, localPos.y); }
			set { localPos = new Vector3(value.x, value.y, localPos.z); }
		}

		public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);
	}
}
