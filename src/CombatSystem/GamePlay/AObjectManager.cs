/*
 * Declares the abstract scene component that gameplay code uses to spawn, look up, filter and
 * remove units, projectiles, effects and other game objects, with a concrete subclass supplying
 * every behaviour. It derives from MonoBehaviour and implements IObjectManager, so one component
 * can sit in a scene and be passed around as the interface. The creation methods are asynchronous
 * and return Tasks, while the lookups and removals are synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.GamePlay.DialogFlow;
using Extension.Utility;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Holds no state or logic of its own; every member is abstract and must be overridden.
    /// </summary>
    public abstract class AObjectManager : MonoBehaviour, IObjectManager
    {

        public abstract void AddGameUnit(IAttackableUnit unit);
        public abstract void AddObject(IGameObject o);
        public abstract void ClearAll(List<IGameObject> exceptions = null);
        public abstract void ClearChampions();
        /// <summary>
        /// The position and Y rotation arguments default to zero, so a caller that leaves them out
        /// asks for the object at the origin with rotation zero. The other Create methods use the
        /// same defaults.
        /// </summary>
        public abstract Task<IChampion> CreateChampion(string characterName, IChampionData championData, ICharacterData characterData, ICharacterStatsData statsData, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0);
        public abstract Task<IAttackableUnit> CreateGameCharacter(string characterName, ICharacterData characterData, ICharacterStatsData statsData, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0);
        public abstract Task<ISpellProjectile> CreateSpellProjectile(ICreateProjectileData data, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0);
        public abstract Task<IVfxHandler> CreateVfxHandler(string vfxName, IVfxData vfxData, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0);
        /// <summary>
        /// Every filter has a default: TeamId.None, range 0, the origin as position, living objects
        /// only, and no exception list.
        /// </summary>
        public abstract IEnumerable<IGameObject> FindAllGameObjects(TeamId teamId = TeamId.None, float range = 0, float positionX = 0, float positionY = 0, float positionZ = 0, bool isAlive = true, List<IGameObject> exceptions = null);
        public abstract IAttackableUnit GetGameUnit(uint id);
        /// <summary>
        /// This overload also takes an angle and the direction that angle is measured from. The
        /// next overload filters only by range, ray cast and target parameter.
        /// </summary>
        public abstract IAttackableUnit GetNearestUnit(Vector3 position, ITargetFilterParameter parameter, float range, bool useRayCast, float angle, Vector3 fromDirect, List<IGameObject> exceptions = null);
        public abstract IAttackableUnit GetNearestUnit(Vector3 position, float range, bool useRayCast, ITargetFilterParameter parameter, List<IGameObject> exceptions = null);
        public abstract IGameObject GetObjectByID(uint id);
        public abstract IEnumerable<IAttackableUnit> GetUnitInRanges(Vector3 position, float range, bool useRayCast, ITargetFilterParameter parameter, List<IGameObject> exceptions = null);
        public abstract IGameObject LoadGameObject(string objectName);
        public abstract void OnCharacterDie(ICharacterDieParameter parameter);
        public abstract void RemoveAllAttackableUnit(List<IAttackableUnit> excepts = null, bool intermediate = false, CharacterType? chaType = null);
        public abstract void RemoveGameUnit(IAttackableUnit unit);
        public abstract void RemoveObject(IGameObject o, bool intermediate = false);
    }
}
