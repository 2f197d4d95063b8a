/*
 * A single query that tells callers whether a special config is in use, grouped under testing.
 */
namespace CombatSystem.Core
{
    #region For Testing

    public interface IUseSpecialConfig
    {
        bool IsUseSpecialConfig();
    }
    #endregion
}
