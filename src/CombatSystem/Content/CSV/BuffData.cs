/*
 * Plain rows of the buff tables, each implementing its Core interface so combat code reads them
 * through IBuffData and its sibling interfaces. BuffData holds a buff's add, trigger, end, timing
 * and stacking settings and the effect IDs it applies. BuffConditionData and BuffEffectData carry
 * their parameters in numbered cookie fields, and BuffAddData pairs a spell add type and delay
 * with a buff ID. Only BuffData and BuffEffectData compute anything.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content.CSV
{
    public class BuffData : IBuffData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int BuffType { get; set; }
        public string Icon { get; set; }
        public string Description { get; set; }
        public string AcquiredTips { get; set; }
        public BuffEventType AddType { get; set; }
        public int AddCondition { get; set; }
        public BuffEventType TriggerType { get; set; }
        public int TriggerTimesMax { get; set; }
        public int TriggerCondition { get; set; }
        public int[] TriggerCookies { get; set; }
        public BuffEventType EndType { get; set; }
        public int EndTimesMax { get; set; }
        public int EndCondition { get; set; }
        public int[] EndCookies { get; set; }
        public int BuffAddPercentage { get; set; }
        public bool IgnoreInvincible { get; set; }
        public string VfxMaterial { get; set; }
        public int VfxAdd { get; set; }
        public string VfxAddPos { get; set; }
        public int VfxTriggered { get; set; }
        public string VfxTriggeredPos { get; set; }
        public int VfxEnd { get; set; }
        public string VfxEndPos { get; set; }
        public int VfxEndTime { get; set; }
        /// <summary>
        /// Read as milliseconds: GetBuffTimeUnderDebuffTime multiplies it by 0.001 to return
        /// seconds.
        /// </summary>
        public int BuffTime { get; set; }
        public int BuffTimeRandom { get; set; }
        public int BuffTickTime { get; set; }
        public int DelayTime { get; set; }
        public int Cooldown { get; set; }
        public int GroupCooldownId { get; set; }
        public int GroupCooldownTime { get; set; }
        public int StackGroupId { get; set; }
        public int StackGroupLevelMax { get; set; }
        public BuffStackType StackTypeSameSource { get; set; }
        public int StackLevelMaxSameSource { get; set; }
        public BuffStackType StackTypeDiffSource { get; set; }
        public int StackLevelMaxDiffSource { get; set; }
        public int[] EffectsID { get; set; }
        public bool IsDebuff { get; set; }

        /// <summary>
        /// Returns the duration in seconds, shortened by a reduction fraction only when the buff is
        /// a debuff. For example, BuffTime 4000 with decreaseDebuff 0.25 gives (1 − 0.25) × 4000 ×
        /// 0.001 = 3 seconds for a debuff and 4 seconds otherwise.
        /// </summary>
        public float GetBuffTimeUnderDebuffTime(float decreaseDebuff)
        {
            // The clamp keeps the fraction between 0 and 1, so 1.5 yields 0 seconds rather than a
            // negative time, and a negative value cannot lengthen the debuff.
            if (IsDebuff) return (1f - Mathf.Clamp01(decreaseDebuff)) * BuffTime * 0.001f;
            return BuffTime * 0.001f;
        }
    }

    public class BuffConditionData : IBuffConditionData
    {
        public int ID { get; set; }
        public BuffConditionType Type { get; set; }
        public float Cookie1 { get; set; }
        public float Cookie2 { get; set; }
        public float Cookie3 { get; set; }
        public string ScriptName { get; set; }
    }

    public class BuffEffectData : IBuffEffectData
    {
        public int ID { get; set; }
        public BuffEffectType EffectType { get; set; }
        public BuffEffectTimeType TimeType { get; set; }
        public string EffectName { get; set; }
        public float Cookie1 { get; set; }
        public float Cookie2 { get; set; }
        public float Cookie3 { get; set; }
        public float Cookie4 { get; set; }
        public float Cookie5 { get; set; }
        public float Cookie6 { get; set; }
        public string ScriptName { get; set; }
        public string AdditionalData { get; set; }
        /// <summary>
        /// The interface gets parsed pairs, parsed again from the raw cell on every read, while the
        /// public string keeps the cell as loaded.
        /// </summary>
        IEnumerable<AdditionalKeyValue> IBuffEffectData.AdditionalData => CsvAdditionalData.Parse(AdditionalData);
    }

    public class BuffAddData : IBuffAddData
    {
        public int ID { get; set; }
        public int BuffID { get; set; }
        public SpellBuffAddType BuffAddType { get; set; }
        public float Delay { get; set; }
    }
}
