/*
 * Rarity tiers: a rarity wraps its data and answers max-level checks, its data carries display
 * icons, colours and Spine skeleton assets, and a rarity-up step is upgrade data for one object
 * and a target rarity.
 */
using Spine.Unity;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IRarity : IDataWrapper<IRarityData>
    {
        bool IsMaxlevel(int curLevel);
    }

    public interface IRarityUp : IUpgradeable , IDataWrapper<IUpgradeableData>
    {
        IRarityUpData RarityUpData { get; }
    }

    public interface IRarityData : IData
    {
        string Name { get; }

        int MaxLevelUnlock { get; }

        string HeroIconPath { get; }
        string EquipIconPath { get; }
        string HeroInfoIconPath { get; }

        Color color { get; }
        Color shopNameColor { get; }
        Color shopNameOutline { get; }
        SkeletonDataAsset boxShop { get; }
        SkeletonDataAsset boxOpen { get; }
    }


    public interface IRarityUpData : IUpgradeableData, IData
    {
        int ObjUpgradeId { get; }

        int RarityID { get; }
    }
}
