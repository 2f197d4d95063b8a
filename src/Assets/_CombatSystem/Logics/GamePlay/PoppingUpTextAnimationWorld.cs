/*
 * Variant of the pop-up animation that keeps the text's current anchored position as its origin.
 * It drifts to a random nearby point while growing, holds, then returns to the origin while
 * shrinking, and invokes the callback at the end of the shrink.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class PoppingUpTextAnimationWorld : TextFloaterAnimation
    {
        [SerializeField]
        private RectTransform rectTransform;

        [SerializeField]
        private float staticDelay = 0.1f;

        [SerializeField]
        private Vector2 randomPosition;

        [SerializeField]
        private float startScale = 0.5f;

        [SerializeField]
        private float endScale = 1f;

        [SerializeField]
        private float lifeTime;

        private Vector2 startPosition;

        public override void Animate(Action onFinishedCallback = null)
        {
            // Read afresh on every call, so the text starts from wherever the caller placed it.
            startPosition = rectTransform.anchoredPosition;
            float randomX = UnityEngine.Random.Range(-randomPosition.x, randomPosition.x);
            // Vertical offset is only upward (0 to y), while horizontal offset goes either way.
            float randomY = UnityEngine.Random.Range(0f, randomPosition.y);
            Vector2 destinationPosition = startPosition + new Vector2(randomX, randomY);

            rectTransform.localScale = Vector3.one * startScale;
            rectTransform.DOAnchorPos(destinationPosition, lifeTime);
            rectTransform.DOScale(Vector3.one * endScale, lifeTime);
            // Return movement and shrink share the same delay and duration. Total time is 2 ×
            // lifeTime + staticDelay, and only the scale tween carries the callback.
            rectTransform.DOAnchorPos(startPosition, lifeTime).SetDelay(lifeTime + staticDelay);
            rectTransform.DOScale(Vector3.one * startScale, lifeTime).SetDelay(lifeTime + staticDelay)
                .OnComplete(() => { onFinishedCallback?.Invoke(); });
        }
    }
}
