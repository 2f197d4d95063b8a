/*
 * Names how experience gain is applied: undefined, flat or percent.
 */
namespace LevelEditor.Core
{
    public enum ExperienceGainType
    {
        Undefined,
        Flat,
        Percent
    }
}
