/*
 * Declares the header cell type, pairing the renting cell model with RentingCardHeader; all
 * behavior lives in ESCellView.
 */
using Game.Defines;
using Game.Model;

namespace Game.UI
{
    public class RentingCellViewHeader : ESCellView<ModelRentingCellView, RentingCardHeader> , IESCellView<ModelRentingCellView>
    {
           
    }
}
