/*
 * Read-only condition row: ID, kind, three float parameters and a script name.
 */
namespace CombatSystem.Core
{
    public interface IBuffConditionData
    {
        int ID { get; }
        BuffConditionType Type { get; }
        float Cookie1 { get; }
        float Cookie2 { get; }
        float Cookie3 { get; }
        string ScriptName { get; }
    }
}
