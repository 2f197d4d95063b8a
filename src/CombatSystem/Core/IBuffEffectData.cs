/*
 * Read-only effect row: ID, effect kind, timing kind, name, six float cookies and extra key-value
 * data, plus a script name. The BuffEffectType notes show that each cookie's meaning depends on
 * EffectType.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public interface IBuffEffectData : IHashable
    {
        int ID { get; }
        BuffEffectType EffectType { get; }
        BuffEffectTimeType TimeType { get; }
        string EffectName { get; }
        float Cookie1 { get; }
        float Cookie2 { get; }
        float Cookie3 { get; }
        float Cookie4 { get; }
        float Cookie5 { get; }
        float Cookie6 { get; }
        IEnumerable<AdditionalKeyValue> AdditionalData { get; }
        string ScriptName { get; }
    }
}
