/*
 * Stores saved-data objects as JSON strings in PlayerPrefs and reads them back, through one lazily
 * created shared instance. Save writes each object under the key it reports from GetKey, and
 * LoadData reads a key back into the requested type.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content
{
    public class LocalSaveManager:ISaveManager
    {
        private static LocalSaveManager _instance;

        private LocalSaveManager()
        {
        }

        /// <summary>
        /// The first call creates the instance and every later call returns that same one; the
        /// private constructor makes this the only way to get one.
        /// </summary>
        public static LocalSaveManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LocalSaveManager();
            }

            return _instance;
        }

        public T LoadData<T>(string key) where T : ISavedData
        {
            // A missing key yields an empty string here rather than an error.
            var savedJson = PlayerPrefs.GetString(key,string.Empty);
            return JsonUtility.FromJson<T>(savedJson);
        }

        public void Save(ISavedData saveData)
        {
            var savedJson = JsonUtility.ToJson(saveData);
            PlayerPrefs.SetString(saveData.GetKey(),savedJson);
        }
    }
}
