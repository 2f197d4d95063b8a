/*
 * Declares the hero cell type, pairing ModelApiRentingCard with RentingCardHeroSelect; all
 * behavior lives in ESCellView.
 */
using Game.Defines;
using Game.Model;

namespace Game.UI
{
    public class RentingCellViewHero : ESCellView<ModelApiRentingCard, RentingCardHeroSelect> , IESCellView<ModelApiRentingCard>
    {
           
    }
}
