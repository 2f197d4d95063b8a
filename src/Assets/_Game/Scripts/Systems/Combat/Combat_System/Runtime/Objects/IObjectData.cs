/*
 * Any object data that can report the name of its model.
 */
namespace CombatSystem.Core
{
    public interface IObjectData
    {
        string GetModelName();
    }
}
