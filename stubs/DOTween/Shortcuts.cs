// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, DOTweenModuleUI): Transform, RectTransform and UI tweens.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static float Lerp(float a, float b, float k) => a + (b - a) * k;
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float k) => a + (b - a) * k;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float k) => a + (b - a) * k;

        /// <summary>
        /// DOTween's DOMove takes an optional snapping flag that rounds values to whole numbers.
        /// This stub has no such parameter, and neither do DOMoveY, DOLocalMove, DOLocalMoveY,
        /// DOAnchorPos, DOAnchorPosX, DOAnchorPosY, DOSizeDelta or DOValue here.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => new ValueTweener<Vector3>(() => target.position, v => target.position = v, endValue, duration, Lerp, target);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
            => new ValueTweener<float>(() => target.position.y, v => { var p = target.position; p.y = v; target.position = p; }, endValue, duration, Lerp, target);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp, target);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => new ValueTweener<float>(() => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, Lerp, target);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, endValue, duration, Lerp, target);

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        // Fast takes the shortest way per axis, FastBeyond360 the plain Euler values; the Add modes rotate by endValue about world or local axes.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.Fast || mode == RotateMode.FastBeyond360)
                return new ValueTweener<Vector3>(() => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, (s, e, k) => mode == RotateMode.Fast
                    ? Lerp(s, s + new Vector3(Mathf.DeltaAngle(s.x, e.x), Mathf.DeltaAngle(s.y, e.y), Mathf.DeltaAngle(s.z, e.z)), k) : Lerp(s, e, k), target);
            return new ValueTweener<Quaternion>(() => target.rotation, q => target.rotation = q, Quaternion.identity, duration, (s, e, k) => mode == RotateMode.LocalAxisAdd
                ? s * Quaternion.Euler(endValue * k) : Quaternion.Euler(endValue * k) * s, target, false);
        }

        // Moves to endValue while hopping numJumps parabolic arcs of height jumpPower.
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            int jumps = numJumps < 1 ? 1 : numJumps;
            // DOTween's DOJump returns a Sequence and also takes an optional snapping flag. Here
            // it is one Tweener that adds a parabolic hop to a straight move, so only Tweener
            // members are available on the result.
            return new ValueTweener<Vector3>(() => target.position, v => target.position = v, endValue, duration, (s, e, k) =>
            {
                float u = k * jumps - Mathf.Floor(k * jumps);
                return Lerp(s, e, k) + Vector3.up * (4f * jumpPower * u * (1f - u));
            }, target);
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => new ValueTweener<Vector2>(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, ShortcutExtensions.Lerp, target);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
            => new ValueTweener<float>(() => target.anchoredPosition.x, v => { var p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; }, endValue, duration, ShortcutExtensions.Lerp, target);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
            => new ValueTweener<float>(() => target.anchoredPosition.y, v => { var p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; }, endValue, duration, ShortcutExtensions.Lerp, target);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
            => new ValueTweener<Vector2>(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, ShortcutExtensions.Lerp, target);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => new ValueTweener<float>(() => target.alpha, v => target.alpha = v, endValue, duration, ShortcutExtensions.Lerp, target);

        // Tweens only the alpha of the graphic's colour (Image, Text, TMP_Text...).
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => new ValueTweener<float>(() => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, ShortcutExtensions.Lerp, target);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => new ValueTweener<float>(() => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration, ShortcutExtensions.Lerp, target);

        public static Tweener DOValue(this Slider target, float endValue, float duration)
            => new ValueTweener<float>(() => target.value, v => target.value = v, endValue, duration, ShortcutExtensions.Lerp, target);
    }
}
