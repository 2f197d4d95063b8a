/*
 * Perk unlock rules tied to an object and a skill, with stat ids and values kept as strings.
 */
namespace CombatSystem.Core
{
    public interface IPerkData : IData
    {
        int ObjectID { get; set; }

        int SkillID { get; set; }

        int LevelUnlock { get; set; }

        int RarityUnlock { get; set; }

        string StatIDs { get; set; }

        string StatValues { get; set; }
    }
}
