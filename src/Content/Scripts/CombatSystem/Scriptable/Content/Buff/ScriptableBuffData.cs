/*
 * Editor-made asset holding the full definition of one buff: identity and text, add, trigger and
 * end events with their conditions and counts, effect visuals, timing, cooldowns, stacking rules
 * and linked effect IDs. ToString joins every field into one semicolon-separated string, and
 * GetHash runs SHA-256 over that string, so the hash changes whenever any serialized value
 * changes. GetBuffTimeUnderDebuffTime converts the millisecond BuffTime into seconds. For debuffs
 * it also shortens that time by a clamped reduction fraction.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content.Scriptable
{
    [CreateAssetMenu(fileName = "BuffData", menuName = "ScriptableContent/Buff/BuffData", order = 1)]
    public class ScriptableBuffData : ScriptableObject, IBuffData, IHashable
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public string Name { get; set; }
        [field: SerializeField] public int BuffType { get; set; }
        [field: SerializeField] public string Icon { get; set; }
        [field: SerializeField] public string Description { get; set; }
        [field: SerializeField] public string AcquiredTips { get; set; }

        [field: SerializeField] public BuffEventType AddType { get; set; }
        [field: SerializeField] public int AddCondition { get; set; }

        [field: SerializeField] public BuffEventType TriggerType { get; set; }
        [field: SerializeField] public int TriggerTimesMax { get; set; }
        [field: SerializeField] public int TriggerCondition { get; set; }
        /// <summary>
        /// ToString writes a null array as empty text, so a null array and an empty array give the
        /// same string and the same hash.
        /// </summary>
        [field: SerializeField] public int[] TriggerCookies { get; set; }

        [field: SerializeField] public BuffEventType EndType { get; set; }
        [field: SerializeField] public int EndTimesMax { get; set; }
        [field: SerializeField] public int EndCondition { get; set; }
        [field: SerializeField] public int[] EndCookies { get; set; }

        [field: SerializeField] public int BuffAddPercentage { get; set; }
        [field: SerializeField] public bool IgnoreInvincible { get; set; }

        [field: SerializeField] public string VfxMaterial { get; set; }
        [field: SerializeField] public int VfxAdd { get; set; }
        [field: SerializeField] public string VfxAddPos { get; set; }
        [field: SerializeField] public int VfxTriggered { get; set; }
        [field: SerializeField] public string VfxTriggeredPos { get; set; }
        [field: SerializeField] public int VfxEnd { get; set; }
        [field: SerializeField] public string VfxEndPos { get; set; }
        [field: SerializeField] public int VfxEndTime { get; set; }

        /// <summary>
        /// GetBuffTimeUnderDebuffTime treats this value as milliseconds and multiplies it by 0.001
        /// to return seconds.
        /// </summary>
        [field: SerializeField] public int BuffTime { get; set; }
        [field: SerializeField] public int BuffTimeRandom { get; set; }
        [field: SerializeField] public int BuffTickTime { get; set; }
        [field: SerializeField] public int DelayTime { get; set; }

        [field: SerializeField] public int Cooldown { get; set; }
        [field: SerializeField] public int GroupCooldownId { get; set; }
        [field: SerializeField] public int GroupCooldownTime { get; set; }

        [field: SerializeField] public int StackGroupId { get; set; }
        [field: SerializeField] public int StackGroupLevelMax { get; set; }
        [field: SerializeField] public BuffStackType StackTypeSameSource { get; set; }
        [field: SerializeField] public int StackLevelMaxSameSource { get; set; }
        [field: SerializeField] public BuffStackType StackTypeDiffSource { get; set; }
        [field: SerializeField] public int StackLevelMaxDiffSource { get; set; }

        [field: SerializeField] public int[] EffectsID { get; set; }

        [field: SerializeField]  public bool IsDebuff { get; set; }

        public override string ToString()
        {
            // The field order here is not declaration order: DelayTime comes last, after
            // EffectsID. Array elements are joined with the same ';' separator as the fields, so
            // the number of ';'-separated parts varies with the array lengths.
            return $"{ID};{Name};{BuffType};{Icon};{Description};{AcquiredTips};{AddType};{AddCondition};{TriggerType};{TriggerTimesMax};{TriggerCondition};{(TriggerCookies == null ? "" : string.Join(";", TriggerCookies))};{EndType};{EndTimesMax};{EndCondition};{(EndCookies == null ? "" : string.Join(";", EndCookies))};{BuffAddPercentage};{IgnoreInvincible};{VfxMaterial};{VfxAdd};{VfxAddPos};{VfxTriggered};{VfxTriggeredPos};{VfxEnd};{VfxEndPos};{VfxEndTime};{BuffTime};{BuffTimeRandom};{BuffTickTime};{Cooldown};{GroupCooldownId};{GroupCooldownTime};{StackGroupId};{StackGroupLevelMax};{StackTypeSameSource};{StackLevelMaxSameSource};{StackTypeDiffSource};{StackLevelMaxDiffSource};{(EffectsID == null ? "" : string.Join(";", EffectsID))};{DelayTime}";
        }
        
        /// <summary>
        /// Hashes the ToString text, so any change to that method's order or format changes every
        /// hash, even for unchanged data.
        /// </summary>
        public string GetHash()
        {
            return global::API.Sha256Hash(ToString());
        }

        /// <summary>
        /// Returns the buff duration in seconds. decreaseDebuff is the fraction taken off a
        /// debuff's time and has no effect when IsDebuff is false.
        /// </summary>
        public float GetBuffTimeUnderDebuffTime(float decreaseDebuff)
        {
            if (this.IsDebuff)
            {
                // Clamping to 0..1 keeps the result between zero and the full duration: 1.5
                // becomes 1 and yields 0 seconds, while a negative value becomes 0 and yields the
                // full time.
                decreaseDebuff = Mathf.Clamp01(decreaseDebuff);
                // Example: BuffTime 4000 with decreaseDebuff 0.25 gives 0.75 * 4000 * 0.001 = 3
                // seconds.
                return (1f - decreaseDebuff) * BuffTime * 0.001f;
            }
            
            return BuffTime * 0.001f;
        }
    }
}
