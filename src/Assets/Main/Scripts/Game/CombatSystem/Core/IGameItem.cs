/*
 * Item definition: identity, text, rarity, icon, limit and package ID, plus a Spine skeleton asset
 * exposed as boxOpen.
 */
using Spine.Unity;

namespace CombatSystem.Core
{
    public interface IGameItem
    {
        int ID { get; set;}
        string Name { get; set; }
        string Description { get; set; }
        EquipmentRarity Rarity { get; set; }
        string IconPath { get; set; }
        uint Limit { get; set; }
        bool HasLimitation { get; set; }
        int IdPackageItem { get; set; }

        SkeletonDataAsset boxOpen { get; }


    }
}
