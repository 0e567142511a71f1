// Stand-in for UnityEngine's object model: Object (Instantiate, Destroy, DontDestroyOnLoad, equal to
// null once destroyed), GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // == compares with destroyed objects as Unity's does; Equals stays by reference
	public class Object
	{
		string objectName;
		[NonSerialized] internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		public static bool operator ==(Object a, Object b) =>
			ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			if (original is Material m) return new Material(m) as T;
			var source = original as GameObject ?? (original as Component).gameObject;
			var copy = Engine.Copy(source, parent);
			return original is GameObject ? copy as T : copy.GetComponent(original.GetType()) as T;
		}

		public static void Destroy(Object obj) => Engine.Destroy(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component).gameObject;
			// This marks the root of the hierarchy, so passing a child keeps its whole hierarchy.
			// Unity honours only root objects, or components on them, and warns for the rest.
			go.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep;
		bool active = true;

		public Transform transform { get; }
		public string tag { get; set; } = "Untagged";
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			Engine.objects.Add(this);
			foreach (var type in components)
				if (type != typeof(RectTransform)) AddComponent(type);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(require.requiredType) is null && !require.requiredType.IsAbstract) AddComponent(require.requiredType);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is Behaviour b && Engine.loading == 0) Engine.Wake(b);
			return c;
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			var own = GetComponent<T>();
			if (own != null) return own;
			foreach (var child in transform.children)
			{
				var found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default;
		}

		public bool CompareTag(string value) => tag == value;

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (Engine.loading > 0) return;
			if (!was && activeInHierarchy) Engine.Activate(this);
			if (was && !activeInHierarchy) Engine.Deactivate(this);
		}
	}

	public class Component : Object
	{
		[NonSerialized] GameObject owner;

		public GameObject gameObject { get => owner; internal set => owner = value; }
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }
		public T GetComponent<T>() => owner.GetComponent<T>();
		public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
		public bool CompareTag(string tag) => owner.CompareTag(tag);
	}

	public class Behaviour : Component
	{
		bool enabledSelf = true;
		[NonSerialized] internal bool awoken, live, started;

		public bool enabled
		{
			get => enabledSelf;
			set
			{
				if (enabledSelf == value) return;
				enabledSelf = value;
				if (Engine.loading > 0 || !gameObject.activeInHierarchy) return;
				if (value) Engine.Wake(this);
				else Engine.Sleep(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		Vector3 local;
		Quaternion localTurn = Quaternion.identity;
		Vector3 scale = Vector3.one;

		public Transform parent => parentTransform;
		internal Transform root => parentTransform is null ? this : parentTransform.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Vector3 localPosition { get => local; set => local = value; }
		public Quaternion localRotation { get => localTurn; set => localTurn = value; }
		public Vector3 localScale { get => scale; set => scale = value; }

		public Vector3 position
		{
			get => parentTransform is null ? local : parentTransform.TransformPoint(local);
			set => local = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentTransform is null ? localTurn : parentTransform.rotation * localTurn;
			set => localTurn = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		internal Vector3 lossyScale
		{
			get
			{
				var p = parentTransform is null ? Vector3.one : parentTransform.lossyScale;
				return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
			}
		}

		internal Vector3 TransformPoint(Vector3 point) => position + rotation * Scaled(point, lossyScale, false);

		internal Vector3 InverseTransformPoint(Vector3 point) => Scaled(Quaternion.Inverse(rotation) * (point - position), lossyScale, true);

		static Vector3 Scaled(Vector3 v, Vector3 s, bool divide) =>
			divide ? new Vector3(v.x / s.x, v.y / s.y, v.z / s.z) : new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);

		public void Rotate(Vector3 eulers) => localTurn = localTurn * Quaternion.Euler(eulers);

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 at = position;
			Quaternion turn = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			// Only position and rotation are restored here; localScale keeps its old value. Unity
			// also adjusts local scale so that the world scale stays the same.
			if (!worldPositionStays) return;
			position = at;
			rotation = turn;
		}

		public void SetAsFirstSibling()
		{
			if (parentTransform is null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(0, this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		/// <summary>
		/// The rect is built from sizeDelta alone and centred as if pivot and anchors were all at
		/// the middle, and anchoredPosition is just local x and y. In Unity both depend on anchors
		/// and pivot.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}
}
