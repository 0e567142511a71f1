// Stand-in for UnityEngine's Time, Input, Screen, Cursor and Application, and the script attributes:
// state that the frame loop and the driver (Engine) set and the scripts read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		public static float deltaTime { get; internal set; }
		public static float time => (float)now;
		public static float fixedDeltaTime => 0.02f;
	}

	public enum KeyCode
	{
		None, Escape, Space, Return, Tab, LeftShift, UpArrow, DownArrow, LeftArrow, RightArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Mouse0, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> wanted = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(),
			held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

		// A key pressed since the last frame is down for the next one, even if already let go.
		internal static void Set(KeyCode key, bool on)
		{
			if (!on) wanted.Remove(key);
			else if (wanted.Add(key)) pressed.Add(key);
		}

		internal static void NextFrame()
		{
			down.Clear();
			down.UnionWith(pressed);
			held.Clear();
			held.UnionWith(wanted);
			held.UnionWith(pressed);
			pressed.Clear();
		}

		internal static void Reset()
		{
			wanted.Clear();
			pressed.Clear();
			held.Clear();
			down.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
	}

	public enum CursorLockMode { None, Confined }

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public static class Application
	{
		public static event Action quitting;
		public static void Quit() => quitting?.Invoke();
		internal static void Reset() => quitting = null;
	}

	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
	public class DisallowMultipleComponent : Attribute { }
	public class ExecuteAlways : Attribute { }

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height) { }
	}

	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	public class ColorUsageAttribute : Attribute
	{
		public ColorUsageAttribute(bool showAlpha, bool hdr) { }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		public readonly Type requiredType;
		public RequireComponent(Type requiredComponent) => requiredType = requiredComponent;
	}
}
