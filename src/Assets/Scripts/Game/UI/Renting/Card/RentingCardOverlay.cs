/*
 * Base class for card overlays. SetData stores the card in _data before calling OnSetData, so
 * subclasses can read _data there and in their later click handlers.
 */
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using Game.Defines;
using Game.Model;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Game.UI {
    public abstract class RentingCardOverlay : MonoBehaviour {
        protected ModelRentingCard _data;

        public void SetData(ModelRentingCard data){
            _data = data;
            OnSetData();
        }

        protected abstract void OnSetData();
    }
}
