// Stand-in for UniTask's Unity integration (awaiting AsyncOperation/ResourceRequest, destroy tokens, Triggers/Linq namespaces).
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.Internal;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        // The operation is polled once a frame until isDone.
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation)
            => (asyncOperation.isDone ? default : new UniTask(UniTaskLoop.Run(() => asyncOperation.isDone, default))).GetAwaiter();

        public static UniTask<UnityEngine.Object>.Awaiter GetAwaiter(this ResourceRequest resourceRequest)
            => new UniTask<UnityEngine.Object>(resourceRequest.isDone ? Task.FromResult(resourceRequest.asset)
                : UniTaskLoop.Run(() => resourceRequest.isDone, () => resourceRequest.asset, default)).GetAwaiter();
    }

    public static class UniTaskCancellationExtensions
    {
        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject) => AsyncDestroyTrigger.For(gameObject).CancellationToken;

        public static CancellationToken GetCancellationTokenOnDestroy(this Component component) => AsyncDestroyTrigger.For(component.gameObject).CancellationToken;
    }
}

namespace Cysharp.Threading.Tasks.Triggers
{
    // One per GameObject: its token is cancelled on the first frame the object is found destroyed.
    public sealed class AsyncDestroyTrigger
    {
        static readonly ConditionalWeakTable<GameObject, AsyncDestroyTrigger> triggers = new ConditionalWeakTable<GameObject, AsyncDestroyTrigger>();
        readonly CancellationTokenSource source = new CancellationTokenSource();

        public CancellationToken CancellationToken => source.Token;

        /// <summary>
        /// UniTask adds the trigger to the object as a component and cancels the token from its
        /// OnDestroy. This stub adds no component: it polls the object from a per-frame tick
        /// instead, so the token is cancelled in a later frame's tick rather than during Destroy
        /// itself.
        /// </summary>
        internal static AsyncDestroyTrigger For(GameObject gameObject)
        {
            if (triggers.TryGetValue(gameObject, out var existing)) return existing;
            var trigger = new AsyncDestroyTrigger();
            triggers.Add(gameObject, trigger);
            if (gameObject == null) trigger.source.Cancel();
            else EngineLoop.Register(() =>
            {
                if (gameObject != null) return true;
                trigger.source.Cancel();
                return false;
            });
            return trigger;
        }
    }
}

namespace Cysharp.Threading.Tasks.Linq
{
    // Callers import this namespace but use none of its operators.
    public static class UniTaskAsyncEnumerable { }
}
