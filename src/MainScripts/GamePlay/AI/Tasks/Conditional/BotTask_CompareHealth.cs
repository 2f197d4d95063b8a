/*
 * Condition that compares the bot unit's health against a threshold. When usePercent is set, it
 * compares the health percent from Stats with percentValue; otherwise it compares current health
 * points with flatValue. The unit's value is always the left operand, so LessThan with a threshold
 * of 30 succeeds for 29.9 but not for 30.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;

namespace CombatSystem.GamePlay.AI
{
    public class CompareCurrentBotHP : BaseBotConditional
    {
        public SharedBool usePercent;
        public SharedFloat flatValue;
        public SharedFloat percentValue;
        public CompareType compareType;
        
        public override TaskStatus OnUpdate()
        {
            // Both values are read on every update, though only the one chosen by usePercent is
            // compared.
            var percent = BotCharacter.ControllingUnit.Stats.GetCurrentHealthPointPercent();
            var value = BotCharacter.ControllingUnit.Stats.CurrentHealthPoint;
            if (usePercent.Value)
            {
                if (!CompareValue(percent, percentValue.Value, compareType))
                {
                    return TaskStatus.Failure;
                }
            }
            else
            {
                if (!CompareValue(value, flatValue.Value, compareType))
                {
                    return TaskStatus.Failure;
                }
            }

            return TaskStatus.Success;
        }

        /// <summary>
        /// Equal and NotEqual compare floats exactly, so 49.999 does not equal 50. Any CompareType
        /// not listed returns false, which makes the task fail.
        /// </summary>
        private bool CompareValue(float value1, float compareValue, CompareType type)
        {
            switch (type)
            {
                case CompareType.NotEqual:
                    return value1 != compareValue;
                case CompareType.Equal:
                    return value1 == compareValue;
                case CompareType.LessThan:
                    return value1 < compareValue;
                case CompareType.LargeThan:
                    return value1 > compareValue;
                case CompareType.LessOrEqual:
                    return value1 <= compareValue;
                case CompareType.LargeOrEqual:
                    return value1 >= compareValue;
            }

            return false;
        }
    }
}
