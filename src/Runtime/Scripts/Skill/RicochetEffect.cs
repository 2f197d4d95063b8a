/*
 * Adds a ricochet script to the target unit's normal attack for as long as the buff lasts. The
 * constructor reads range, cooldown, bounce count and per-bounce damages from the effect data,
 * then builds one script instance that OnAdd attaches and OnEnd removes.
 */
using System.Linq;
using System.Reflection;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class RicochetEffect : ABuffEffect
    {
        public float[] RicochetDamages { get; private set; } = new[] {0.5f, 0.25f};
        public float RicochetRange { get; private set; } = 5f;
        public float Cooldown { get; private set; } = 2f;

        private ISpellScript ricochetScript;
        
        public RicochetEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            RicochetRange = BuffEffectData.Cookie1;
            Cooldown = BuffEffectData.Cookie2;
            // The cast drops any fraction, so a Cookie3 of 2.7 gives 2 damage entries.
            RicochetDamages = new float[(int) BuffEffectData.Cookie3];
            for (int i = 0; i < RicochetDamages.Length; i++)
            {
                // Entry i is read by reflection from property Cookie{4+i}, so a count of 2 reads
                // Cookie4 and Cookie5.
                RicochetDamages[i] =
                    (float) BuffEffectData.GetType().GetProperty($"Cookie{4 + i}").GetValue(BuffEffectData);
            }

            ricochetScript = new RicochetSpellScript(targetUnit.NormalAttackSpell, RicochetDamages, RicochetRange,
                Cooldown, true);
        }
        public override BuffEffectType GetType()
        {
            return BuffEffectType.CastBullet;
        }

        public override void OnAdd()
        {
            // This returns when there is no normal attack spell (the comparison gives null) or the
            // script is already attached, so it is never added twice.
            if (TargetUnit.NormalAttackSpell?.SpellScripts.Contains(ricochetScript) != false)
                return;
            TargetUnit.NormalAttackSpell.AddScript(ricochetScript); 
        }

        public override void OnEnd()
        {
            // This returns when there is no normal attack spell or the script is not attached.
            if (TargetUnit.NormalAttackSpell?.SpellScripts.Contains(ricochetScript) != true)
                return;
            TargetUnit.NormalAttackSpell.RemoveScript(ricochetScript);
        }
    }
}
