/*
 * Looks up rarity data by id or name, builds rarity-up steps per object, checks items and max
 * rarity, and applies upgrades with an int success callback.
 */
using System;

namespace CombatSystem.Core
{
    public interface IRarityService : IService
    {
        ICharacterStatModifier GetRarityUpStat(IRarityUp rarity);


        IRarity GetRarity(int id);

        IRarityUpData GetRarityUpData(int objId, int rarityId);

        IRarityUp GetRarityUp(int objId, int rarityId);


        IRarityData GetRarityData(int id);

        void RarityUp(IRarityUp rarityUp, Action<int> upgradeSucess);

        bool IsEnoughItemUpgrde(IRarityUp rarityUp);

        bool IsMaxRarity(int id);

        IRarityData GetRarityData(string name);
    }
}
