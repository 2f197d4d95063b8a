/*
 * Sizes and orients a UI image used as a spell-shot aim indicator, scaling sizes by a unit factor
 * and laying the image flat with its yaw taken from the given rotation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CombatSystem.GamePlay
{
    public class SpellShotIndicator : BaseSpellIndicator
    {
        [SerializeField]
        private Image imageShot;
        [SerializeField]
        private float minRangeSizeUnit;

        public override void SetSizeRect(float width = -1, float height = -1)
        {
            var sizeDelta = imageShot.rectTransform.sizeDelta;
            // Height is always scaled, while a width of -1 keeps the current width; for example, a
            // width of 3 with a unit of 2 gives 6.
            sizeDelta.y = height * minRangeSizeUnit;
            if (width != -1)
                sizeDelta.x = width * minRangeSizeUnit;
            imageShot.rectTransform.sizeDelta = sizeDelta;
        }

        public override void SetRotation(float yRotation)
        {
            imageShot.transform.rotation = Quaternion.Euler(new Vector3(90, 0, -yRotation));
        }
    }
}
