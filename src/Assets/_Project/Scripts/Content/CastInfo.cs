/*
 * Mutable bundle of cast details: target point and unit, caster, direction, damage, buff ids to
 * affect and a flag that turns off electro effects.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content
{
    public class CastInfo : ICastInfo
    {
        public Vector3 TargetPosition { get; set; }
        public IAttackableUnit Target { get; set; }
        public IAttackableUnit From { get; set; }
        public Vector3 CastDirection { get; set; }

        public float Damage { get; set; }

        public IEnumerable<int> AffectBuffs { get; set; }

        public bool DontApplyElectroEffect { get; set; }
    }
}
