/*
 * Read-only buff definition covering identity and text, and the event type and condition ID that
 * govern adding, triggering and ending. It also holds visual effect IDs and positions, timing,
 * cooldown groups, stacking rules and the IDs of its effects. Trigger and end each add a max count
 * and an int cookie array.
 */
namespace CombatSystem.Core
{
    public interface IBuffData : IHashable
    {
        int ID { get; }
        string Name { get; }
        int BuffType { get; }
        string Icon { get; }
        string Description { get; }
        string AcquiredTips { get; }
        BuffEventType AddType { get; }
        /// <summary>
        /// Condition references are int values, not IBuffCondition objects.
        /// </summary>
        int AddCondition { get; }

        BuffEventType TriggerType { get; }
        int TriggerTimesMax { get; }
        int TriggerCondition { get; }
        int[] TriggerCookies { get; }

        BuffEventType EndType { get; }
        int EndTimesMax { get; }
        int EndCondition { get; }
        int[] EndCookies { get; }

        //Condition
        int BuffAddPercentage { get; }
        bool IgnoreInvincible { get; }

        string VfxMaterial { get; }

        int VfxAdd { get; }
        string VfxAddPos { get; }

        int VfxTriggered { get; }
        string VfxTriggeredPos { get; }

        int VfxEnd { get; }
        string VfxEndPos { get; }
        int VfxEndTime { get; }

        //Duration
        int BuffTime { get; }
        int BuffTimeRandom { get; }
        int BuffTickTime { get; }

        int DelayTime { get; }
        int Cooldown { get; }
        int GroupCooldownId { get; }
        int GroupCooldownTime { get; }

        //Stack
        int StackGroupId { get; }
        int StackGroupLevelMax { get; }
        /// <summary>
        /// Stack type and max level are set separately for same-source and different-source
        /// stacking.
        /// </summary>
        BuffStackType StackTypeSameSource { get; }
        int StackLevelMaxSameSource { get; }
        BuffStackType StackTypeDiffSource { get; }
        int StackLevelMaxDiffSource { get; }

        int[] EffectsID { get; }

        bool IsDebuff { get; }

        float GetBuffTimeUnderDebuffTime(float decreaseDebuff);
    }
}
