/*
 * Names the unit a buff event applies to and the event type.
 */
namespace CombatSystem.Core
{
    public interface IProcessBuffEventInfo
    {
        IAttackableUnit Target { get; }
        BuffEventType EventType { get; }
    }
}
