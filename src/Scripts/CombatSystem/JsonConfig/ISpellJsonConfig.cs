/*
 * Additional spell data entry made of an ID, a name and an untyped values array, so readers must
 * cast each value.
 */
using Newtonsoft.Json;
using Game.Common;

namespace CombatSystem.Core
{
    #region Ammo

    public interface ISpellJsonAdditionalData
    {
        int ID { get; }
        string Name { get; }
        object[] Values { get; }
    }

    #endregion
}
