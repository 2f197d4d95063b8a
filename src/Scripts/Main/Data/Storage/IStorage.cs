/*
 * Storage kinds and a storage contract: initialise, save, load with or without a JSON string, and
 * return the data as a string.
 */
namespace Game.Core {
    public enum StorageType {
        AirBridge = 0,
        UserInfo = 1,
    }
    
    public interface IStorage {
        public void Init();
        public void Save();
        public void Load();
        public void Load(string json);
        public string GetData();
    }
    
}
