/*
 * The renting filter popup. SetData pushes each part of a ModelRentingFilter into its widget: the
 * hero and rarity checkbox groups, and the profit, level and lease-time sliders. It then keeps
 * that same object. Confirm reads every widget back into that object and broadcasts it through the
 * static OnChanged event.
 */
using System;
using Doozy.Runtime.UIManager.Components;
using Game.Model;
using UnityEngine;

namespace Game.UI
{
    public class RentingPopupFilter : MonoBehaviour
    {
        [SerializeField] private RentingFilterMinMax filterProfit;
        [SerializeField] private RentingFilterMinMax filterLevel;
        [SerializeField] private RentingFilterMinMax filterLeaseTime;
        [SerializeField] private RentingFilterSelect filterHero;
        [SerializeField] private RentingFilterSelect filterRarity;
        [SerializeField] private UIButton buttonComfirm;

        public static Action<ModelRentingFilter> OnChanged;

        /// <summary>
        /// Set only by SetData. Confirm writes into this object, so SetData must run before the
        /// first confirm.
        /// </summary>
        private ModelRentingFilter _data;
        
        #region Unity
        private void OnEnable()
        {
            buttonComfirm.onClickEvent.AddListener(OnComfirmClick);
        }
        private void OnDisable()
        {
            buttonComfirm.onClickEvent.RemoveListener(OnComfirmClick);
        }
        #endregion

        #region Events

        private void OnComfirmClick()
        {
            _data.Heroes = filterHero.GetValues();
            _data.Rarities = filterRarity.GetValues();
            _data.Profit = filterProfit.GetValues();
            _data.Level = filterLevel.GetValues();
            _data.PeriodTime = filterLeaseTime.GetValues();
            // Listeners receive the same instance held here, not a copy made by this method.
            OnChanged?.Invoke(_data);
        }
        #endregion

        /// <summary>
        /// Widgets are loaded before the model is stored. The lease-time widget may rewrite
        /// data.PeriodTime, and confirm later replaces it with GetValues.
        /// </summary>
        public void SetData(ModelRentingFilter data)
        {
            filterHero.SetValues(data.Heroes);
            filterRarity.SetValues(data.Rarities);
            filterProfit.SetValues(data.Profit);
            filterLevel.SetValues(data.Level);
            filterLeaseTime.SetValues(data.PeriodTime);
            _data = data;
        }
    }
}
