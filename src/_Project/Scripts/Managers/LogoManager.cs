/*
 * Provides an awaitable logo step that finishes after a zero-millisecond UniTask delay.
 */
using UnityEngine;

using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;

namespace _Project.Scripts.Managers
{
	public class LogoManager
	{
		public async UniTask ShowLogo()
		{
			await UniTask.Delay(0);
		}
	}
}
