/*
 * Hashable monster definition that links to a character id and a stat modifier id, and can
 * override the character's active skills, passive skills and move speed, along with scale,
 * selection and invincibility settings.
 */
using LevelEditor.Core;

namespace CombatSystem.Core
{
    public interface IMonsterData : IHashable
    {
        int ID { get; set; }

        string MonsterName { get; set; }

        CharacterType CharacterType { get; set; }

        string Note { get; set; }

        int CharacterID { get; set; }

        float ColliderRadius { get; set; }
        
        float ModelScale { get; set; }

        float IndicatorScale { get; set; }

        bool CanSelect { get; set; }

        bool IsInvincible { get; set; }

        string BehaviorTree { get; set; }

        /// <summary>
        /// Skill ids are kept as plain int arrays, one for active and one for passive skills.
        /// </summary>
        int[] OverrideActiveSkillIDs { get; set; }

        int[] OverridePassiveSkillIDs { get; set; }

        float OverrideMoveSpeed { get; set; }

        int StatModifierID { get; set; }
        int ThemeID { get; set; }

        int NpcType { get; set; }
        string IconMonsterPath { get; set; }
    }
}
