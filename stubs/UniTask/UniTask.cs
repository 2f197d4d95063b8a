// Stand-in for Cysharp's UniTask core (Cysharp.Threading.Tasks): awaitables driven by the engine loop (the package is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;
using Cysharp.Threading.Tasks.Internal;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        FixedUpdate = 4,
        PreUpdate = 6,
        Update = 8,
        LastUpdate = 9,
        PostLateUpdate = 12,
        LastPostLateUpdate = 13,
    }

    public enum DelayType { DeltaTime, UnscaledDeltaTime, Realtime }

    /// <summary>
    /// Each UniTask wraps a Task, so it can be awaited more than once and each one costs a Task,
    /// whereas a real UniTask allows only one await per instance.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task task;

        internal UniTask(Task task) { this.task = task; }

        internal Task AsTask() => task ?? Task.CompletedTask;

        public Awaiter GetAwaiter() => new Awaiter(task);

        // An instance method (not an extension) so that callers without the namespace import bind too.
        public void Forget() => UniTaskLoop.Observe(AsTask());

        public static UniTask CompletedTask => default;

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(Task.FromResult(value));

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task task;
            internal Awaiter(Task task) { this.task = task; }
            public bool IsCompleted => task == null || task.IsCompleted;
            public void GetResult() { if (task != null) task.GetAwaiter().GetResult(); }
            public void OnCompleted(Action continuation) { if (task == null) continuation(); else task.GetAwaiter().OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) { if (task == null) continuation(); else task.GetAwaiter().UnsafeOnCompleted(continuation); }
        }

        /// <summary>
        /// The delayTiming argument of every wait in this stub is never read, whereas UniTask runs
        /// the wait at the chosen player loop stage.
        /// </summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);

        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), delayType, delayTiming, cancellationToken);

        // Game time: counting starts with the frame after the call; Realtime counts unscaled game time, since frames cost no real time here.
        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (delayTimeSpan < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(delayTimeSpan));
            float target = (float)delayTimeSpan.TotalSeconds, elapsed = 0f;
            int startFrame = Time.frameCount;
            return new UniTask(UniTaskLoop.Run(() =>
            {
                if (Time.frameCount == startFrame) return false;
                elapsed += delayType == DelayType.DeltaTime ? Time.deltaTime : Time.unscaledDeltaTime;
                return elapsed + 1e-5f >= target; // tolerance for float sums of deltaTime
            }, cancellationToken));
        }

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (delayFrameCount < 0) throw new ArgumentOutOfRangeException(nameof(delayFrameCount));
            int target = Time.frameCount + delayFrameCount;
            return new UniTask(UniTaskLoop.Run(() => Time.frameCount >= target, cancellationToken));
        }

        /// <summary>
        /// Yield waits for a new frame here, whereas UniTask's Yield resumes at the next run of the
        /// player loop stage, which can fall in the same frame.
        /// </summary>
        public static UniTask Yield() => DelayFrame(1);

        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken = default) => DelayFrame(1, timing, cancellationToken);

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => new UniTask(UniTaskLoop.Run(predicate, cancellationToken));

        public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => WaitUntil(() => !predicate(), timing, cancellationToken);

        public static UniTask WhenAll(params UniTask[] tasks) => WhenAll((IEnumerable<UniTask>)tasks);

        public static UniTask WhenAll(IEnumerable<UniTask> tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));

        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => WhenAll((IEnumerable<UniTask<T>>)tasks);

        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));

        // Index of the first task to finish.
        public static UniTask<int> WhenAny(params UniTask[] tasks)
        {
            var list = tasks.Select(t => t.AsTask()).ToList();
            return new UniTask<int>(Task.WhenAny(list).ContinueWith(w => { w.Result.GetAwaiter().GetResult(); return list.IndexOf(w.Result); },
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default));
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;

        internal UniTask(Task<T> task) { this.task = task; }

        internal Task<T> AsTask() => task ?? Task.FromResult(default(T));

        public Awaiter GetAwaiter() => new Awaiter(task);

        public void Forget() => UniTaskLoop.Observe(AsTask());

        public static implicit operator UniTask(UniTask<T> value) => new UniTask(value.task);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task<T> task;
            internal Awaiter(Task<T> task) { this.task = task; }
            public bool IsCompleted => task == null || task.IsCompleted;
            public T GetResult() => task == null ? default : task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) { if (task == null) continuation(); else task.GetAwaiter().OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) { if (task == null) continuation(); else task.GetAwaiter().UnsafeOnCompleted(continuation); }
        }
    }

    // Fire-and-forget async method result; exceptions are logged.
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public class UniTaskCompletionSource
    {
        readonly TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
        public UniTask Task => new UniTask(source.Task);
        public bool TrySetResult() => source.TrySetResult(true);
        public bool TrySetException(Exception exception) => source.TrySetException(exception);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => source.TrySetCanceled(cancellationToken);
    }

    public class UniTaskCompletionSource<T>
    {
        readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>();
        public UniTask<T> Task => new UniTask<T>(source.Task);
        public bool TrySetResult(T result) => source.TrySetResult(result);
        public bool TrySetException(Exception exception) => source.TrySetException(exception);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => source.TrySetCanceled(cancellationToken);
    }

    public static class UniTaskExtensions
    {
        public static UniTask AsUniTask(this Task task) => new UniTask(task);

        public static UniTask<T> AsUniTask<T>(this Task<T> task) => new UniTask<T>(task);

        public static void Forget(this Task task) => UniTaskLoop.Observe(task);

        public static async UniTask<bool> SuppressCancellationThrow(this UniTask task)
        {
            try { await task; return false; }
            catch (OperationCanceledException) { return true; }
        }

        public static async UniTask<(bool IsCanceled, T Result)> SuppressCancellationThrow<T>(this UniTask<T> task)
        {
            try { return (false, await task); }
            catch (OperationCanceledException) { return (true, default); }
        }
    }

    // Calls back after each interval of game time until cancelled or disposed (once unless periodic).
    public sealed class PlayerLoopTimer : IDisposable
    {
        bool disposed;

        PlayerLoopTimer() { }

        /// <summary>
        /// playerLoopTiming is not read here either; the callback is checked wherever the
        /// registered step is run.
        /// </summary>
        public static PlayerLoopTimer StartNew(TimeSpan interval, bool periodic, DelayType delayType, PlayerLoopTiming playerLoopTiming,
            CancellationToken cancellationToken, Action<object> timerCallback, object state)
        {
            var timer = new PlayerLoopTimer();
            float seconds = (float)interval.TotalSeconds, elapsed = 0f;
            int startFrame = Time.frameCount;
            EngineLoop.Register(() =>
            {
                if (timer.disposed || cancellationToken.IsCancellationRequested) return false;
                if (Time.frameCount == startFrame) return true;
                elapsed += delayType == DelayType.DeltaTime ? Time.deltaTime : Time.unscaledDeltaTime;
                if (elapsed + 1e-5f < seconds) return true;
                elapsed = periodic ? elapsed - seconds : 0f;
                timerCallback(state);
                return periodic && !timer.disposed && !cancellationToken.IsCancellationRequested;
            });
            return timer;
        }

        public void Dispose() => disposed = true;
    }
}

namespace Cysharp.Threading.Tasks.Internal
{
    internal static class UniTaskLoop
    {
        // A task that completes on the first frame tick where step() returns true (cancelled when the token fires).
        public static Task Run(Func<bool> step, CancellationToken cancellationToken) => Run(step, () => true, cancellationToken);

        public static Task<T> Run<T>(Func<bool> step, Func<T> result, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Task.FromCanceled<T>(cancellationToken);
            var source = new TaskCompletionSource<T>();
            EngineLoop.Register(() =>
            {
                if (cancellationToken.IsCancellationRequested) { source.TrySetCanceled(cancellationToken); return false; }
                bool done;
                try { done = step(); }
                catch (Exception e) { source.TrySetException(e); return false; }
                if (done) source.TrySetResult(result());
                return !done;
            });
            return source.Task;
        }

        public static void Observe(Task task)
        {
            var awaiter = task.GetAwaiter();
            if (awaiter.IsCompleted) Report(task);
            else awaiter.UnsafeOnCompleted(() => Report(task));
        }

        public static void Report(Exception exception)
        {
            if (!(exception is OperationCanceledException)) Debug.LogException(exception);
        }

        static void Report(Task task)
        {
            if (task.IsFaulted) Report(task.Exception.InnerException ?? task.Exception);
        }
    }
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder inner;
        /// <summary>
        /// Async methods returning UniTask run on the standard Task builder here, so each call
        /// allocates a Task instead of using UniTask's pooled state machines.
        /// </summary>
        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult() => inner.SetResult();
        public void SetException(Exception exception) => inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> inner;
        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { inner = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult(T result) => inner.SetResult(result);
        public void SetException(Exception exception) => inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        AsyncTaskMethodBuilder inner;
        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult() => inner.SetResult();
        public void SetException(Exception exception) { UniTaskLoop.Report(exception); inner.SetResult(); }
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
