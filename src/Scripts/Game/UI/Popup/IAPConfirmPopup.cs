/*
 * Purchase confirmation dialog. SetData writes the title, message and price, looks up the game
 * item for itemPriceType and loads its icon as the price-currency image, then stores the confirm
 * callback. Confirming only invokes that callback; this class never hides the popup.
 */
using DG.Tweening;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using Cysharp.Threading.Tasks;
using CombatSystem.GamePlay;

namespace Game.UI {
    public class IAPConfirmPopup : MonoBehaviour {
        [SerializeField] private TMP_Text TextTitle;
        [SerializeField] private TMP_Text TextContent;
        [SerializeField] private TMP_Text TextPrice;
        [SerializeField] private Image ImagePriceType;
        [SerializeField] private UIButton ButtonConfirm;
        private System.Action _onConfirm;
        private void OnEnable () {
            ButtonConfirm.onClickEvent.AddListener (OnConfirmClick);
        }

        private void OnDisable () {
            ButtonConfirm.onClickEvent.RemoveListener (OnConfirmClick);
        }


        private void OnConfirmClick () {
            _onConfirm?.Invoke ();
        }

        /// <summary>
        /// async void with try/catch: a load failure is logged instead of thrown. The sprite is set
        /// whenever the load finishes, which can be after SetData has returned.
        /// </summary>
        async void ApplyIcon(string iconPath){
            try{
                 var icon = await GraphicLoader.Instance.LoadSpriteAsync(iconPath);
                 ImagePriceType.sprite = icon;
            }catch(Exception e){
                Debug.LogError(e);
            }
        }

        public void SetData (string message, string title, float price, int itemPriceType, System.Action onConfirm = null) {
            TextTitle.text = title;
            TextContent.text = message;
            TextPrice.text = price.ToString ();
            // itemPriceType is used as a game item id, and that item's IconPath supplies the
            // currency icon.
            var item = CombatSystem.Content.ContentManager.Instance.GetGameItem(itemPriceType);
            ApplyIcon(item.IconPath);
        
            _onConfirm = onConfirm;
        }

    }
}
