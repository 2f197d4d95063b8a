/*
 * Shows the title of a renting list header row, reading Title from the cell data it receives as a
 * ModelRentingCellViewHeader.
 */
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Game.Runtime;
using Game.Model;

namespace Game.UI {
    public class RentingCardHeader : MonoBehaviour,IESItem<ModelRentingCellView> {
        [SerializeField] private TMP_Text textTitle;

        public void SetData(ModelRentingCellView data){
            var header = data as ModelRentingCellViewHeader;
            textTitle.text = header.Title;
        }
    }
}
