/*
 * A single-type scroller of renting cards that adds nothing to its base.
 */
using Cysharp.Threading.Tasks;
using Game.Model;

namespace Game.UI
{
    public class RentingScrollerHeroes : ESSingle<ModelApiRentingCard, IESCellView<ModelApiRentingCard>, IESItem<ModelApiRentingCard>>
    {
    }
}
