/*
 * Data-wrapped dealer that returns a dealer item and holds a settable callback taking one.
 */
using System;

namespace CombatSystem.Core
{
    public interface IForestDealer : IDataWrapper<IForestDealderData>
    {
        Action<DealerItem> OnGetDealer { get; set; }

        DealerItem GetDealer();
    }
}
