/*
 * Data listing the dealer items on offer.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IForestDealderData : IData
    {
        List<DealerItem> DealerItems { get; }
    }
}
