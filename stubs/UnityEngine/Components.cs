// Stand-in for UnityEngine's built-in components and assets: Rigidbody, Box and Sphere colliders,
// renderers (materials are not instanced per renderer), Material, Mesh, Sprite, Camera, Canvas,
// Animator, ParticleSystem, RectTransformUtility and Gizmos (which draw nothing). They hold the
// state that the scripts set and read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RigidbodyInterpolation { None, Interpolate }

	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public RigidbodyInterpolation interpolation;
		public Vector3 linearVelocity;
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		internal abstract void Bounds(out Vector3 centre, out Vector3 extents);
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override void Bounds(out Vector3 centre, out Vector3 extents)
		{
			centre = transform.position;
			var s = transform.lossyScale;
			extents = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override void Bounds(out Vector3 centre, out Vector3 extents)
		{
			centre = transform.position;
			var s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			extents = new Vector3(r, r, r);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		public Material() { }
		public Material(Material source) => values = new Dictionary<string, float>(source.values);
		public void SetFloat(string property, float value) => values[property] = value;
		public void SetInt(string property, int value) => values[property] = value;
		public float GetFloat(string property) => values.TryGetValue(property, out var v) ? v : 0;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
	}

	public class Sprite : Object { }

	public class Renderer : Component
	{
		Material[] shared = { new Material() };
		public Material material => shared[0];
		public Material[] materials { get => (Material[])shared.Clone(); set => shared = (Material[])value.Clone(); }
		public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = (Material[])value.Clone(); }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer
	{
		[NonSerialized] List<Vector3> points = new List<Vector3>();

		public int positionCount
		{
			get => points.Count;
			set
			{
				if (value < points.Count) points.RemoveRange(value, points.Count - value);
				while (points.Count < value) points.Add(Vector3.zero);
			}
		}

		public void SetPosition(int index, Vector3 position) => points[index] = position;
		public Vector3 GetPosition(int index) => points[index];
	}

	public class Camera : Behaviour
	{
		const float FieldOfView = 60;

		public static Camera main => Engine.objects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		/// <summary>Perspective: z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float half = MathF.Tan(FieldOfView * Mathf.Deg2Rad / 2) * p.z / (Screen.height / 2f);
			var local = new Vector3((p.x - Screen.width / 2f) * half, (p.y - Screen.height / 2f) * half, p.z);
			return transform.position + transform.rotation * local;
		}
	}

	/// <summary>An overlay canvas: its root sits at the screen's centre, so UI positions are screen pixels.</summary>
	public class Canvas : Behaviour
	{
		public Camera worldCamera;

		void Awake()
		{
			if (transform.parent != null) return;
			transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			if (transform is RectTransform rect) rect.sizeDelta = new Vector2(Screen.width, Screen.height);
		}
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera camera, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(screenPoint);
			return true;
		}
	}

	public class Animator : Behaviour
	{
		/// <summary>Every trigger set, in order.</summary>
		[NonSerialized] public readonly List<string> Triggers = new List<string>();
		public void SetTrigger(string name) => Triggers.Add(name);
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
		}

		[NonSerialized] Particle[] particles = new Particle[0];

		public bool isPlaying { get; private set; }
		public int particleCount => particles.Length;
		public void Play() => isPlaying = true;

		/// <summary>Emits within the box of the system's scale around its position.</summary>
		public void Emit(int count)
		{
			var s = transform.lossyScale;
			particles = particles.Concat(Enumerable.Range(0, count).Select(_ =>
			{
				var p = Random.insideUnitSphere;
				return new Particle { position = transform.position + new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) };
			})).ToArray();
		}

		public int GetParticles(Particle[] into)
		{
			int n = Math.Min(into.Length, particles.Length);
			Array.Copy(particles, into, n);
			return n;
		}

		public void SetParticles(Particle[] from, int size) => particles = from.Take(size).ToArray();
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
