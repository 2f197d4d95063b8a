/*
 * Boss cast whose cast effects and AOE are centred on the caster. GetCastPosition returns the
 * caster's own position. OnSpellCast runs the cast steps itself instead of calling the base
 * implementation, and guards each step by what the spell data provides. The order is spell
 * scripts, dash, projectiles, casting vfx and sfx, the on-start AOE, the direct target effect, and
 * finally OnSpellPostCast.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{

    public class MelonBossSpell01 : Spell
    {
        public MelonBossSpell01(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override Vector3 GetCastPosition(ICastInfo castInfo)
        {
            return castInfo.From.Position;
        }

        public override void OnSpellCast()
        {
            foreach (var script in this.SpellScripts)
            {
                script.OnSpellCast();
            }
            if (SpellHelper.HasDashPhase(this.SpellData))
            {
                this.StartDashing();
            }
            if (SpellHelper.HasSpellProjectile(this.SpellData))
            {
                this.LaunchProjectiles();
            }
            if (SpellHelper.HasCastingVfx(this))
            {
                this.PlayVfxs(this.CastingVfxIds, GetCastPosition(castInfo), Quaternion.identity, this.Owner, null, castInfo.Target);
            }
            if (SpellHelper.HasCastingSfx(this.SpellData))
            {
                this.PlaySfx(this.SpellData.CastSfxID, GetCastPosition(castInfo), this.Owner);
            }
            // The AOE group runs only when AOEApplyType includes OnStartCast. Applying effects
            // within it also needs the OnAOE apply flag, and they are reported under both the
            // OnCast and OnAOE phases.
            if (this.SpellData.AOEApplyType.HasFlag(SpellAOEApplyType.OnStartCast))
            {
                if (SpellHelper.HasAoeVfx(this))
                {
                    this.PlayVfxs(this.AoeVfxIds, GetCastPosition(castInfo), GameHelper.RotationFromDirection(this.castInfo.CastDirection), this.Owner, null, castInfo.Target);
                }
                if (SpellHelper.HasAoeSfx(this.SpellData))
                {
                    this.PlaySfx(this.SpellData.AoeSfxID, GetCastPosition(castInfo), this.Owner);
                }
                if (this.SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnAOE))
                {
                    this.ApplyAoe(GetCastPosition(castInfo), this.castInfo.CastDirection, (targets) =>
                    {
                        this.ApplyAoeEffect(castInfo, targets, null, ApplyEffectType.OnCast | ApplyEffectType.OnAOE);
                    });
                }
            }
            // A direct hit needs a target, the OnCast flag, and a target that passes the spell's
            // filter flags against the caster.
            if (castInfo.Target != null && this.SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnCast))
            {
                if (SpellHelper.IsValidTarget(castInfo.From, castInfo.Target, this.SpellData.TargetFilterFlags))
                {
                    this.ApplyEffect(castInfo, castInfo.Target, null, GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnCast));
                }
            }

            // Called explicitly, since the base OnSpellCast is not.
            this.OnSpellPostCast();
        }
    }
}
