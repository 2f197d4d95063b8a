/*
 * Level upgrade service: fetches a level-up by level and character id, reads its stat gain, checks
 * items and max level, and applies it with Levelup.
 */
namespace CombatSystem.Core
{
    public interface ILevelupService : IService
    {
        ILevelUp GetLevelUp(int leve, int idChar);

        ICharacterStatModifier GetLevelUpStat(ILevelUp levelUp);

        void Levelup(ILevelUp levelUpData);

        bool IsEnoughItemsUpgrade(ILevelUp levelUpData);

        bool IsMaxLevel(IRarity iRarity, int curLevel);
    }
}
