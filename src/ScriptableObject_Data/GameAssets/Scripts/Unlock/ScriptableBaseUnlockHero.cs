using CombatSystem.Core;
using UnityEngine;

/// How a hero is unlocked (coin price or a special condition); referenced by the hero's character data.
[CreateAssetMenu(fileName = "UnlockHero", menuName = "ScriptableContent/UnlockHero/Base")]
public class ScriptableBaseUnlockHero : ScriptableObject, IUnlockHeroConfig
{
    [field: SerializeField] public int ID { get; set; }
    [field: SerializeField] public HeroUnlockType HeroUnlockType { get; set; }
    [field: SerializeField] public string Description { get; set; }
}

/// A hero sold for items in the shop.
[CreateAssetMenu(fileName = "UnlockHeroShop", menuName = "ScriptableContent/UnlockHero/Shop")]
public class ScriptableUnlockHeroShop : ScriptableBaseUnlockHero, IUnlockHeroShop
{
    [field: SerializeField] public int[] CostItemIds { get; set; }
    [field: SerializeField] public int[] CostValue { get; set; }
    [field: SerializeField] public float SaleOffs { get; set; }
    [field: SerializeField] public string bundleId { get; set; }
}
