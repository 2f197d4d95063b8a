/*
 * Pop-in animation for floating text. It starts at a randomly offset anchored position and a small
 * scale, grows to endScale, holds for staticDelay, then shrinks back, and calls the callback once
 * the shrink ends.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class PoppingUpTextAnimation : TextFloaterAnimation
    {
        [SerializeField]
        private RectTransform rectTransform;

        [SerializeField]
        private float staticDelay = 0.1f;

        [SerializeField]
        private Vector2 startPosition;

        [SerializeField]
        private Vector2 randomPosition;

        [SerializeField]
        private float startScale = 0.5f;

        [SerializeField]
        private float endScale = 1f;

        [SerializeField]
        private float lifeTime;

        public override void Animate(Action onFinishedCallback = null)
        {
            float randomX = UnityEngine.Random.Range(-randomPosition.x, randomPosition.x);
            float randomY = UnityEngine.Random.Range(-randomPosition.y, randomPosition.y);
            // Each axis is offset at random within ±randomPosition around startPosition.
            rectTransform.anchoredPosition = startPosition + new Vector2(randomX, randomY);
            rectTransform.localScale = Vector3.one * startScale;

            rectTransform.DOScale(Vector3.one * endScale, lifeTime);
            // The shrink waits lifeTime + staticDelay, so it begins just after the grow ends. With
            // lifeTime 0.5 and a delay of 0.1, the callback fires at 1.1 seconds.
            rectTransform.DOScale(Vector3.one * startScale, lifeTime).SetDelay(lifeTime + staticDelay)
                .OnComplete(() => { onFinishedCallback?.Invoke(); });
        }
    }
}
