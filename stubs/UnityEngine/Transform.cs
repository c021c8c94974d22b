// Stand-in for the Unity engine (UnityEngine): the position, rotation and scale of a game object and its place
// in the hierarchy. World values are worked out through the parents.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
		[NonSerialized] internal Vector3 _localPosition = Vector3.zero;
		[NonSerialized] internal Quaternion _localRotation = Quaternion.identity;
		[NonSerialized] internal Vector3 _localScale = Vector3.one;
		[NonSerialized] bool _hasChanged = true;

		internal Transform()
		{
		}

		#region Hierarchy

		public Transform parent
		{
			get { return _parent; }
			// Reparenting only goes through this setter here: SetParent is private and the setter
			// always passes true, while Unity also offers public SetParent overloads, including
			// one that keeps the local values.
			set { SetParent(value, true); }
		}

		/// <summary>Moves the object under another, keeping its world position, rotation and scale.</summary>
		void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == (object)_parent)
			{
				return;
			}
			for (Transform t = parent; t != null; t = t._parent)
			{
				if (t == (object)this)
				{
					Debug.LogError("SetParent: a transform cannot be parented to itself or its children.");
					return;
				}
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (_parent != null)
			{
				_parent._children.Remove(this);
			}
			_parent = parent;
			if (parent != null)
			{
				parent._children.Add(this);
			}
			if (worldPositionStays)
			{
				_localRotation = parent != null ? Quaternion.Multiply(Quaternion.Inverse(parent.rotation), worldRotation) : worldRotation;
				Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;
				_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
				_localPosition = parent != null ? parent.InverseTransformPoint(worldPosition) : worldPosition;
			}
			Changed();
			Engine.RefreshActive(_gameObject);
		}

		static float Divide(float a, float b)
		{
			return b != 0f ? a / b : 0f;
		}

		internal Transform root
		{
			get
			{
				Transform t = this;
				while (t._parent != null)
				{
					t = t._parent;
				}
				return t;
			}
		}

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return _children.ToArray().GetEnumerator();
		}

		#endregion

		#region Position, rotation, scale

		public bool hasChanged
		{
			get { return _hasChanged; }
			set { _hasChanged = value; }
		}

		void Changed()
		{
			_hasChanged = true;
			foreach (Transform child in _children)
			{
				child.Changed();
			}
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set
			{
				_localPosition = value;
				Changed();
			}
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set
			{
				_localRotation = value;
				Changed();
			}
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set
			{
				_localScale = value;
				Changed();
			}
		}

		public Vector3 position
		{
			get { return _parent != null ? _parent.TransformPoint(_localPosition) : _localPosition; }
			set { localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return _parent != null ? Quaternion.Multiply(_parent.rotation, _localRotation) : _localRotation; }
			set { localRotation = _parent != null ? Quaternion.Multiply(Quaternion.Inverse(_parent.rotation), value) : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		internal Vector3 lossyScale
		{
			get { return _parent != null ? Vector3.Scale(_parent.lossyScale, _localScale) : _localScale; }
		}

		/// <summary>
		/// Read-only in this stub; Unity's Transform.forward also has a setter, which turns the
		/// object so that its forward axis points along the given vector.
		/// </summary>
		public Vector3 forward { get { return Quaternion.Rotate(rotation, Vector3.forward); } }

		internal Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localPosition + Quaternion.Rotate(_localRotation, Vector3.Scale(_localScale, position));
			return _parent != null ? _parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = _parent != null ? _parent.InverseTransformPoint(position) : position;
			p = Quaternion.Rotate(Quaternion.Inverse(_localRotation), p - _localPosition);
			return new Vector3(Divide(p.x, _localScale.x), Divide(p.y, _localScale.y), Divide(p.z, _localScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return Quaternion.Rotate(rotation, direction);
		}

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation)
		{
			position += TransformDirection(translation);
		}

		/// <summary>Turns about an axis given in the object's own space.</summary>
		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = Quaternion.Multiply(_localRotation, Quaternion.AngleAxis(angle, axis));
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}

		#endregion
	}
}
