/*
 * Wraps per-character gain stat data, kept as an id array and a value array, and returns a
 * character stat modifier.
 */
namespace CombatSystem.Core
{
    public interface ILevelUpIngame : IDataWrapper<ILevelUpIngameData>
    {
        ICharacterStatModifier GetCharacterStatModifier();
    }

    public interface ILevelUpIngameData : IData
    {
        int ChaId { get; set; }

        int[] GainStatIds { get; set; }

        float[] GainStatValues { get; set; }
    }
}
