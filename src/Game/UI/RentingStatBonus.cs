/*
 * Shows a stat's icon by casting the integer id straight to StatType and asking the sprite
 * controller singleton for the matching sprite.
 */
using Game.Core;
using Helper.Singleton;
using Game.Defines;
using Game.Model;
using Game.Runtime;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class RentingStatBonus : MonoBehaviour
    {
        [SerializeField] private Image imageIcon;

        public void SetData(int id)
        {
            var type = (StatType) id;
            imageIcon.sprite = Singleton<ControllerSprite>.Instance.GetStatIcon(type);
        }
    }
}
