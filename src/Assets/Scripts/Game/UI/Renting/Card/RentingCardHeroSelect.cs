/*
 * List cell that shows a renting card's hero. When its button is pressed, it broadcasts that card
 * through the static OnSelected event. A null card hides the cell instead of filling it.
 */
using System;
using Doozy.Runtime.UIManager.Components;
using Game.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI {
    public class RentingCardHeroSelect : MonoBehaviour, IESItem<ModelApiRentingCard> {
        public static Action<ModelApiRentingCard> OnSelected;

        [SerializeField] private RentingCardHero heroCard;
        [SerializeField] private UIButton buttonSelect;
        private ModelApiRentingCard _data;

        private void OnEnable () {
            buttonSelect.onClickEvent.AddListener (OnSelectClick);
        }

        private void OnDisable () {
            // RemoveAllListeners drops every listener on the button, not just OnSelectClick.
            buttonSelect.onClickEvent.RemoveAllListeners ();
        }

        private void OnSelectClick () {
            // Sends whatever card SetData last stored.
            OnSelected?.Invoke (_data);
        }

        public void SetData (ModelApiRentingCard data) {
            _data = data;
            if (data != null) {
                heroCard.SetData (data.hero);
            }
            gameObject.SetActive (data != null);
        }

    }

}
