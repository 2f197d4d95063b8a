/*
 * Generic holder for one IData value, set by InitData and read through Data.
 */
namespace CombatSystem.Core
{
    public interface IDataWrapper<T> where T : IData
    {
        T Data { get; }

        void InitData(T data);
    }
}
