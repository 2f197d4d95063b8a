namespace Helper
{
    /// Stat definition ids (ContentManager.GetStatDefinition): base stats, then the additional ones from 1001.
    public enum StatType
    {
        MaxHP = 1,
        Attack = 2,
        Defend = 3,
        EvadeRate = 4,
        CritRate = 5,
        MoveSpeed = 6,
        AttackSpeed = 7,
        HpRegen = 8,
        ReloadSpeed = 9,
        MaxBullet = 10,
        HeroSkillCooldownReduction = 11,
        CritDamageRate = 12,
        WeaponSkillCooldownReduction = 13,
        AdditionalCritRate = 1001,
        AdditionalMaxHPBonus = 1002,
        AdditionalMaxHPRate = 1003,
        SkillDamageIncrease = 1004,
        AdditionalExpPercent = 1005,
        AdditionalMaxMana = 1006,
        AdditionalRewardBonus = 1007,
        AdditionalReload = 1008
    }
}

namespace CombatSystem.GamePlay
{
    /// Stat ids of a unit's stat dictionary.
    public enum CharacterStatType
    {
        HpMax = 1
    }

    /// Keys of a unit's stat dictionary.
    public static class StatsName
    {
        public const int HP = 1;
    }
}

namespace CombatSystem.Scripts
{
    /// How a reloading buff restores ammo (BuffEffectData.Cookie2).
    public enum RestoreManaType
    {
    }

    /// Character ids the spell scripts test for.
    public enum CharID
    {
        jackboss_phase2 = 505002
    }
}
