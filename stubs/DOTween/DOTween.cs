// Stand-in for DOTween (DG.Tweening): tweens that the frame loop advances in game time with the
// real ease curves (OutQuad when none is set). A tween takes its start value when it first runs, in
// the order tweens were made; one made while tweens run (in an OnComplete) first runs next frame.
// OnComplete and AsyncWaitForCompletion fire when it ends, Kill stops it, and a tween whose target
// was destroyed is killed. DG.Tweening.Core, Plugins and Plugins.Options are only namespaces here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// Only eight of DOTween's many eases exist here.
	/// </summary>
	public enum Ease { InSine, OutSine, InOutSine, InQuad, OutQuad, InExpo, OutExpo, OutBack }

	public class Tween
	{
		internal static readonly List<Tween> all = new List<Tween>();
		readonly Object target;
		readonly float duration;
		Action begin;
		Action<float> apply;
		Ease ease = Ease.OutQuad;
		TweenCallback onComplete;
		TaskCompletionSource<bool> done;
		float elapsed;
		bool started, active = true;

		Tween(Object target, float duration)
		{
			this.target = target;
			this.duration = duration;
			all.Add(this);
		}

		internal static Tween To<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
		{
			var tween = new Tween(target, duration);
			T start = default;
			tween.begin = () => start = get();
			tween.apply = k => set(lerp(start, end, k));
			return tween;
		}

		public Tween SetEase(Ease value)
		{
			ease = value;
			return this;
		}

		public Tween OnComplete(TweenCallback action)
		{
			onComplete = action;
			return this;
		}

		/// <summary>
		/// This Kill takes no complete argument. DOTween's Kill(true) first jumps to the end and
		/// fires OnComplete; this one only stops the tween and releases any AsyncWaitForCompletion
		/// waiter.
		/// </summary>
		public void Kill()
		{
			active = false;
			done?.TrySetResult(true);
		}

		public Task AsyncWaitForCompletion()
		{
			if (!active) return Task.CompletedTask;
			done ??= new TaskCompletionSource<bool>();
			return done.Task;
		}

		internal static void Tick(float deltaTime)
		{
			foreach (var tween in all.ToArray())
				if (tween.active) tween.Step(deltaTime);
			all.RemoveAll(t => !t.active);
		}

		void Step(float deltaTime)
		{
			if (target == null)
			{
				Kill();
				return;
			}
			if (!started)
			{
				started = true;
				begin();
			}
			elapsed += deltaTime;
			float k = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
			apply(Evaluate(ease, k));
			if (k < 1) return;
			active = false;
			onComplete?.Invoke();
			done?.TrySetResult(true);
		}

		static float Evaluate(Ease ease, float k)
		{
			const float back = 1.70158f;
			switch (ease)
			{
				case Ease.InSine: return 1 - MathF.Cos(k * MathF.PI / 2);
				case Ease.OutSine: return MathF.Sin(k * MathF.PI / 2);
				case Ease.InOutSine: return -(MathF.Cos(MathF.PI * k) - 1) / 2;
				case Ease.InQuad: return k * k;
				case Ease.InExpo: return k <= 0 ? 0 : MathF.Pow(2, 10 * k - 10);
				case Ease.OutExpo: return k >= 1 ? 1 : 1 - MathF.Pow(2, -10 * k);
				case Ease.OutBack: return 1 + (back + 1) * MathF.Pow(k - 1, 3) + back * MathF.Pow(k - 1, 2);
				default: return k * (2 - k);
			}
		}
	}

	public static class ShortcutExtensions
	{
		static float Lerp(float a, float b, float k) => a + (b - a) * k;
		static Vector3 Lerp(Vector3 a, Vector3 b, float k) => a + (b - a) * k;

		public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
			Tween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);

		public static Tween DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

		public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
			Tween.To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp);

		public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
			Tween.To(target, () => target.alpha, a => target.alpha = a, endValue, duration, Lerp);

		public static Tween DOFade(this Graphic target, float endValue, float duration) =>
			Tween.To(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Lerp);

		public static Tween DOFade(this SpriteRenderer target, float endValue, float duration) =>
			Tween.To(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Lerp);

		public static Tween DOValue(this Slider target, float endValue, float duration) =>
			Tween.To(target, () => target.value, v => target.value = v, endValue, duration, Lerp);

		static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);
	}
}

namespace DG.Tweening.Core
{
	class NamespaceOnly { }
}

namespace DG.Tweening.Plugins
{
	class NamespaceOnly { }
}

namespace DG.Tweening.Plugins.Options
{
	class NamespaceOnly { }
}
