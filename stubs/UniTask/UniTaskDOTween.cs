// Stand-in for UniTask's DOTween integration: `await tween` and tween.ToUniTask(cancellationToken).
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;

namespace Cysharp.Threading.Tasks
{
    public static class DOTweenAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this Tween tween) => tween.ToUniTask().GetAwaiter();

        // Completes when the tween completes or is killed; the token kills the tween and cancels the task.
        public static UniTask ToUniTask(this Tween tween, CancellationToken cancellationToken = default)
        {
            if (!tween.IsActive() || tween.complete) return default;
            if (cancellationToken.IsCancellationRequested) { tween.Kill(); return new UniTask(Task.FromCanceled(cancellationToken)); }
            var source = new TaskCompletionSource<bool>();
            var registration = cancellationToken.Register(() =>
            {
                source.TrySetCanceled(cancellationToken);
                tween.Kill();
            });
            tween.onFinished += () =>
            {
                registration.Dispose();
                source.TrySetResult(true);
            };
            return new UniTask(source.Task);
        }
    }
}
