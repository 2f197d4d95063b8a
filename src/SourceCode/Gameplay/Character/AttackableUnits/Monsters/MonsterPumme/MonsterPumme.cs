/*
 * Attackable unit whose CanMove always returns false, so movement checks on it fail.
 */
using CombatSystem.Core;

using Scripts.BehaviorTree;

using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class MonsterPumme : AttackableUnit
    {

        public override bool CanMove()
        {
            return false;
        }

    }
}
