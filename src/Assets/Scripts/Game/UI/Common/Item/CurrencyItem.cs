/*
 * Shows one resource's icon and amount. Presses of its add button are reported through a static
 * event that all instances share. The icon is refreshed on every enable, and the click listener is
 * added on enable and removed on disable.
 */
using System;
using Doozy.Runtime.UIManager.Components;
using Game.Core;
using Helper.Singleton;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Game.UI
{
    public class CurrencyItem : MonoBehaviour
    {
        [SerializeField] private Game.Runtime.ResourceType Type;
        [SerializeField] private Image ImageIcon;
        [SerializeField] private TMP_Text TextValue;
        
        [SerializeField] private UIButton ButtonAdd;

        /// <summary>
        /// Static, so a single subscriber hears every CurrencyItem. The clicked item is passed so
        /// the handler can tell which instance was pressed.
        /// </summary>
        public static Action<CurrencyItem> OnAdd;

        private void OnEnable()
        {
            ImageIcon.sprite = Singleton<ControllerSprite>.Instance.GetResourceIcon (Type);
            ButtonAdd.onClickEvent.AddListener (OnAddClick);
        }

        private void OnDisable()
        {
            // RemoveAllListeners drops every listener on the button, not only OnAddClick.
            ButtonAdd.onClickEvent.RemoveAllListeners ();
        }

        private void OnAddClick()
        {
            OnAdd?.Invoke(this);
        }

        public void SetValue(int value)
        {
            TextValue.text = value.ToString ();
        }
    }
}
