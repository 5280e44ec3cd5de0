// Stand-in for the game engine's Transform (UnityEngine): parent and children, local and world
// position, rotation and scale, Find by path.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only Self is declared here, while Unity's Space also has World = 0. Translate treats any
	/// other value, such as (Space)0, as world axes.
	/// </summary>
	public enum Space
	{
		Self = 1
	}

	public class Transform : Component
	{
		[SerializeField]
		private Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField]
		private Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField]
		private Vector3 m_LocalScale = Vector3.one;
		[System.NonSerialized]
		internal Transform parentTransform;
		[System.NonSerialized]
		internal List<Transform> childList = new List<Transform>();

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return ReferenceEquals(parentTransform, null) ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = ReferenceEquals(parentTransform, null) ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(parentTransform, null) ? m_LocalRotation : parentTransform.rotation * m_LocalRotation; }
			set { m_LocalRotation = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		// World scale as the product of local scales (rotation ignored).
		public Vector3 lossyScale
		{
			get { return ReferenceEquals(parentTransform, null) ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return ReferenceEquals(parentTransform, null) ? inParent : parentTransform.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = ReferenceEquals(parentTransform, null) ? p : parentTransform.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position = position + (relativeTo == Space.Self ? rotation * translation : translation);
		}

		public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		// Setting the parent keeps the world position, rotation and (axis-wise) scale.
		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if(ReferenceEquals(newParent, parentTransform))
			{
				return;
			}
			for(Transform t = newParent; !ReferenceEquals(t, null); t = t.parentTransform)
			{
				if(ReferenceEquals(t, this))
				{
					return;
				}
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if(!ReferenceEquals(parentTransform, null))
			{
				parentTransform.childList.Remove(this);
			}
			parentTransform = newParent;
			if(!ReferenceEquals(newParent, null))
			{
				newParent.childList.Add(this);
			}
			if(worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = ReferenceEquals(newParent, null) ? Vector3.one : newParent.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			// No OnTransformParentChanged or OnTransformChildrenChanged message is sent when the
			// parent changes, unlike Unity, which sends both.
			if(wasActive != gameObject.activeInHierarchy)
			{
				Runtime.RefreshHierarchy(gameObject);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while(!ReferenceEquals(t.parentTransform, null))
				{
					t = t.parentTransform;
				}
				return t;
			}
		}

		public int childCount { get { return childList.Count; } }

		public Transform GetChild(int index)
		{
			return childList[index];
		}

		// Path "a/b/c" below this transform; inactive children are found too.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach(string part in name.Split('/'))
			{
				Transform next = null;
				foreach(Transform c in t.childList)
				{
					if(c.gameObject.name == part)
					{
						next = c;
						break;
					}
				}
				if(ReferenceEquals(next, null))
				{
					return null;
				}
				t = next;
			}
			return t;
		}
	}
}
