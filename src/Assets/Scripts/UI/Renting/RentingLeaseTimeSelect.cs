/*
 * Watches a toggle group. Whenever any of its toggles is triggered, it switches toggleSelect off
 * and broadcasts the group's last-on index through a static event.
 */
using System;
using Doozy.Runtime.UIManager.Components;
using UnityEngine;

namespace Game.UI
{
    public class RentingLeaseTimeSelect : MonoBehaviour
    {
        [SerializeField] private UIToggle toggleSelect;
        [SerializeField] private UIToggleGroup toggleGroup;
        
        /// <summary>
        /// Static, so every subscriber hears selections from every instance.
        /// </summary>
        public static Action<int> OnSelected;

        #region Unity

        private void OnEnable()
        {
            toggleGroup.OnToggleTriggeredCallback.AddListener(OnToggleTriggered);
        }

        private void OnDisable()
        {
            toggleGroup.OnToggleTriggeredCallback.RemoveListener(OnToggleTriggered);
        }

        #endregion

        #region Event
        
        private void OnToggleTriggered(UIToggle toggle)
        {
            // toggleSelect is cleared before the index is sent out.
            toggleSelect.SetIsOn(false, true, true);
            OnSelected?.Invoke(toggleGroup.lastToggleOnIndex);
        }
        #endregion
    }
}
