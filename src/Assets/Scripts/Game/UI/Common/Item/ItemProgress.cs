/*
 * Animates a fill bar to a progress value with DOTween. A Filled image uses its fill amount. Any
 * other image type slides left by part of the full width measured in Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI {
    public abstract class ItemProgress : MonoBehaviour {
        [SerializeField] private Image imageFill;

        private float _progress;
        private float _width;

        public float Process => _progress;

        private void Awake () {
            _width = imageFill.rectTransform.rect.width;
        }

        public virtual void SetProgress (float progress, float time = 0f) {
            if (imageFill.type == Image.Type.Filled) {
                imageFill.DOFillAmount (progress, time);
            } else {

                // Example: progress 0.25 gives x1 = -0.75, so the image moves 75% of its width to
                // the left. Results outside -1..0 are clamped.
                float x1 = progress - 1;
                x1 = Mathf.Clamp (x1, -1, 0);
                imageFill.rectTransform.DOAnchorPosX (_width * x1, time);
            }

            _progress = progress;
        }

    }

}
