/*
 * The hero-picker popup. It shows a list of renting cards in a scroller and hides itself as soon
 * as any hero card reports a selection. It subscribes to the static selection event in Start and
 * unsubscribes in OnDestroy.
 */
using System.Collections.Generic;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using Game.Model;
using UnityEngine;

namespace Game.UI
{
    public class RentingPopupHeroes : MonoBehaviour
    {
        [SerializeField] private RentingScrollerHeroes scrollerHeroes;

        /// <summary>
        /// Subscribed for the whole lifetime, not just while active, so a selection hides the popup
        /// even if it was raised elsewhere.
        /// </summary>
        private void Start()
        {
            RentingCardHeroSelect.OnSelected += OnHeroSelected;
        }
        
        private void OnDestroy()
        {
            RentingCardHeroSelect.OnSelected -= OnHeroSelected;
        }
        
        private void OnHeroSelected(ModelApiRentingCard card)
        {
            // Looks up the UIPopup on this GameObject on each selection. The selected card itself
            // is not used.
            GetComponent<UIPopup>().Hide();
        }

        public void SetData(List<ModelApiRentingCard> data)
        {
            scrollerHeroes.SetData(data);
        }
    }
}
