// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, coroutines and the inspector attributes): only what src/ and the example
// call. Not the engine; EngineHost.cs drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] string objectName = "";
		[NonSerialized] internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		// A destroyed object, or a component made with new, counts as null.
		internal virtual bool Alive => !destroyed;

		public static bool operator ==(Object _a, Object _b)
		{
			bool aNull = _a is null || !_a.Alive, bNull = _b is null || !_b.Alive;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(_a, _b);
		}
		public static bool operator !=(Object _a, Object _b) => !(_a == _b);
		public static implicit operator bool(Object _o) => !(_o is null) && _o.Alive;
		public override bool Equals(object _o) => ReferenceEquals(this, _o);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name;

		public static T Instantiate<T>(T _original) where T : Object => EngineHost.Clone(_original, null, Quaternion.identity);
		public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object => EngineHost.Clone(_original, _position, _rotation);
		public static void Destroy(Object _object) => EngineHost.Destroy(_object);
		public static T FindObjectOfType<T>() where T : Object => EngineHost.Find<T>();
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		[NonSerialized] internal bool active = true, inScene;
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] readonly Transform ownTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string _name)
		{
			name = _name;
			ownTransform = (Transform)Add(typeof(Transform));
			EngineHost.Register(this);
		}

		public Transform transform => ownTransform;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// An undefined tag just compares unequal here, while Unity reports an error for a tag that
		/// is not defined.
		/// </summary>
		public bool CompareTag(string _tag) => tag == _tag;

		public void SetActive(bool _value)
		{
			if (active == _value) return;
			active = _value;
			EngineHost.Refresh(this);
		}

		internal Component Add(Type _type)
		{
			var component = (Component)Activator.CreateInstance(_type);
			component.go = this;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			var component = (T)Add(typeof(T));
			EngineHost.Refresh(this);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t) return t;
			return default;
		}

		public T GetComponentInChildren<T>(bool _includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(_includeInactive);
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>(bool _includeInactive = false)
		{
			var found = new List<T>();
			Collect(found, _includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> _found, bool _includeInactive)
		{
			if (!_includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (c is T t) _found.Add(t);
			foreach (Transform child in transform.children)
				child.gameObject.Collect(_found, _includeInactive);
		}

		public static GameObject FindGameObjectWithTag(string _tag) => EngineHost.FindTag(_tag);
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		internal override bool Alive => !destroyed && !(go is null) && !go.destroyed;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go.name; set => go.name = value; }
		/// <summary>
		/// As on GameObject, an undefined tag is simply unequal here rather than an error as in
		/// Unity.
		/// </summary>
		public bool CompareTag(string _tag) => go.tag == _tag;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool _includeInactive = false) => go.GetComponentInChildren<T>(_includeInactive);
		public T[] GetComponentsInChildren<T>(bool _includeInactive = false) => go.GetComponentsInChildren<T>(_includeInactive);
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour b) EngineHost.Sync(b);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, isOn, started;

		public Coroutine StartCoroutine(IEnumerator _routine) => EngineHost.StartRoutine(this, _routine);
	}

	public enum Space { World, Self }

	public class Transform : Component
	{
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;
		[NonSerialized] Transform parentTransform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 lossyScale => parentTransform is null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

		public Vector3 position
		{
			get => parentTransform is null ? localPos : parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPos) + parentTransform.position;
			set => localPos = parentTransform is null ? value : Divide(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), parentTransform.lossyScale);
		}

		public Quaternion rotation
		{
			get => parentTransform is null ? localRot : parentTransform.rotation * localRot;
			set => localRot = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		// Setting the parent keeps the world position, rotation and scale, as the engine does.
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 worldPosition = position, worldScale = lossyScale;
				Quaternion worldRotation = rotation;
				SetParentRaw(value);
				position = worldPosition;
				rotation = worldRotation;
				localScl = parentTransform is null ? worldScale : Divide(worldScale, parentTransform.lossyScale);
				EngineHost.Refresh(gameObject);
			}
		}

		internal void SetParentRaw(Transform _parent)
		{
			parentTransform?.children.Remove(this);
			parentTransform = _parent;
			_parent?.children.Add(this);
		}

		public void Rotate(Vector3 _axis, float _angle) => localRot = localRot * Quaternion.AngleAxis(_angle, _axis);

		public void Translate(Vector3 _translation, Space _relativeTo = Space.Self) =>
			position += _relativeTo == Space.World ? _translation : rotation * _translation;

		static Vector3 Divide(Vector3 _a, Vector3 _b) =>
			new Vector3(_b.x == 0 ? _a.x : _a.x / _b.x, _b.y == 0 ? _a.y : _a.y / _b.y, _b.z == 0 ? _a.z : _a.z / _b.z);
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object wait;
		internal double resumeAt;
		internal int frame;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float _seconds) { seconds = _seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>
	/// These constructors drop their argument, unlike Unity, where HeaderAttribute, SpaceAttribute
	/// and TooltipAttribute keep it in a readonly header, height or tooltip field.
	/// </summary>
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string _header) { } }
	public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float _height) { } }
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string _tooltip) { } }
	public sealed class HideInInspector : Attribute { }
	public sealed class SerializeField : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
}
