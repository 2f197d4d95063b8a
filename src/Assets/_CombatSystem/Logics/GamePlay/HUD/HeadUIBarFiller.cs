/*
 * Fills a head bar image and writes its value text. textFormat receives the current value as {0}
 * and the max value as {1}. One SetPercent overload takes a fraction and a max. The other takes
 * raw HP and virtual HP, fills both images relative to maxHp, and shortens the numbers with
 * MathHelper.
 */
using Helper.Math;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CombatSystem.GamePlay
{
    public class HeadUIBarFiller : MonoBehaviour
    {
        [SerializeField]
        private string textFormat = "{0}";
        
        [SerializeField]
        private Image background;
        
        [SerializeField]
        private Image filler;

        [SerializeField]
        private Image virtualHpfiller;
        
        [SerializeField]
        private TMP_Text textValue;

        public void SetBarColor(Color color)
        {
            filler.color = color;
        }

        public virtual void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// Percent 0.3 with max 10 gives fillAmount 0.3 and the text "3". The virtual filler is
        /// zeroed so it shows nothing.
        /// </summary>
        public virtual void SetPercent(float percent, float maxValue)
        {
            filler.fillAmount = percent;

            if (virtualHpfiller != null)
                virtualHpfiller.fillAmount = 0;

            if (textValue)
            {
                string healthValueText = Mathf.FloorToInt(percent * maxValue).ToString();
                textValue.text = string.Format(textFormat, healthValueText, Mathf.FloorToInt(maxValue));
            }
        }

        public virtual void SetPercent(float curHp, float curVirtualHp, float maxHp, float maxHpVirtual = 0)
        {
            if (textValue)
            {
                // A TextMeshPro sprite tag is put before the current HP only while virtual HP is
                // above zero.
                string virtualHpTmpChar = curVirtualHp > 0 ? "<sprite=5>" : "";
                string newCurHP = virtualHpTmpChar + MathHelper.ConvertNumberToText((long)curHp);
                string newMaxHp = MathHelper.ConvertNumberToText((long)maxHp);
                textValue.text = string.Format(textFormat, newCurHP, newMaxHp);
            }

            // Both fills divide by maxHp. With 50 HP, 20 virtual HP and a max of 100, the fills
            // are 0.5 and 0.2.
            filler.fillAmount = curHp / (maxHp);
            virtualHpfiller.fillAmount = curVirtualHp / (maxHp);
        }

        private void SetVirtualHpPos(float p)
        {
            float bgWidth = background.rectTransform.sizeDelta.x;
            float positionX = Mathf.Lerp(0, bgWidth, p);
            RectTransform rectTransform = virtualHpfiller.rectTransform;
            Vector2 vector2 = rectTransform.anchoredPosition;
            vector2.x = positionX;
            rectTransform.anchoredPosition = vector2;
        }
    }
}
