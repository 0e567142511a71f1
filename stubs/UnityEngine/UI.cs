// Stand-in for Unity's UI package (UnityEngine.UI: Graphic, Image, RawImage, Text, Slider),
// CanvasGroup, and the small namespaces the scripts use: EventSystems (pointer handlers), Events
// (UnityEvent), SceneManagement, Rendering (CompareFunction), and the empty Serialization and
// UIElements.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		Material own;
		public Color color { get; set; } = Color.white;
		public virtual Material material { get => own ??= new Material(); set => own = value; }
		public virtual Material materialForRendering => material;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : Graphic
	{
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public class Text : Graphic
	{
		public string text { get; set; }
	}

	public class Slider : MonoBehaviour
	{
		float current, max = 1;
		public float value { get => current; set => current = Mathf.Clamp(value, 0, max); }
		public float maxValue { get => max; set { max = value; this.value = current; } }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerExitHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);

		public void Invoke()
		{
			foreach (var call in calls.ToArray()) call();
		}

		// A listener on an object of a copied hierarchy calls the same method on the copy.
		internal UnityEvent Copy(Func<Object, Object> remap)
		{
			var copy = new UnityEvent();
			foreach (var call in calls)
				copy.calls.Add(call.Target is Object target ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), remap(target), call.Method) : call);
			return copy;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	/// <summary>Scenes are the builders registered with Engine.AddScene; a load happens at the end of the frame.</summary>
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;
		public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
	}
}

namespace UnityEngine.Rendering
{
	public enum CompareFunction { NotEqual = 6 }
}

namespace UnityEngine.Serialization
{
	class NamespaceOnly { }
}

namespace UnityEngine.UIElements
{
	class NamespaceOnly { }
}
