/*
 * Builds buff effect objects from data: the public CreateBuffEffect takes the effect data, and the
 * private overload picks the concrete class whose name equals the data's ScriptName and calls its
 * constructor with the same buff, source unit, target unit and data. Each call returns a new
 * instance. Null data only logs and yields null, while a name with no matching case throws, so bad
 * data gives callers either null or an exception, never a silent default.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Content.Resource.Scripts.GamePlay;
using DataAccess.RuntimeData.Scripts;
using Helper;
using UnityEngine;
using static CombatSystem.Core.BaseStatDefinitions;

namespace CombatSystem.Scripts
{
    public class BuffEffectCreator
    {
        /// <summary>
        /// buff, fromUnit and targetUnit are passed on unchecked; some constructors use them at
        /// once, for example DOTBuff reads FromUnit.Stats and QuickRegenBuffEffect reads
        /// buff.BuffData, so a null there fails during creation.
        /// </summary>
        public static IBuffEffect CreateBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData)
        {
            // Null data is reported with a log message only; callers receive null and must check
            // for it.
            if (buffEffectData == null)
            {
                Debug.Log(message: "Create Buff Effect Failed");

                return null;
            }

            return CreateBuffEffect(buffEffectData.ScriptName, buff, fromUnit, targetUnit, buffEffectData);
        }

        private static IBuffEffect CreateBuffEffect(string className, IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData)
        {
            // Case labels come from nameof, so ScriptName must equal the class's simple name
            // exactly, case included: "DOTBuff" matches, while "DotBuff" or a namespace-qualified
            // name does not. Renaming a class changes the string it expects from data.
            switch (className)
            {
                // Adding a new effect class means adding a case here, and the class must offer the
                // same four-argument constructor.
                case nameof(StatAdjustBuff):
                    // Each branch hands over the arguments unchanged; any parsing of cookies or
                    // additional data happens in the chosen constructor.
                    return new StatAdjustBuff(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(DOTBuff):
                    return new DOTBuff(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(RandomHpHealingEffect):
                    return new RandomHpHealingEffect(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(AddSpellEffect):
                    return new AddSpellEffect(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(HealingAdjustBuff):
                    return new HealingAdjustBuff(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(ElectroEffect):
                    return new ElectroEffect(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(RicochetEffect):
                    return new RicochetEffect(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(HeadshotEffect):
                    return new HeadshotEffect(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(AddNormalAttackModifier):
                    return new AddNormalAttackModifier(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(AddBuffEffect):
                    return new AddBuffEffect(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(NormalAttackVfxAttach):
                    return new NormalAttackVfxAttach(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(TriggerUpdateMainSpellAmmoEffect):
                    return new TriggerUpdateMainSpellAmmoEffect(buff, fromUnit, targetUnit, buffEffectData);
                    case nameof(TriggerUpdateCharacterStatEffect):
                    return new TriggerUpdateCharacterStatEffect(buff, fromUnit, targetUnit, buffEffectData);
                   
                    case nameof(AddBuffTriggerEffect):
                    return new AddBuffTriggerEffect(buff, fromUnit, targetUnit, buffEffectData);
                    case nameof(KnockBackEffect):
                    return new KnockBackEffect(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(StunEffect):
                    return new StunEffect(buff, fromUnit, targetUnit, buffEffectData);
                   
                    case nameof(TriggerDamageEffect):
                    return new TriggerDamageEffect(buff, fromUnit, targetUnit, buffEffectData);
                   
                    case nameof(UpgradeSpell):
                    return new UpgradeSpell(buff, fromUnit, targetUnit, buffEffectData);
                    case nameof(BuffVfxPlayer):
                    return new BuffVfxPlayer(buff, fromUnit, targetUnit, buffEffectData);
                   
                    case nameof(VulnerableBuffEffect):
                    return new VulnerableBuffEffect(buff, fromUnit, targetUnit, buffEffectData);
                    case nameof(VulnerableBuffRemoveEffect):
                    return new VulnerableBuffRemoveEffect(buff, fromUnit, targetUnit, buffEffectData);
                   
                    case nameof(VulnerableBuff):
                    return new VulnerableBuff(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(MeleeElectroEffect):
                    return new MeleeElectroEffect(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(MeleeFuryEffect):
                    return new MeleeFuryEffect(buff, fromUnit, targetUnit, buffEffectData);
                   
                    case nameof(MeleeThirdBlowEffect):
                    return new MeleeThirdBlowEffect(buff, fromUnit, targetUnit, buffEffectData);
                    case nameof(QuickRegenBuffEffect):
                    return new QuickRegenBuffEffect(buff, fromUnit, targetUnit, buffEffectData);
                case nameof(KnockInAirborneBuffEffect):
                    return new KnockInAirborneBuffEffect(buff, fromUnit, targetUnit, buffEffectData);
                    case nameof(BounceAdjustBuff):
                    return new BounceAdjustBuff(buff, fromUnit, targetUnit, buffEffectData);
                    case nameof(PierceAdjustBuff):
                    return new PierceAdjustBuff(buff, fromUnit, targetUnit, buffEffectData);
                    case nameof(DOTTileBuff):
                    return new DOTTileBuff(buff, fromUnit, targetUnit, buffEffectData);
                // A null or unknown ScriptName falls through to here, and the exception message
                // carries the name so the data entry can be found.
                default:
                    throw new NotImplementedException($"not implement buff effect {className}");
            }
        }
    }
}
