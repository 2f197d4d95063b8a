/*
 * Keeps one persistent ServiceManager holding the game's service instances, registered under their
 * interface types. The first ServiceManager to wake becomes Instance, survives scene loads and
 * builds the services, and later copies destroy their GameObject. GetService then fetches a
 * service by the interface type it was registered under.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    public class ServiceManager : MonoBehaviour, IServiceManager
    {
        public Dictionary<System.Type, IService> services { get; private set; }

        /// <summary>
        /// T must be the registered interface, such as ILevelupService; a concrete class or
        /// unregistered type is not a key, so the indexer throws KeyNotFoundException. services is
        /// null until Init runs.
        /// </summary>
        public T GetService<T>() where T : IService
        {
            System.Type type = typeof(T);
            return (T)services[type];
        }
        
        /// <summary>
        /// Calling Init again replaces every service with a new instance, dropping their caches.
        /// </summary>
        public void Init()
        {
            var newServices = new Dictionary<System.Type, IService>
            {
                { typeof(ILevelupService), new LevelUpService()},
                { typeof(IRarityService), new RarityService()},
                { typeof(IMonsterService), new MonsterService()},
                { typeof(ILootSystemService), new LootSystemService()},
                { typeof(ITrackingService), new TrackingService()},
                { typeof(IEquipService), new EquipService()},
                { typeof(IItemPackService), new ItemPackService()}
            };
            services = newServices;
        }

        public static ServiceManager Instance { get; set; }
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);    
                Init();            
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
