/*
 * Provides a component whose options check can be awaited and finishes after a zero-millisecond
 * UniTask delay.
 */
using UnityEngine;

using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;

namespace _Project.Scripts.HUD
{
	public class StartOptions : MonoBehaviour
	{
		public async UniTask CheckOptions()
		{
			await UniTask.Delay(0);
		}
	}
}
