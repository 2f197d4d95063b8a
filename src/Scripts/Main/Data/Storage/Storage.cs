using Newtonsoft.Json;
using UnityEngine;

namespace Game.Core
{
    /// A model kept in PlayerPrefs as JSON under its storage key.
    public abstract class Storage<TModel> : IStorage where TModel : class, new()
    {
        private TModel model;

        protected abstract string Key { get; }

        public TModel Get()
        {
            if (model == null) Load();
            return model;
        }

        public void Init()
        {
            model = new TModel();
        }

        public void Save()
        {
            PlayerPrefs.SetString(Key, GetData());
            PlayerPrefs.Save();
        }

        public void Load()
        {
            Load(PlayerPrefs.GetString(Key, string.Empty));
        }

        public void Load(string json)
        {
            model = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<TModel>(json);
            if (model == null) Init();
        }

        public string GetData()
        {
            return JsonConvert.SerializeObject(Get());
        }
    }

    public class ModelStorageUserInfo
    {
        public int SelectedHeroId;
    }

    public class ModelStorageAirBridge
    {
        public string Channel;
    }

    /// The hero the player last selected.
    [Factory(StorageType.UserInfo, true)]
    public class StorageUserInfo : Storage<ModelStorageUserInfo>
    {
        protected override string Key => "storage_user_info";
    }

    /// The AirBridge channel the install came from, until it is sent to the server.
    [Factory(StorageType.AirBridge, true)]
    public class StorageAirBridge : Storage<ModelStorageAirBridge>
    {
        protected override string Key => "storage_air_bridge";
    }
}
