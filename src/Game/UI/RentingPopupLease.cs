/*
 * A popup that leases the selected card's hero, either on the market or to one renter given by id.
 * Start connects the day selector, the hero selector, the percent and renter inputs, the
 * listing-type toggle and both buttons, and OnDestroy removes the same handlers. The day count,
 * owner percent and renter id are kept in fields. The lease button asks for confirmation, then
 * calls the renting API, adds the results to the cached lease data and hides the popup. SetData
 * must set the card before Start runs, because Start reads its state.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using Game.Core;
using Game.Defines;
using Game.Model;
using Game.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class RentingPopupLease : MonoBehaviour
    {
        /// <summary>
        /// The values match the toggle indices: 0 is market and 1 is individual. OnLeaseClick casts
        /// lastToggleOnIndex to this enum directly.
        /// </summary>
        private enum ListingType
        {
            Market,
            Individual
        }
        
        [SerializeField] private RentingCardHero heroCard;
        [SerializeField] private UIToggleGroup toggleLeaseType;
        [SerializeField] private TMP_Text textDay;
        [SerializeField] private TMP_Text textRenterPercent;
        [SerializeField] private TMP_InputField inputOwnerPercent;
        [SerializeField] private TMP_InputField inputRenterId;
        [SerializeField] private UIButton buttonLease;
        [SerializeField] private UIButton buttonSelect;
        
        /// <summary>
        /// The owner's share is used at start and whenever the percent field is cleared. The renter
        /// gets the remainder, so 60 gives a 60%/40% split.
        /// </summary>
        private const int DefaultPercent = 60;
        
        private ModelApiRentingCard _card;
        private int _profit;
        private int _day;
        private string _renterId;

        private void Start()
        {
            RentingLeaseTimeSelect.OnSelected += OnDaySelected;
            RentingCardHeroSelect.OnSelected += OnHeroSelected;
            
            inputOwnerPercent.onValueChanged.AddListener(OnProfitChanged);
            inputRenterId.onValueChanged.AddListener(OnRenterIdChanged);
            
            toggleLeaseType.OnToggleTriggeredCallback.AddListener(OnLeaseTypeChanged);
            
            buttonLease.onClickEvent.AddListener(OnLeaseClick);
            buttonSelect.onClickEvent.AddListener(OnSelectClick);
            
            // Starts at selector index 0, which is 1 day, with the default 60% owner share.
            OnDaySelected(0);
            OnProfitChanged(DefaultPercent.ToString());
            
            inputRenterId.interactable = false;

            // A card that is not in the Offer state keeps both listing types available.
            if (_card.state != RentingCardState.Offer)
            {
                return;
            }
            
            // For an Offer card the market toggle is disabled and the individual toggle is
            // switched on.
            toggleLeaseType.toggles[0].interactable = false;
            toggleLeaseType.toggles[1].SetIsOn(true);
        }

        private void OnDestroy()
        {
            RentingLeaseTimeSelect.OnSelected -= OnDaySelected;
            RentingCardHeroSelect.OnSelected -= OnHeroSelected;
            
            inputOwnerPercent.onValueChanged.RemoveListener(OnProfitChanged);
            inputRenterId.onValueChanged.RemoveListener(OnRenterIdChanged);
            
            toggleLeaseType.OnToggleTriggeredCallback.RemoveListener(OnLeaseTypeChanged);
            
            buttonLease.onClickEvent.RemoveListener(OnLeaseClick);
            buttonSelect.onClickEvent.RemoveListener(OnSelectClick);
        }
        
        private void OnDaySelected(int index)
        {
            _day = GetDayByIndex(index);
            
            // For example, 1 shows "1 Day" and 7 shows "7 Days".
            textDay.text = $"{_day} {(_day == 1 ? "Day" : "Days")}";
        }

        private void OnHeroSelected(ModelApiRentingCard card)
        {
            SetData(card);
        }

        private void OnProfitChanged(string value)
        {
            // An empty field is reset by recursing with the default, which writes "60%" back into
            // the field.
            if (value == "")
            {
                OnProfitChanged(DefaultPercent.ToString());
                return;
            }

            // The "%" suffix that this method writes is removed before parsing. For example,
            // "150%" parses to 150, is clamped to 100, the field shows "100%" and the renter shows
            // "0%".
            var percent = int.Parse(value.Replace("%", ""));
            _profit = Mathf.Clamp(percent, 0, 100);
            
            inputOwnerPercent.text = $"{_profit}%";
            textRenterPercent.text = $"{100 - _profit}%";
        }

        private void OnRenterIdChanged(string value)
        {
            _renterId = value;
        }
        
        /// <summary>
        /// Index 0 (market) clears the renter id. Only index 1 (individual) makes the id field
        /// editable.
        /// </summary>
        private void OnLeaseTypeChanged(UIToggle toggle)
        {
            var index = toggleLeaseType.lastToggleOnIndex;

            if (index == 0)
            {
                inputRenterId.text = "";
            }
            
            inputRenterId.interactable = index == 1;
        }

        private async void OnLeaseClick()
        {
            try
            {
                var type = (ListingType)toggleLeaseType.lastToggleOnIndex;

                switch (type)
                {
                    case ListingType.Market:
                        LeaseOnMarket();
                        break;
                    
                    case ListingType.Individual:
                        // For an individual listing the renter id is first turned into user info
                        // so the confirmation can show a display name. A failed lookup is only
                        // logged.
                        var data = await APIGame.GetUserInfoBasedMiraiId(_renterId);
                        LeaseIndividual(_renterId, data.GetDisplayName());
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        
        private void OnSelectClick()
        {
            // Collects every hero in the cached lease list except the current card, compared with
            // !=, and passes them to the heroes popup.
            var data = Factory<ApiType, IApi>.Get<ApiRenting>().Data.Lease.lease_nfts.FindAll(x => x != _card);
            
            var popup = UIPopup.Get(UIId.UIPopupName.RentingPopupHeroes.ToString());
            popup.GetComponent<RentingPopupHeroes>().SetData(data);
            popup.Show();
        }

        private int GetDayByIndex(int index)
        {
            // Maps the selector index to 1, 7, 14 or 28 days. An index outside 0–3 throws.
            var days = new List<int> { 1, 7, 14, 28 };
            
            return days[index];
        }
        
        /// <summary>
        /// Opens a confirmation. Only on confirm does it lease on the market, using the card,
        /// profit and day values held at that moment. It adds the single result to the listing with
        /// true, then hides this popup. On error, ShowError runs and the popup stays open.
        /// </summary>
        private void LeaseOnMarket() => ControllerPopup.ShowConfirm(
            Localization.Get(TextId.Renting_ConfirmLeaseMarket),
            async () =>
            {
                var api = Factory<ApiType, IApi>.Get<ApiRenting>();
                
                try
                {
                    var res = await api.LeaseMarket(_card.hero.id, _profit, _day);
                    api.Data.Lease.AddToListing(res, true);
                    
                    GetComponent<UIPopup>().Hide();
                }
                catch (Exception e)
                {
                    e.ShowError();
                }
            });
        
        /// <summary>
        /// Inserts the username into the localized confirmation text. On confirm, the API returns a
        /// collection, and each entry is added to the listing with false.
        /// </summary>
        private void LeaseIndividual(string id, string username) => ControllerPopup.ShowConfirm(
            string.Format(Localization.Get(TextId.Renting_ConfirmLeaseIndividual), username),
             async () =>
            {
                var api = Factory<ApiType, IApi>.Get<ApiRenting>();
                
                try
                {
                    var res = await api.LeaseIndividual(_card.hero.id, _profit, _day, id);
                    
                    foreach (var data in res)
                    {
                        api.Data.Lease.AddToListing(data, false);
                    }

                    GetComponent<UIPopup>().Hide();
                }
                catch (Exception e)
                {
                    e.ShowError();
                }
            });
        
        public void SetData(ModelApiRentingCard card)
        {
            heroCard.SetData(card.hero);
            
            _card = card;
        }
    }
}
