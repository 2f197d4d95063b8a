/*
 * Definition of a stat: ID, names, value format, min and max bounds, description and icon path.
 */
namespace CombatSystem.Core
{
    /// <summary>
    /// After Int = 1 the values run on implicitly: Float is 2 and Float_Flat is 3.
    /// </summary>
    public enum StatValueFormat
    {
        Undefined = 0,
        Int = 1,
        Float,
        Float_Flat
    }

    public interface IStatDefinition
    {
        int ID { get; }
        string CodeName { get; }
        string Name { get; }
        StatValueFormat ValueFormat { get; }
        float Min { get; }
        float Max { get; }
        string Description { get; }
        string IconPath { get; }
    }
}
