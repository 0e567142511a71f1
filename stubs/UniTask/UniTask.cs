// Stand-in for UniTask (Cysharp.Threading.Tasks): `async UniTask` methods, and Delay (game time),
// Yield, NextFrame, WaitUntil and WaitWhile resuming in the frame loop on the main thread. A wait
// made during a frame is first checked on the next frame; a wait that nobody awaits still runs.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
	[AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
	public readonly struct UniTask
	{
		internal static List<(Func<bool> done, Promise promise)> waits = new List<(Func<bool>, Promise)>();
		readonly Promise promise;

		internal UniTask(Promise promise) => this.promise = promise;

		public Awaiter GetAwaiter() => new Awaiter(promise);

		public static UniTask Delay(int millisecondsDelay) => Delay(TimeSpan.FromMilliseconds(millisecondsDelay));

		public static UniTask Delay(TimeSpan delayTimeSpan)
		{
			double end = Time.now + delayTimeSpan.TotalSeconds - 1e-6;
			return Wait(() => Time.now >= end);
		}

		/// <summary>
		/// Yield here always waits for the next frame; UniTask's Yield may resume later in the same
		/// frame.
		/// </summary>
		public static UniTask Yield() => Wait(() => true);
		public static UniTask NextFrame() => Wait(() => true);
		public static UniTask WaitUntil(Func<bool> predicate) => Wait(predicate);
		public static UniTask WaitWhile(Func<bool> predicate) => Wait(() => !predicate());

		static UniTask Wait(Func<bool> done)
		{
			var promise = new Promise();
			waits.Add((done, promise));
			return new UniTask(promise);
		}

		internal static void Tick()
		{
			var due = waits;
			waits = new List<(Func<bool>, Promise)>();
			foreach (var (done, promise) in due)
			{
				bool finished;
				try { finished = done(); }
				catch (Exception e)
				{
					promise.Complete(e);
					continue;
				}
				if (finished) promise.Complete(null);
				else waits.Add((done, promise));
			}
		}

		public readonly struct Awaiter : ICriticalNotifyCompletion
		{
			readonly Promise promise;
			internal Awaiter(Promise promise) => this.promise = promise;
			public bool IsCompleted => promise is null || promise.completed;

			public void GetResult()
			{
				if (promise?.error != null) ExceptionDispatchInfo.Capture(promise.error).Throw();
			}

			public void OnCompleted(Action continuation) => promise.Then(continuation);
			public void UnsafeOnCompleted(Action continuation) => promise.Then(continuation);
		}
	}

	internal sealed class Promise
	{
		internal bool completed;
		internal Exception error;
		internal IAsyncStateMachine machine;
		Action next;

		internal void Complete(Exception e)
		{
			completed = true;
			error = e;
			var run = next;
			next = null;
			run?.Invoke();
		}

		internal void Then(Action continuation)
		{
			if (completed) continuation();
			else next += continuation;
		}
	}

	public struct UniTaskMethodBuilder
	{
		Promise promise;

		public static UniTaskMethodBuilder Create() => new UniTaskMethodBuilder { promise = new Promise() };
		public UniTask Task => new UniTask(promise);
		public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
		public void SetStateMachine(IAsyncStateMachine stateMachine) { }
		public void SetResult() => promise.Complete(null);
		public void SetException(Exception exception) => promise.Complete(exception);

		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			promise.machine ??= stateMachine;
			awaiter.OnCompleted(promise.machine.MoveNext);
		}

		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			promise.machine ??= stateMachine;
			awaiter.UnsafeOnCompleted(promise.machine.MoveNext);
		}
	}
}
