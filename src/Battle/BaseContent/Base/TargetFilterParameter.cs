/*
 * Pairs a source unit with a TargetFilter; the parameterless constructor leaves SourceUnit null
 * and Filter at its default, so both can be set later.
 */
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class TargetFilterParameter : ITargetFilterParameter {
        public IAttackableUnit SourceUnit { get; set; }
        public TargetFilter Filter { get; set; }

        public TargetFilterParameter(IAttackableUnit sourceUnit,  TargetFilter filter) {
            SourceUnit = sourceUnit;
            Filter = filter;
        }

        public TargetFilterParameter() {
        }
    }
}
