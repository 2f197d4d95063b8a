/*
 * Behavior-tree condition that succeeds only when one shared int passes two separate comparisons,
 * one against a lower bound and one against an upper bound, each using its own comparison type set
 * in the inspector.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace CombatSystem.GamePlay.AI
{
public class CheckSharedIntRanged : Conditional
{
	[Tooltip("The first variable to compare")]
	public SharedInt variable;
    public CompareType minValueCompareType;
    [Tooltip("The min variable in ranged to compare")]
    public SharedInt compareMinValue;
    public CompareType maxValueCompareType;
    [Tooltip("The max variable in ranged to compare")]
    public SharedInt compareMaxValue;

	public override TaskStatus OnUpdate()
	{
        // Both checks must hold, and the && skips the max check once the min check fails; example:
        // variable 5, min 3 with LargeOrEqual, max 8 with LessThan gives 5 >= 3 and 5 < 8, so
        // Success.
        if (CompareValue(variable, compareMinValue, minValueCompareType) && CompareValue(variable, compareMaxValue, maxValueCompareType))
            return TaskStatus.Success;
        else return TaskStatus.Failure;
	}
    private bool CompareValue(SharedInt variable, SharedInt compareVariable, CompareType compareType)
    {
        switch (compareType)
        {
            case CompareType.Equal:
                return variable.Value.Equals(compareVariable.Value);
            case CompareType.LessThan:
                return variable.Value < compareVariable.Value;
            case CompareType.LessOrEqual:
                return variable.Value <= compareVariable.Value;
            case CompareType.LargeThan:
                return variable.Value > compareVariable.Value;
            case CompareType.LargeOrEqual:
                return variable.Value >= compareVariable.Value;
            // Any CompareType value not listed above is treated as not-equal.
            default: return !variable.Value.Equals(compareVariable.Value);
        }
    }
}
}
