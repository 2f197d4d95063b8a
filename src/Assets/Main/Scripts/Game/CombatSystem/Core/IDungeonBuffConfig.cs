/*
 * Configuration of one dungeon buff: identity, display text and icons, level and tier, effect,
 * buff type, targeted hero attack type and turn count.
 */
namespace CombatSystem.Core
{
    public interface IDungeonBuffConfig
    {
        int BuffID { get; set; }
        /// <summary>
        /// Refers to another buff config by ID; IDungeonPlayerSession.GetParentBuff maps a child
        /// config to a parent config.
        /// </summary>
        int ParentBuffID { get; set; }
        string Name { get; set; }
        string IconPath { get; set; }
        int Level { get; set; }
        string Note { get; set; }
        string Description { get; set; }
        int Tier { get; set; }
        int EffectID { get; set; }
        DungeonBuffType BuffType { get; set; }
        AttackType TargetHeroAttackType { get; set; }
        string BuffTypeIconPath { get; set; }
        string BuffTypeBackgroundPath { get; set; }
        int Turn { get; set; }
    }
}
