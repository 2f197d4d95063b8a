/*
 * Spawns and tracks the objects of a match. Monsters, champions, projectiles and VFX are taken
 * from object pools built in Awake, filled with data and asynchronously loaded models, given a
 * sequential game ID, and then entered into two shared collections: all in-game objects, and
 * attackable units. The nearest-unit, range and ID queries scan those collections. Removal drops
 * an object from the collection, calls its removal hook and posts ObjectRemoved. A CharacterDie
 * listener registered in Awake removes each dead victim, and only the instance that holds the
 * singleton unregisters it in OnDestroy.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using PathologicalGames;
using ScriptableObjectArchitecture;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class GameSpawnManager : AObjectManager
{
    /// <summary>
    /// Set by the first instance to run Awake. Any later instance destroys its own GameObject.
    /// </summary>
    public static GameSpawnManager Instance { get; private set; }

    /// <summary>
    /// Static, so it outlives any single manager. It is created the first time Awake finds it
    /// missing.
    /// </summary>
    public static Transform ObjectPoolHolder { get; private set; }

    [SerializeField] private ScriptableSpawnManagerUnitConfig monsterCharacterPrefabs;
    [SerializeField] private ScriptableSpawnManagerUnitConfig championCharacterPrefabs;

    [SerializeField] private EquipmentGraphic weaponPrefab;
    [SerializeField] private SpellProjectile spellProjectilePrefab;
    [SerializeField] private VfxHandler vfxHandlerPrefab;
    [SerializeField] private SfxHandler sfxHandlerPrefab;
    [SerializeField] private Transform objectHolder;

    [SerializeField] private LayerMaskVariable maskDetectCharacter;

    [SerializeField] private AttackableUnitCollection collectionGameUnits;
    [SerializeField] private InGameObjectCollection collectionInGameObjects;

    /// <summary>
    /// Keyed by each config entry's prefabName. CreateGameCharacter and CreateChampion index these
    /// by CharacterLogicName, so a name with no matching pool throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, ObjectPooler> monsterObjectPools;
    private Dictionary<string, ObjectPooler> championObjectPools;
    private ObjectPooler vfxHandlerObjectPool;
    private ObjectPooler projectilePool;
    /// <summary>
    /// Per-instance counter read and advanced only by GenerateGameID.
    /// </summary>
    private uint currentGameID = 0;

    /// <summary>
    /// Kept in a field so that RemoveListeners passes the very delegate that RegisterListeners
    /// registered.
    /// </summary>
    private Action<object> characterDieEventAction;

    private void Awake()
    {
        // Runs before the singleton check, so even a duplicate instance creates the holder if none
        // exists.
        if (ObjectPoolHolder == null)
            ObjectPoolHolder = new GameObject("ObjectPoolHolder").transform;

        if (Instance == null)
            Instance = this;
        else
        {
            // Returning here keeps a duplicate from clearing the shared collections or registering
            // a second CharacterDie listener.
            Destroy(gameObject);
            return;
        }
        // Both collections are emptied before any pool or listener is set up, so spawns start from
        // empty lists.
        collectionGameUnits.Clear();
        collectionInGameObjects.Clear();

        InitializeObjectPools();
        RegisterListeners();
    }

    private void OnDestroy()
    {
        // A destroyed duplicate never registered a listener, so only the owning instance clears
        // Instance and unregisters.
        if (Instance != this)
            return;
        Instance = null;
        RemoveListeners();
    }

    #region Register, Initialize, Release functions
    void InitializeObjectPools()
    {
        monsterObjectPools = new Dictionary<string, ObjectPooler>();
        foreach (var monsterPrefab in monsterCharacterPrefabs)
        {
            // Each pool gets a factory lambda over its own loop entry, so every pool instantiates
            // its own prefab. A repeated prefabName makes Dictionary.Add throw ArgumentException.
            monsterObjectPools.Add(monsterPrefab.prefabName, new ObjectPooler(monsterPrefab.characterPrefab, () => Instantiate(monsterPrefab.characterPrefab)));
        }

        championObjectPools = new Dictionary<string, ObjectPooler>();
        foreach (var championPrefab in championCharacterPrefabs)
        {
            championObjectPools.Add(championPrefab.prefabName, new ObjectPooler(championPrefab.characterPrefab, () => Instantiate(championPrefab.characterPrefab)));
        }

        vfxHandlerObjectPool = new ObjectPooler(vfxHandlerPrefab, CreateVfxHandler);
        projectilePool = new ObjectPooler(spellProjectilePrefab, CreateProjectile, -1, true);
    }

    void RegisterListeners()
    {
        // The payload is cast to CharacterDieParameters, so a CharacterDie event posted with any
        // other payload type throws InvalidCastException here.
        characterDieEventAction = (e) => OnCharacterDie((CharacterDieParameters)e);
        APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, characterDieEventAction);
    }

    void RemoveListeners()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, characterDieEventAction);
    }
    #endregion

    public override IGameObject LoadGameObject(string objectNamePath)
    {
        var loaded = Resources.Load<GameObject>(objectNamePath);
        // Returns the IGameObject component on the loaded prefab asset itself, since nothing is
        // instantiated. A path with no resource yields null.
        return loaded != null ? loaded.GetComponent<IGameObject>() : null;
    }

    public override void ClearAll(List<IGameObject> exceptions = null)
    {
        // Iterates over an array snapshot because RemoveObject removes entries from
        // collectionInGameObjects during the loop.
        var inGameObjects = collectionInGameObjects.ToArray();
        for (int i = 0; i < inGameObjects.Length; i++)
        {
            var inGameObj = inGameObjects[i];
            if (exceptions?.Contains(inGameObj) == true)
                continue;
            // Exceptions and ManualPoolRelease objects skip RemoveObject, but the Clear calls
            // below still drop them from both collections.
            if (inGameObj.ManualPoolRelease)
                continue;

            RemoveObject(inGameObj, true);
        }

        collectionGameUnits.Clear();
        collectionInGameObjects.Clear();

        // Only the monster pools are released here. Champion pools are emptied separately by
        // ClearChampions, and the projectile and VFX pools are left alone.
        foreach (var pair in monsterObjectPools)
        {
            pair.Value.ReleaseAll();
        }
    }

    public override void ClearChampions()
    {
        foreach (var pair in championObjectPools)
        {
            pair.Value.ClearPool();
        }
    }

    #region Create Game objects functions
    IPoolableObject CreateProjectile()
    {
        var projectile = Instantiate(spellProjectilePrefab);
        return projectile;
    }

    public override async Task<ISpellProjectile> CreateSpellProjectile(ICreateProjectileData data, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0)
    {
        // The pooled object is taken before the model await. Init runs last, after AddObject, so
        // position and rotation are applied only once the projectile is fully configured.
        var inGameObject = projectilePool.GetObject();
        GameObject projectileModel = await GraphicLoader.Instance.LoadProjectileModelAsync(data.Data.GetModelName());

        var projectile = inGameObject as ISpellProjectile;
        projectile.LifeTime = data.LifeTime;
        projectile.GameObject.transform.SetParent(objectHolder);
        projectile.Name = data.Data.Name;
        projectile.Speed = data.Speed;
        projectile.TurnRate = data.TurnRate;
        projectile.LoadData(data.Data);
        projectile.SetModel(projectileModel);
        projectile.SetGameID(GenerateGameID());
        ((IGraphicObject)projectile).SetModelScale(Helper.ArrayDataHelper.GetVector3(data.Data.Scale));
        AddObject(projectile);

        inGameObject.Init(new Vector3(positionX, positionY, positionZ), Quaternion.Euler(0, rotationY, 0), null);
        return projectile;
    }

    public override async Task<IChampion> CreateChampion(string characterName, IChampionData championData, ICharacterData characterData, ICharacterStatsData statsData, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0)
    {
        // Unlike monsters, a champion gets Init before its data is loaded. Stat modifiers from
        // level, rarity and equipment sets are stacked on top of the base stats.
        var inGameObject = championObjectPools[characterData.CharacterLogicName].GetObject();

        inGameObject.Init(new Vector3(positionX, positionY, positionZ), Quaternion.Euler(0, rotationY, 0), null);
        var character = inGameObject as IAttackableUnit;
        character.GameObject.transform.SetParent(objectHolder);
        character.Name = characterName;
        character.Initialize();
        character.LoadCharacterData(characterData);
        character.LoadCharacterStats(statsData);
        character.InitializeSpells(Helper.CharacterDataHelper.GetAllSpells(characterData));

        // Load level up stats
        var levelUpService = ServiceManager.Instance.GetService<ILevelupService>();
        // A level-up modifier is added only when an entry exists for the saved level and CharID.
        // Null means no bonus.
        var levelUp = levelUpService.GetLevelUp(characterData.SavedData.Level, characterData.CharID);
        if (levelUp != null)
        {
            var levelUpStat = levelUpService.GetLevelUpStat(levelUp);
            character.AddStatModifier(levelUpStat);
        }

        // Load rarity stats
        var rarityService = ServiceManager.Instance.GetService<IRarityService>();
        var rarityUp = rarityService.GetRarityUp(characterData.CharID, characterData.SavedData.RarityID);
        if (rarityUp != null)
        {
            var rarityUpStat = rarityService.GetRarityUpStat(rarityUp);
            character.AddStatModifier(rarityUpStat);
        }

        // Load equipment set stats
        var equipSetNumberDict = Helper.EquipmentDataHelper.GetNumberEquipSet();
        var equipService = ServiceManager.Instance.GetService<IEquipService>();
        foreach (var pair in equipSetNumberDict)
        {
            if (pair.Value >= 2)
            {
                var stat = equipService.GetEquipSetStat(pair.Value, pair.Key);
                character.AddStatModifier(stat);
            }
        }

        // Load Animator
        GameObject model = await GraphicLoader.Instance.LoadCharacterModelAsync(characterData.GetModelName());
        var animator = await GraphicLoader.Instance.LoadAnimatorAsync(characterData.AnimatorByWeapon);
        character.SetModel(model);
        character.Animator.runtimeAnimatorController = animator;
        character.AnimationController.SetAnimatorController(animator);

        character.SetGameID(GenerateGameID());
        EquipItemForCharacter(championData, character);
        // Called after all modifiers and equipment are applied, passing 1.
        character.Stats.SetCurrentPercentHP(1);

        AddObject(character);
        AddGameUnit(character);
        return character as IChampion;
    }

    private void EquipItemForCharacter(IChampionData championData, IAttackableUnit character)
    {
        // A character without IEquipmentHolderUnit still spawns, just with no equipment and a log
        // line.
        var unit = character.GameObject.GetComponent<IEquipmentHolderUnit>();
        if (unit == null)
        {
            Debug.Log("character: " + character.Name + " is not an <EquipmentHolderUnit>");
            return;
        }

        // The equipment list comes from the currently selected hero's equipped data.
        var heroSelectedEquipped = APIManager.Data.VmListHero.SelectedHero.HeroData.equipped;

        // Until Tutorial2 is complete, hero 101001's equipped list replaces it when that hero
        // exists. Otherwise the selected hero's list is kept.
        if (!TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial2))
        {
            var defaultHero = APIManager.Data.VmListHero.GetHero(101001);
            if (defaultHero != null)
                heroSelectedEquipped = defaultHero.equipped;
        }

        foreach (var modelEquip in heroSelectedEquipped)
        {
            if (modelEquip == null || modelEquip.equipment == null)
            {
                Debug.LogError("equipmentModel = null or equipmentModel.equipment = null");
                continue;
            }

            // CreateEquipment returns null when the ingame_id has no content or the type is
            // Undefined.
            var equipment = CreateEquipment(modelEquip.equipment);
            unit.EquipEquipment(equipment);
        }
    }

    public override async Task<IAttackableUnit> CreateGameCharacter(string characterName, ICharacterData characterData, ICharacterStatsData statsData, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0)
    {
        // Monsters come from monsterObjectPools keyed by CharacterLogicName and get no level,
        // rarity, set or equipment bonuses. Otherwise they follow the same load order as
        // champions.
        var inGameObject = monsterObjectPools[characterData.CharacterLogicName].GetObject();
        inGameObject.Release();

        inGameObject.Init(new Vector3(positionX, positionY, positionZ), Quaternion.Euler(0, rotationY, 0), null);
        var character = inGameObject as IAttackableUnit;
        character.GameObject.transform.SetParent(objectHolder);
        character.Name = characterName;
        character.Initialize();
        character.LoadCharacterData(characterData);
        character.LoadCharacterStats(statsData);
        character.InitializeSpells(Helper.CharacterDataHelper.GetAllSpells(characterData));

        // Load Animator
        GameObject model = await GraphicLoader.Instance.LoadCharacterModelAsync(characterData.GetModelName());
        var animator = await GraphicLoader.Instance.LoadAnimatorAsync(characterData.AnimatorByWeapon);
        character.SetModel(model);
        character.Animator.runtimeAnimatorController = animator;
        character.AnimationController.SetAnimatorController(animator);
        character.SetGameID(GenerateGameID());

        AddObject(character);
        AddGameUnit(character);
        return character;
    }
    #endregion

    /// <summary>
    /// Factory passed to vfxHandlerObjectPool, used when the pool has to create a new handler.
    /// </summary>
    IPoolableObject CreateVfxHandler()
    {
        var obj = Instantiate(vfxHandlerPrefab);
        return obj;
    }
    public override async Task<IVfxHandler> CreateVfxHandler(string vfxName, IVfxData vfxData, float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0)
    {
        // The handler is cast to the concrete VfxHandler. It is not parented to objectHolder and
        // is added only to the in-game object collection, not to the units.
        var inGameObject = vfxHandlerObjectPool.GetObject();
        var vfxHandler = inGameObject as VfxHandler;
        vfxHandler.Init(new Vector3(positionX, positionY, positionZ), Quaternion.Euler(0, rotationY, 0), null);
        vfxHandler.SetGameID(GenerateGameID());
        vfxHandler.Name = vfxName;
        GameObject vfx = await GraphicLoader.Instance.LoadVfxAsync(vfxData.GetModelName());
        vfxHandler.SetModel(vfx);
        AddObject(vfxHandler);
        return vfxHandler;
    }

    public IEquipmentGraphic CreateWeapon(float positionX = 0, float positionY = 0, float positionZ = 0, float rotationY = 0)
    {
        // Weapons are instantiated directly. They are not pooled and not added to either
        // collection.
        return Instantiate(weaponPrefab, new Vector3(positionX, positionY, positionZ), Quaternion.Euler(0, rotationY, 0));
    }

    public IEquipment CreateEquipment(EquipmentDataModel equipData)
    {
        var ingameId = equipData.ingame_id;
        // Returns null when ContentManager has no equipment data for this ingame_id.
        if (!(ContentManager.Instance.HasEquipmentData(ingameId)))
            return null;

        var equipmentData = ContentManager.Instance.GetEquipmentData(ingameId);
        var equipment = CreateEquipmentByType(equipmentData.EquipmentType);
        if (equipment != null)
            equipment.LoadData(equipmentData, (EquipmentRarity)equipData.rarity);
        return equipment;
    }

    private IEquipment CreateEquipmentByType(EquipmentType type)
    {
        // Undefined yields null, Weapon yields a Weapon, and every other type falls back to
        // BaseEquipment.
        switch (type)
        {
            case EquipmentType.Undefined:
                return null;
            case EquipmentType.Weapon:
                return new Weapon();
            default:
                return new BaseEquipment();
        }
    }

    uint GenerateGameID()
    {
        // Post-increment returns the current value and then advances it: IDs go 0, 1, 2 and so on.
        // In C#'s default unchecked context, the uint wraps to 0 after uint.MaxValue.
        return currentGameID++;
    }

    #region In game objects
    public override void AddObject(IGameObject inGameObject)
    {
        if (inGameObject == null)
            return;

        // OnAdded is called only after the object is in the collection.
        collectionInGameObjects.Add(inGameObject as InGameObject);
        inGameObject.OnAdded();
    }

    public override void RemoveObject(IGameObject objectShouldRemoved, bool intermediate = false)
    {
        if (objectShouldRemoved == null)
            return;
        // The order is: leave the collection, then OnRemoved(intermediate), then post
        // ObjectRemoved with the object as payload.
        collectionInGameObjects.Remove(objectShouldRemoved as InGameObject);
        objectShouldRemoved?.OnRemoved(intermediate);
        APIEventManager.Dispatcher.PostEvent(EventID.ObjectRemoved, objectShouldRemoved);
    }
    public override IGameObject GetObjectByID(uint id)
    {
        // Searches only the unit collection, so a projectile or VFX ID returns null even though
        // those objects carry game IDs.
        for (int i = 0; i < collectionGameUnits.Count; i++)
        {
            var unit = collectionGameUnits[i];
            if (unit.GameID == id)
                return unit;
        }
        return null;
    }

    public override void OnCharacterDie(ICharacterDieParameter parameter)
    {
        // A dead victim leaves both collections with intermediate set to false.
        var victim = parameter.Victim;
        RemoveGameUnit(victim);
        RemoveObject(victim, false);
    }
    #endregion

    #region Characters
    /// <summary>
    /// This overload runs the raycast before the target filter and adds a cone test against
    /// fromDirect. The result is the closest unit that passes every check, or null.
    /// </summary>
    public override IAttackableUnit GetNearestUnit(Vector3 position, ITargetFilterParameter parameter, float range, bool useRayCast, float angle, Vector3 fromDirect, List<IGameObject> exceptions = null)
    {
        IAttackableUnit candidate = null;
        Vector3 vector;
        Vector3 candidateVector;
        IAttackableUnit unit;
        // Iterates from the end. A candidate is replaced only by a strictly closer unit, so among
        // units at equal distance, the one with the highest index wins.
        for (int i = collectionGameUnits.Count - 1; i >= 0; i--)
        {
            unit = collectionGameUnits[i];
            if (exceptions?.Contains(unit) == true)
                continue;
            vector = unit.Position - position;
            // Compares squared lengths to avoid a square root. For example, range 5 gives 25, so a
            // unit at offset (3, 0, 4) has sqrMagnitude 25 and is kept.
            if (vector.sqrMagnitude > Mathf.Pow(range, 2))
                continue;

            if (useRayCast)
            {
                // The ray starts 0.5 above position and points at the unit, reaching the full
                // range. A hit on any other collider first counts as a block, and the unit is
                // skipped. If the ray hits nothing, the unit is kept.
                if (Physics.Raycast(position + new Vector3(0, 0.5f, 0), vector.normalized, out var raycastHit, range, maskDetectCharacter.Value))
                {
                    if (raycastHit.collider.gameObject != unit.GameObject)
                        continue;
                }
            }

            if (!Helper.SpellHelper.IsValidTarget(unit, parameter.SourceUnit, parameter.Filter))
                continue;
            // Vector3.Angle is in degrees. With angle 45, a unit 90 degrees off fromDirect is
            // rejected.
            if (Vector3.Angle(vector, fromDirect) > angle)
                continue;

            if (candidate == null)
            {
                candidate = unit;
                continue;
            }
            candidateVector = candidate.Position - position;
            if (candidateVector.sqrMagnitude > vector.sqrMagnitude)
            {
                candidate = unit;
            }
        }
        return candidate;
    }

    /// <summary>
    /// Same search without the angle test. Here the target filter runs before the raycast, and each
    /// raycast also draws a debug ray lasting 30 seconds.
    /// </summary>
    public override IAttackableUnit GetNearestUnit(Vector3 position, float range, bool useRayCast, ITargetFilterParameter parameter, List<IGameObject> exceptions = null)
    {
        IAttackableUnit candidate = null;
        Vector3 vector;
        Vector3 candidateVector;
        IAttackableUnit unit;
        for (int i = collectionGameUnits.Count - 1; i >= 0; i--)
        {
            unit = collectionGameUnits[i];
            if (exceptions?.Contains(unit) == true)
                continue;
            vector = unit.Position - position;
            if (vector.sqrMagnitude > Mathf.Pow(range, 2))
                continue;

            if (!Helper.SpellHelper.IsValidTarget(unit, parameter.SourceUnit, parameter.Filter))
                continue;

            if (useRayCast)
            {
                Debug.DrawRay(position + new Vector3(0, 0.5f, 0), vector.normalized * range, Color.blue, 30f);
                if (Physics.Raycast(position + new Vector3(0, 0.5f, 0), vector.normalized, out var raycastHit, range, maskDetectCharacter.Value))
                {
                    if (raycastHit.collider.gameObject != unit.GameObject)
                        continue;
                }
            }


            if (candidate == null)
            {
                candidate = unit;
                continue;
            }
            candidateVector = candidate.Position - position;
            if (candidateVector.sqrMagnitude > vector.sqrMagnitude)
            {
                candidate = unit;
            }
        }
        return candidate;
    }

    /// <summary>
    /// Lazy iterator: the range, filter and raycast checks run only as the caller enumerates, over
    /// the collection as it stands at that moment.
    /// </summary>
    public override IEnumerable<IAttackableUnit> GetUnitInRanges(Vector3 position, float range, bool useRayCast, ITargetFilterParameter parameter, List<IGameObject> exceptions = null)
    {
        IAttackableUnit unit;
        for (int i = collectionGameUnits.Count - 1; i >= 0; i--)
        {
            unit = collectionGameUnits[i];
            if (exceptions?.Contains(unit) == true)
                continue;
            var vector = unit.Position - position;
            if (vector.sqrMagnitude > Mathf.Pow(range, 2))
                continue;
            if (!Helper.SpellHelper.IsValidTarget(unit, parameter.SourceUnit, parameter.Filter))
                continue;
            if (useRayCast)
            {
                Debug.DrawRay(position + new Vector3(0, 0.5f, 0), vector.normalized * range, Color.blue, 30f);
                if (Physics.Raycast(position + new Vector3(0, 0.5f, 0), vector.normalized, out var raycastHit, range, maskDetectCharacter.Value))
                {
                    if (raycastHit.collider.gameObject != unit.GameObject)
                        continue;
                }
            }
            yield return unit;
        }
    }
    #endregion

    public override void AddGameUnit(IAttackableUnit unit)
    {
        collectionGameUnits.Add(unit as AttackableUnit);
    }

    public override void RemoveGameUnit(IAttackableUnit unit)
    {
        if (unit == null)
            return;
        collectionGameUnits.Remove(unit as AttackableUnit);
    }

    /// <summary>
    /// Same lookup as GetObjectByID but scanning backward, so if two units shared an ID, the later
    /// one would be returned.
    /// </summary>
    public override IAttackableUnit GetGameUnit(uint id)
    {
        for (int i = collectionGameUnits.Count - 1; i >= 0; i--)
        {
            if (collectionGameUnits[i].GameID == id)
            {
                return collectionGameUnits[i];
            }
        }

        return null;
    }

    /// <summary>
    /// TeamId.None turns off the team check, and a range of 0 or less turns off the distance check.
    /// With isAlive set, dead attackable units are skipped, while objects that are not units always
    /// pass that check.
    /// </summary>
    public override IEnumerable<IGameObject> FindAllGameObjects(TeamId teamId = TeamId.None, float range = 0, float positionX = 0, float positionY = 0, float positionZ = 0, bool isAlive = true, List<IGameObject> exceptions = null)
    {
        IAttackableUnit unit = null;
        for (int i = collectionInGameObjects.Count - 1; i >= 0; i--)
        {
            var obj = collectionInGameObjects[i];
            if (exceptions?.Contains(obj) == true)
                continue;
            if (obj.Team != teamId && teamId != TeamId.None)
                continue;
            if (range > 0 && (obj.Position - new Vector3(positionX, positionY, positionZ)).sqrMagnitude > Mathf.Pow(range, 2))
                continue;
            unit = obj as IAttackableUnit;
            if (unit != null && unit.IsDead && isAlive)
                continue;
            yield return obj;
        }
    }
    public override void RemoveAllAttackableUnit(List<IAttackableUnit> excepts = null, bool intermediate = false, CharacterType? chaTypeExcepts = null)
    {
        // Matches are gathered first because RemoveGameUnit changes collectionGameUnits, which
        // this foreach is enumerating.
        List<IAttackableUnit> list = new List<IAttackableUnit>();
        foreach (var unit in collectionGameUnits)
        {
            if (excepts != null && excepts.Contains(unit))
            {
                continue;
            }
            // A null chaTypeExcepts excludes no character type.
            if (chaTypeExcepts != null && chaTypeExcepts == unit.CharData.CharacterType)
            {
                continue;
            }
            list.Add(unit);
        }
        foreach (var unit in list)
        {
            RemoveGameUnit(unit);
            RemoveObject(unit, intermediate);
            // A non-intermediate removal also marks the unit as forced-dead and calls Die with the
            // unit as both parameters. An intermediate removal skips Die.
            if (!intermediate)
            {
                unit.IsForcedDie = true;
                unit.Die(new CharacterDieParameters(unit, unit));
            }
        }
    }
}
