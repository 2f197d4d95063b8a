/*
 * The renting screen, whose tab indices map to the scroller at the same index in the list.
 * Enabling resets the filter, subscribes to the tab, filter-button and filter-popup events, and
 * turns on the first tab. A tab change loads that scroller's page 1 with a limit of 50 using the
 * current filter. A new filter from the popup replaces the stored one and reloads the current tab.
 * UIWindow, also defined here, skips the first enable and the first disable, so OnEnabled and
 * OnDisabled only run after that.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using Game.Core;
using Game.Defines;
using Game.Model;
using Game.Runtime;
using UnityEngine.UI;

namespace Game.UI
{
    public class RentingWindow : UIWindow
    {
        [UnityEngine.SerializeField] private UIToggleGroup toggleTabs;
        [UnityEngine.SerializeField] private UIButton buttonFilter;
        [UnityEngine.SerializeField] private List<RentingScroller> scrollers;
        
        private ModelRentingFilter _filter = new ModelRentingFilter();
        
        protected override void OnEnabled()
        {
            // The defaults are profit 0–100, level 1–100, period 1–28 days, and empty hero and
            // rarity lists. A new filter is built on every enable.
            _filter = new ModelRentingFilter
            {
                Heroes = new List<int>(),
                Rarities = new List<int>(),
                Profit = new ModelRentingFilterMinMax { Min = 0, Max = 100 },
                Level = new ModelRentingFilterMinMax { Min = 1, Max = 100 },
                PeriodTime = new ModelRentingFilterMinMax { Min = 1, Max = 28 }
            };
            
            toggleTabs.OnToggleTriggeredCallback.AddListener(OnTabClick);
            buttonFilter.onClickEvent.AddListener(OnFilterClick);

            RentingPopupFilter.OnChanged += OnFilterChanged;

            toggleTabs.toggles[0].SetIsOn(true, false);
        }

        protected override void OnDisabled()
        {
            toggleTabs.OnToggleTriggeredCallback.RemoveListener(OnTabClick);
            buttonFilter.onClickEvent.RemoveListener(OnFilterClick);
            
            RentingPopupFilter.OnChanged -= OnFilterChanged;
        }

        private async void OnTabClick(UIToggle toggle)
        {
            int index = toggleTabs.lastToggleOnIndex;
            // Returns when no tab is selected (-1) or when there are more toggles than scrollers.
            if (index < 0 || index >= scrollers.Count)
            {
                return;
            }

            // Load handles fetch errors itself inside this async void handler.
            await scrollers[index].Load(_filter, 1, 50);
        }

        private void OnFilterClick()
        {
            var popup = UIPopup.Get(UIId.UIPopupName.RentingPopupFilter.ToString());
            // The popup gets the current filter, and a changed filter comes back through
            // OnFilterChanged.
            popup.GetComponent<RentingPopupFilter>().SetData(_filter);
            popup.Show();
        }

        private void OnFilterChanged(ModelRentingFilter filter)
        {
            _filter = filter;
            // Reloads whichever tab is active, passing its toggle to the same handler a click
            // would use.
            OnTabClick(toggleTabs.toggles[toggleTabs.lastToggleOnIndex]);
        }
    }
    
    public class UIWindow : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Stays false until the first OnDisable, which is also skipped.
        /// </summary>
        private bool _isInitialized;
        
        protected virtual void OnEnabled()
        {
            
        }
        
        protected virtual void OnDisabled()
        {
            
        }

        private void OnEnable()
        {
            // The first enable returns here, so OnEnabled runs from the second enable onward.
            if (!_isInitialized)
            {
                return;
            }
            
            OnEnabled();
        }

        private void OnDisable()
        {
            // The first disable only sets the flag, so OnDisabled is skipped for it.
            if (!_isInitialized)
            {
                _isInitialized = true;
                return;
            }
            
            OnDisabled();
        }
    }
}
