/*
 * Differs from the base spell only in its targeting indicator, which it builds from the spell
 * data's projectile count, recoil per launch, indicator path, cast range, and cone, circle and
 * rectangle sizes.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BuckSkill3 : Spell
    {
        public BuckSkill3(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
        }

        public override ISpellIndicatorConfig GetSpellIndicatorConfig()
        {
            return new BuckSkill3IndicatorConfig(SpellData.ProjectilePerLaunch, SpellData.RecoilPerProjectileLaunch,
                SpellData.SpellIndicatorPath, GetCastRange(), SpellData.AoeConeAngle, SpellData.AoeCircleRadius,
                SpellData.AoeRectSizes);
        }
    }
}
