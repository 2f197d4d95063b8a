/*
 * Rows of the monster, monster stat modifier and monster strength tables, exposed through Core
 * interfaces as settable properties with no logic. MonsterData points to other rows by ID, namely
 * CharacterID, StatModifierID and ThemeID, and can override skills and move speed. The other two
 * types hold health, attack and defend values, per modifier ID or per level.
 */
using CombatSystem.Core;

namespace CombatSystem.Content.CSV
{
    public class MonsterData : IMonsterData
    {
        public int ID { get; set; }
        public string MonsterName { get; set; }
        public CharacterType CharacterType { get; set; }
        public string Note { get; set; }
        public int CharacterID { get; set; }
        public float ColliderRadius { get; set; }
        public float ModelScale { get; set; }
        public float IndicatorScale { get; set; }
        public bool CanSelect { get; set; }
        public bool IsInvincible { get; set; }
        public string BehaviorTree { get; set; }
        public int[] OverrideActiveSkillIDs { get; set; }
        public int[] OverridePassiveSkillIDs { get; set; }
        public float OverrideMoveSpeed { get; set; }
        public int StatModifierID { get; set; }
        public int ThemeID { get; set; }
        public int NpcType { get; set; }
        public string IconMonsterPath { get; set; }
    }

    public class MonsterStatModifier : IMonsterStatModifier
    {
        public int ID { get; set; }
        public float HealthPoint { get; set; }
        public float AttackDamage { get; set; }
        public float Defend { get; set; }
    }

    public class MonsterStrengthData : IMonsterStrength
    {
        /// <summary>
        /// Level is unsigned, so a strength row cannot carry a negative level.
        /// </summary>
        public uint Level { get; set; }
        public float HealthPoint { get; set; }
        public float AttackDamage { get; set; }
        public float Defend { get; set; }
    }
}
