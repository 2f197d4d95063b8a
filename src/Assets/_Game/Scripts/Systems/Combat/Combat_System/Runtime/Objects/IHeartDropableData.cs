/*
 * Level drop data for a heart pickup, adding drop chance, cap and heal percent.
 */
namespace CombatSystem.Core
{
    public interface IHeartDropableData : ILevelDropableData, IData
    {
        float DropPercent { get; }

        int LimitAmount { get; }

        int PercentHeal { get; }
    }

}
