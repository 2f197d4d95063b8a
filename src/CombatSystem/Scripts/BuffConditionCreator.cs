/*
 * Factory that turns condition data into a condition object. It picks the class by the data's
 * script name and passes the four units straight through.
 */
using CombatSystem.Core;
using System;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public static class BuffConditionCreator
    {
        public static IBuffCondition CreateBuffCondition( IAttackableUnit casterUnit, IAttackableUnit targetUnit, IAttackableUnit selfUnit, IAttackableUnit attackerUnit,
                                                          IBuffConditionData buffConditionData )
        {
            // Null data logs a message and returns null instead of throwing, so callers must check
            // the result.
            if ( buffConditionData == null )
            {
                Debug.Log("Create condition Failed");
                return null;
            }
            return CreateBuffCondition( buffConditionData.ScriptName, casterUnit, targetUnit, selfUnit, attackerUnit, buffConditionData );
        }

        private static IBuffCondition CreateBuffCondition( string className, IAttackableUnit casterUnit, IAttackableUnit targetUnit, IAttackableUnit selfUnit, IAttackableUnit attackerUnit,
                                                          IBuffConditionData buffConditionData )
        {
            // Matching is an exact, case-sensitive string comparison on the script name. For
            // example, "HpCondition" yields an HpCondition. Any name other than the three listed
            // throws NotImplementedException, so a new condition class needs a new case here.
            return className switch
            {
                "AlwaysSatisfyCondition" => new AlwaysSatisfyCondition( casterUnit, targetUnit, selfUnit, attackerUnit, buffConditionData ),
                "HpCondition" => new HpCondition( casterUnit, targetUnit, selfUnit, attackerUnit, buffConditionData ),
                "BulletCondition" => new BulletCondition( casterUnit, targetUnit, selfUnit, attackerUnit, buffConditionData ),
                _ => throw new NotImplementedException( ($"Not implement buff condition {className}") )
            };
        }
    }
}
