/*
 * Pairs a target unit with a buff event type; the constructor sets both, and the public setters
 * allow later changes.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class ProcessBuffEventInfo : IProcessBuffEventInfo{
        public IAttackableUnit Target { get; set; }
        public BuffEventType EventType { get; set; }

        public ProcessBuffEventInfo(IAttackableUnit target, BuffEventType eventType) {
            Target = target;
            EventType = eventType;
        }
    }
}
