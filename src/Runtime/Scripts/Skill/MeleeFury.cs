/*
 * Deals splash damage around a melee hit. On each trigger it takes the first struck unit's
 * position and finds enemies of the buff's source within furyRange, leaving out every unit the
 * trigger already hit. It then sends them one physical damage event based on the source's attack.
 * A single DamageEventParameters object is filled in the constructor, and only its damage and
 * targets change per trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class MeleeFuryEffect : ABuffEffect
    {
        private float furyRange;
        private float damagePercent;
        private GameController gameController;
        private ITargetFilterParameter filterParameter;
        private IStat fromUnitAttackStat;
        private DamageEventParameters parameters = new DamageEventParameters();
        public MeleeFuryEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            fromUnitAttackStat = FromUnit.Stats.GetBaseStat(BaseStatDefinitions.atk);
            furyRange = Convert.ToInt32(GameHelper.GetDataValueByName("fury_range", BuffEffectData.AdditionalData)) / 1000f;
            damagePercent = Convert.ToInt32(GameHelper.GetDataValueByName("damage_percent", BuffEffectData.AdditionalData)) / 1000f;
            parameters.From = FromUnit;
            parameters.DamageType = DamageType.Physic;
            // Crit rate and crit damage are zeroed and the hit rate is set to 100, so the splash
            // never crits.
            parameters.CritRate = 0;
            parameters.CritDamageRate = 0;
            parameters.TrueHitRate = 100;
            gameController = GameController.Instance;
            filterParameter = new TargetFilterParameter(fromUnit, TargetFilter.Enemy);
        }
        
        public override BuffEffectType GetType()
        {
            return BuffEffectType.Damage;
        }

        public override void OnTrigger(IBuffEffectEventTriggerInfo triggerData)
        {
            var firstTarget = triggerData.Targets.ElementAt(0);
            var otherTargets = 
                GetNearestUnit(firstTarget.Position, filterParameter, furyRange, triggerData.Targets.Select(target => (IGameObject)target).ToList());
            // The attack total is read at each trigger. damagePercent is already in thousandths
            // and is divided by 100 again, so a config value of 500 and an attack of 200 give 200
            // × 0.005 = 1.
            parameters.Damage = fromUnitAttackStat.Total * (damagePercent / 100f);
            parameters.Targets = otherTargets;
            GameplayHelper.TriggerTakeDamageAction(parameters);
        }

        /// <summary>
        /// exceptions defaults to null, but the call in OnTrigger always passes the trigger's
        /// targets.
        /// </summary>
        private IEnumerable<IAttackableUnit> GetNearestUnit(Vector3 position, ITargetFilterParameter parameter, float range, List<IGameObject> exceptions = null)
        {
            return gameController.FindNearUnits(position, parameter, range, false, exceptions);
        }
    }
}
