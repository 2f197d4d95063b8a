using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IObjectManager
    {
        IGameObject LoadGameObject(string objectName);
        Task<IChampion> CreateChampion(string characterName, IChampionData championData, ICharacterData characterData, ICharacterStatsData statsData, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0);
        Task<IAttackableUnit> CreateGameCharacter(string characterName, ICharacterData characterData, ICharacterStatsData statsData, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0);
        Task<ISpellProjectile> CreateSpellProjectile(ICreateProjectileData data, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0);
        Task<IVfxHandler> CreateVfxHandler(string vfxName, IVfxData vfxData, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0);

        /// <summary>
        /// Get the  closest units by range from position
        /// </summary>
        /// <param name="position"> center position</param>
        /// <param name="parameter"> filter target parameter </param>
        /// <param name="range"> valiation range</param>
        /// <param name="useRayCast"> use raycast to avoid obstacle </param>
        /// <param name="angle"> max angle rotation to from direct</param>
        /// <param name="fromDirect"> from direction</param>
        /// <returns>List of attackable unit</returns>
        IAttackableUnit GetNearestUnit(Vector3 position, ITargetFilterParameter parameter, float range, bool useRayCast, float angle, Vector3 fromDirect, List<IGameObject> exceptions = null);

        /// <summary>
        /// Get the closest units by range from position
        /// </summary>
        /// <param name="position"> center position</param>
        /// <param name="range"> valiation range</param>
        /// <param name="useRayCast">use raycast to avoid obstacle</param>
        /// <param name="parameter">filter target parameter</param>
        /// <param name="exceptions"> units will be ignored</param>
        /// <returns>List of attackable unit</returns>
        IAttackableUnit GetNearestUnit(Vector3 position, float range, bool useRayCast, ITargetFilterParameter parameter, List<IGameObject> exceptions = null);


        /// <summary>
        /// Get list of game objects in ranges
        /// </summary>
        /// <param name="teamId"> game target team id</param>
        /// <param name="range"> Range of finding unit</param>
        /// <param name="isAlive"> filter is alive</param>
        /// <param name="exceptions"> except objects</param>
        IEnumerable<IGameObject> FindAllGameObjects(TeamId teamId = TeamId.None, float range = 0, float positionX = 0, float positionY = 0, float positionZ = 0, bool isAlive = true, List<IGameObject> exceptions = null);
        /// <summary>
        /// Get the list of unit in Map by param
        /// </summary>
        IEnumerable<IAttackableUnit> GetUnitInRanges(Vector3 position, float range, bool useRayCast, ITargetFilterParameter parameter, List<IGameObject> exceptions = null);


        void OnCharacterDie(ICharacterDieParameter parameter);

        void AddGameUnit(IAttackableUnit unit);

        void RemoveGameUnit(IAttackableUnit unit);

        IAttackableUnit GetGameUnit(uint id);

        void ClearAll(List<IGameObject> exceptions = null);
        void ClearChampions();

        void AddObject(IGameObject o);

        void RemoveObject(IGameObject o, bool intermediate = false);

        void RemoveAllAttackableUnit(List<IAttackableUnit> excepts = null, bool intermediate = false, CharacterType? chaType = null);

        IGameObject GetObjectByID(uint id);
    }


}
