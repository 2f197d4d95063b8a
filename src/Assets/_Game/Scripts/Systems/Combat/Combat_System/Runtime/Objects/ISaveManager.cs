/*
 * Saved data supplies its own key; the manager saves it and loads it back by key as a typed
 * record.
 */
namespace CombatSystem.Core
{
    public interface ISavedData
    {
        string GetKey();
    }


    public interface ISavedDataWrapper<T> where T : ISavedData
    {
        T SavedData { get; }

        void InitData(string id);

        void SaveData();
    }


    public interface ISaveManager
    {
        void Save(ISavedData saveData);

        T LoadData<T>(string key) where T : ISavedData;

    }
}
