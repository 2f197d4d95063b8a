/*
 * Shows progress by sliding a filler rectangle horizontally across a holder. Start caches the
 * holder's width. SetPercent maps a 0–1 fraction onto that width and either snaps the filler there
 * or tweens it with DOTween, killing any tween still playing first.
 */
using DG.Tweening;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class BlockProcessBar : MonoBehaviour
    {
        [SerializeField]
        private bool useTween = true;
        
        [SerializeField]
        private float tweenSpeed = 0.03f;

        [SerializeField]
        private RectTransform holder;

        [SerializeField]
        private RectTransform filler;

        private Tween barTween;

        /// <summary>
        /// Read once in Start, so a SetPercent call before Start maps every fraction to 0, and
        /// later resizes of the holder are not seen.
        /// </summary>
        private float maxHolderWidth;
        
        void Start()
        {
            maxHolderWidth = holder.rect.width;
        }

        public virtual void SetPercent(float percent, bool instant)
        {
            if (barTween != null && barTween.IsPlaying())
                barTween.Kill();

            if (instant)
            {
                // Mathf.Lerp clamps the fraction to 0–1; with a width of 200, a percent of 0.25
                // places the filler at x = 50.
                filler.anchoredPosition = new Vector2(Mathf.Lerp(0, maxHolderWidth, percent), 0);
            }
            else
            {
                float destinationX = Mathf.Lerp(0, maxHolderWidth, percent);
                // tweenSpeed is passed as the tween duration in seconds, so a larger value means a
                // slower slide.
                barTween = filler.DOAnchorPosX(destinationX, tweenSpeed);
            }
        }
    }
}
