/*
 * Extends the hero unlock config with cost item ID and cost value arrays, a sale-off factor and a
 * bundle identifier.
 */
namespace CombatSystem.Core
{
    public interface IUnlockHeroShop : IUnlockHeroConfig
    {
        int[] CostItemIds { get; set; }
        int[] CostValue { get; set; }
        float SaleOffs { get; set; }
        string bundleId { get; set; }
    }
}
