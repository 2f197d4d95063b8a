/*
 * Builds and tears down the playable map for a dungeon floor, and answers walkability queries
 * against it. A lookup chain picks a dungeon, a floor and a map ID, then loads the level scene
 * prefab. A build step instantiates that prefab, sizes the ground and sky box, places four
 * boundary walls, and applies camera and background settings. It then swaps each editor prop for a
 * themed model registered with PropsTileManager. Loading must run before building, because the
 * build reads the prefab and map config stored by the load, and ClearMap resets that state and
 * destroys what the build recorded.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Level;
using Cysharp.Threading.Tasks;
using Game.UI;
using Gameplay;
using Helper.Singleton;
using LevelEditor;
using LevelEditor.Core;
using LevelEditor.Content;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Unity.AI.Navigation;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Scene component serving map state through IGameMapController; the first instance to run
    /// Awake becomes the static Instance.
    /// </summary>
    public class MapController : MonoBehaviour, IGameMapController
    {
        /// <summary>
        /// Assigned in Awake only while empty, and set back to null in OnDestroy.
        /// </summary>
        public static MapController Instance { get; private set; }

        /// <summary>
        /// NavMesh baked by PreparePathFinder after a map is built; every use is null-conditional,
        /// so an unassigned surface just skips the bake.
        /// </summary>
        [SerializeField]
        protected NavMeshSurface navMeshSurface;

        /// <summary>
        /// Prefab cloned once for each InvincibleWall prop; when unassigned, CreateLevelLimitation
        /// returns null and leaves the editor object in place.
        /// </summary>
        [SerializeField]
        protected GameObject levelLimitation;

        /// <summary>
        /// Layer mask for the raycasts in IsPointBlockedByUnWalkableProp and
        /// GetWalkablePointToward; colliders on other layers are never considered.
        /// </summary>
        [SerializeField]
        protected LayerMask unwalkablePropLayer;

        /// <summary>
        /// Tag that marks a raycast hit as blocking when the hit object has no Obstacle component.
        /// </summary>
        const string LEVEL_LIMITATION = "LevelLimitation";

        /// <summary>
        /// Every themed prop model instantiated during a build; ClearMap destroys them and empties
        /// the list.
        /// </summary>
        [SerializeField]
        protected List<GameObject> generatedMapProps = new();
        /// <summary>
        /// Clones of levelLimitation made for InvincibleWall props, destroyed and cleared in
        /// ClearMap.
        /// </summary>
        protected List<GameObject> invincibleWalls = new();

        [SerializeField]
        protected MapSkyBoxHandler mapSkyBoxHandler;

        [SerializeField]
        private AGameMapHelper mapHelper;

        /// <summary>
        /// Root of the instantiated level; walls are parented under it, so destroying it in
        /// ClearMap removes them too.
        /// </summary>
        protected GameObject currentMap;

        /// <summary>
        /// Prefab stored by LoadMap or LoadMapAsync and consumed by BuildLoadedMap or
        /// BuildLoadedMapAsync.
        /// </summary>
        protected LevelSceneData levelDataPrefab;

        public ILevelSceneData CurrentLevelData { get; private set; }
        public ILevelMapConfig CurrentLevelMapConfig { get; private set; }
        public IDungeonFloorConfig CurrentDungeonFloorConfig { get; private set; }

        /// <summary>
        /// Set only when an Exit prop's model carries an IExitGate component; if several do, the
        /// last one processed is kept.
        /// </summary>
        public IExitGate ExitGate { get; private set; }

        /// <summary>
        /// Key for a prop model: theme ID then prop ID, so theme 3 and prop 12 give "3_12".
        /// </summary>
        const string LEVEL_PROP_PATH = "{0}_{1}";

        /// <summary>
        /// Wall model key: theme, side, then length; Left and Right use the level Height, Top and
        /// Bottom use the Width, so theme 3, side Left and height 20 give "Walls_3_Left20".
        /// </summary>
        const string LEVEL_PROP_WALL_PATH = "Walls_{0}_{1}{2}";

        /// <summary>
        /// Resources path for the ground material by theme ID, used unless the map config overrides
        /// it.
        /// </summary>
        const string LEVEL_PROP_BACKGROUND_PATH = "LevelProps/Backgrounds/{0}";

        /// <summary>
        /// Resources path for the sky box material by theme ID, used unless the map config
        /// overrides it.
        /// </summary>
        const string LEVEL_PROP_SKY_BOX_PATH = "LevelProps/Skyboxs/{0}";

        public IGameMapHelper GameMapHelper => mapHelper;

        protected void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            // Paired with RemoveListener in OnDestroy so a destroyed controller stops receiving
            // level-cleared events.
            APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnGameFinished);
        }

        protected void OnDestroy()
        {
            Instance = null;

            APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnGameFinished);
        }

        private void OnGameFinished(object e)
        {
            // Null-conditional because a map without an Exit prop never sets ExitGate.
            ExitGate?.Open();
        }

        /// <summary>
        /// Drops the loaded configs and prefab reference, then destroys the level root, all prop
        /// models and all limitation walls, so the next build starts from empty lists.
        /// </summary>
        public void ClearMap()
        {
            CurrentLevelData = null;
            CurrentLevelMapConfig = null;
            CurrentDungeonFloorConfig = null;
            levelDataPrefab = null;

            Destroy(currentMap);
            foreach (var prop in generatedMapProps)
            {
                Destroy(prop);
            }
            generatedMapProps.Clear();

            foreach (var wall in invincibleWalls)
            {
                Destroy(wall);
            }
            invincibleWalls.Clear();

            // PropsTileManager holds its own prop registrations from BuildDecoration, so they are
            // cleared alongside the scene objects.
            PropsTileManager.Instance.ClearAllProps();
            Debug.Log($"before clear: {GC.GetTotalMemory(false)}");
            // Forces a full collection and waits for finalizers so the second log shows managed
            // heap size after the map objects are released.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            Debug.Log($"after clear: {GC.GetTotalMemory(false)}");
        }

        /// <summary>
        /// Synchronous build from the prefab and map config stored by the last LoadMap call; flip
        /// and barrier flags come from that config, so CurrentLevelMapConfig must be set. Returns
        /// the current floor, map and scene data.
        /// </summary>
        public IMapBuiltData BuildLoadedMap(ILevelSceneData levelSceneData, int themeID)
        {
            BuildMap(levelDataPrefab, themeID, CurrentLevelMapConfig.CanFlipX, CurrentLevelMapConfig.CanFlipZ, CurrentLevelMapConfig.DontBuildBarriers);

            return new MapBuiltData
            {
                DungeonFloorConfig = CurrentDungeonFloorConfig,
                LevelMapConfig = CurrentLevelMapConfig,
                LevelSceneData = CurrentLevelData
            };
        }

        /// <summary>
        /// Async build: instantiates the level at the origin, sizes the ground and sky box, awaits
        /// the walls, then camera and background, and finally the decorations. Camera and
        /// background are skipped when no map config is loaded.
        /// </summary>
        public async Task BuildMapAsync(LevelSceneData levelDataPrefab, int themeID, bool canFlipX, bool canFlipZ, bool dontBuildBarriers)
        {
            var levelData = Instantiate(levelDataPrefab, Vector3.zero, Quaternion.identity);

            currentMap = levelData.gameObject;

            CurrentLevelData = levelData;

            // Ground is one unit wider on each side in X and one unit longer in Y; a 20 by 30
            // level gets scale (22, 31, 1).
            CurrentLevelData.GroundPlace.transform.localScale = new Vector3(CurrentLevelData.Width + 2, CurrentLevelData.Height + 1, 1);

            // Sky box gets twice the ground scale; for the 20 by 30 level that is (44, 62, 2).
            mapSkyBoxHandler?.ApplySize(CurrentLevelData.GroundPlace.transform.localScale * 2);

            // Centers the sky box over the level, (10, 0, 15) for a 20 by 30 level.
            mapSkyBoxHandler?.ApplyPosition(new Vector3(CurrentLevelData.Width / 2f, 0, CurrentLevelData.Height / 2f));

            if (!dontBuildBarriers)
            {
                await CreateMapWallsAsync(themeID, levelData);
            }

            if (CurrentLevelMapConfig != null)
            {
                ApplyCameraSettings(CurrentLevelMapConfig.CameraID);

                await ApplyMapBackgroundTheme(CurrentLevelMapConfig, themeID, levelData);
            }

            // Decorations go last, and BuildMapDecorationsAsync populates the PropsTileManager
            // matrix only after every prop is registered.
            await BuildMapDecorationsAsync(levelData.ObjectProps, themeID, levelData.Width, levelData.Height, canFlipX, canFlipZ);
        }

        /// <summary>
        /// Async form of BuildLoadedMap; any exception from the build is rethrown to the caller, so
        /// no partial MapBuiltData is returned.
        /// </summary>
        public async Task<IMapBuiltData> BuildLoadedMapAsync(ILevelSceneData levelSceneData, int themeID)
        {
            try
            {
                await BuildMapAsync(levelDataPrefab, themeID, CurrentLevelMapConfig.CanFlipX, CurrentLevelMapConfig.CanFlipZ, CurrentLevelMapConfig.DontBuildBarriers);

                return new MapBuiltData
                {
                    DungeonFloorConfig = CurrentDungeonFloorConfig,
                    LevelMapConfig = CurrentLevelMapConfig,
                    LevelSceneData = CurrentLevelData
                };
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Initializes PropsTileManager for the theme, then builds props one at a time in array
        /// order, skipping null entries. A failing prop is logged as a warning and the loop
        /// continues, so the matrix and data are still populated from the props that succeeded.
        /// </summary>
        private async Task BuildMapDecorationsAsync(IObjectPropData[] props, int themeID, int width, int height, bool canFlipX, bool canFlipZ)
        {
            PropsTileManager.Instance.InitializeManager(themeID);

            foreach (var prop in props)
            {
                if (prop == null)
                {
                    continue;
                }

                try
                {
                    await BuildMapPropAsync(prop, themeID, width, height, canFlipX, canFlipZ);
                }
                catch(Exception e)
                {
                    Debug.LogWarning(e);
                    continue;
                }
            }

            PropsTileManager.Instance.PopulatePropsMatrix();
            PropsTileManager.Instance.PopulatePropsData();
        }

        /// <summary>
        /// Model creation runs before special logic because Exit handling reads the model's
        /// IExitGate; the model is null when the group has no usable prop ID.
        /// </summary>
        private async Task BuildMapPropAsync(IObjectPropData propData, int themeID, int width, int height, bool canFlipX, bool canFlipZ)
        {
            try
            {
                var prop = await CreateObjectPropAsync(themeID, propData, width, height, canFlipX, canFlipZ);

                CreateSpecialLogicProp(propData, prop);
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Unlike the synchronous CreateObjectProp, throws on null data instead of returning null.
        /// Returns null when the group is unknown (-1) or the picked ID is 0, without touching the
        /// editor object.
        /// </summary>
        private async Task<GameObject> CreateObjectPropAsync(int themeID, IObjectPropData objProp, int width, int height, bool canFlipX, bool canFlipZ)
        {
            if (objProp == null)
            {
                throw new NullReferenceException("ObjectPropData is null");
            }

            var propID = GetPropID(objProp.GroupID);
            if (propID == -1 || propID == 0)
            {
                return null;
            }

            try
            {
                // Same "{theme}_{prop}" key that LEVEL_PROP_PATH produces.
                var prefab = await GraphicLoader.Instance.LoadMapPropModelAsync($"{themeID}_{propID}");

                var position = CalculatePosition(objProp.Position, canFlipX, canFlipZ, width, height);

                // Placed at the possibly mirrored position with the editor object's rotation and
                // parent, so it takes the editor object's spot in the hierarchy.
                var prop = GameObject.Instantiate(prefab, position, objProp.Rotation, objProp.GameObject.transform.parent);

                generatedMapProps.Add(prop);

                // Entrance and Exit editor objects are only deactivated and stay in the scene;
                // every other editor object is destroyed once its model exists.
                if (objProp.PropType != ObjectPropType.Exit && objProp.PropType != ObjectPropType.Entrance)
                {
                    Destroy(objProp.GameObject);
                }
                else
                {
                    objProp.GameObject.SetActive(false);
                }

                return prop;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Stores the floor config, resolves the map config (throwing when the ID is unknown) and
        /// awaits the prefab. It stores state only and instantiates nothing; a build call must
        /// follow.
        /// </summary>
        public async Task<ILevelSceneData> LoadMapAsync(IDungeonFloorConfig floorConfig, int mapID)
        {
            CurrentDungeonFloorConfig = floorConfig;

            CurrentLevelMapConfig = GetLevelSceneData(mapID);

            levelDataPrefab = await GameMapHelper.GetLeveLScenePrefabAsync(CurrentLevelMapConfig);

            return levelDataPrefab;
        }

        /// <summary>
        /// Resolves campaign, then floor, then map ID; an override ID wins, otherwise a random ID
        /// is drawn with ignoredMapIds excluded.
        /// </summary>
        public async Task<ILevelSceneData> LoadMapAsync(int campaignId, int floorIndex, int? overrideMapId, List<int> ignoredMapIds)
        {
            var dungenConfig = GetCampaignData(campaignId);

            var floorConfig = GetDungeonFloorData(dungenConfig, floorIndex);

            var mapId = overrideMapId ?? GetMapId(floorConfig, ignoredMapIds);
            return await LoadMapAsync(GetDungeonFloorData(dungenConfig, floorIndex), mapId);
        }

        /// <summary>
        /// For each material, the config's own path is used when its override flag is set,
        /// otherwise the theme path. A loaded asset that is not a Material becomes null after the
        /// cast.
        /// </summary>
        private async Task ApplyMapBackgroundTheme(ILevelMapConfig levelMapConfig, int themeID, LevelSceneData levelSceneData)
        {
            try
            {
                levelSceneData.GroundPlace.material = await Resources.LoadAsync<Material>(levelMapConfig.OverrideBackgroundPath ? levelMapConfig.BackgroundPath : string.Format(LEVEL_PROP_BACKGROUND_PATH, themeID)) as Material;

                var skyBoxMaterial = await Resources.LoadAsync<Material>(string.Format(levelMapConfig.OverrideSkyBoxPath ? levelMapConfig.SkyBoxPath : string.Format(LEVEL_PROP_SKY_BOX_PATH, themeID)));
                mapSkyBoxHandler?.ApplySkyBoxMaterial(skyBoxMaterial as Material);
            }
            catch(Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Starts all four wall loads together and awaits them with WhenAll; the result array keeps
        /// argument order, so index 0 to 3 are Left, Right, Top and Bottom.
        /// </summary>
        private async Task CreateMapWallsAsync(int themeID, LevelSceneData levelSceneData)
        {
            GameObject[] walls = await Task.WhenAll(
                GraphicLoader.Instance.LoadMapPropModelAsync(string.Format(LEVEL_PROP_WALL_PATH, themeID, "Left", levelSceneData.Height)),
                GraphicLoader.Instance.LoadMapPropModelAsync(string.Format(LEVEL_PROP_WALL_PATH, themeID, "Right", levelSceneData.Height)),
                GraphicLoader.Instance.LoadMapPropModelAsync(string.Format(LEVEL_PROP_WALL_PATH, themeID, "Top", levelSceneData.Width)),
                GraphicLoader.Instance.LoadMapPropModelAsync(string.Format(LEVEL_PROP_WALL_PATH, themeID, "Bottom", levelSceneData.Width))
            );
            // Each side is skipped when its model failed to load. Walls sit on the level's edge
            // midpoints, so a 20 by 30 level gets Left at (0,0,15), Right at (20,0,15), Top at
            // (10,0,30) and Bottom at (10,0,0).
            if (walls[0])
            {
                Instantiate(walls[0], new Vector3(0, 0, levelSceneData.Height / 2f), Quaternion.identity, levelSceneData.transform);
            }
            if (walls[1])
            {
                Instantiate(walls[1], new Vector3(levelSceneData.Width, 0, levelSceneData.Height / 2f), Quaternion.identity, levelSceneData.transform);
            }
            if (walls[2])
            {
                Instantiate(walls[2], new Vector3(levelSceneData.Width / 2f, 0, levelSceneData.Height), Quaternion.identity, levelSceneData.transform);
            }
            if (walls[3])
            {
                Instantiate(walls[3], new Vector3(levelSceneData.Width / 2f, 0, 0), Quaternion.identity, levelSceneData.transform);
            }
        }
        /// <summary>
        /// Synchronous build that returns the created scene data. The sky box gets the ground scale
        /// undoubled, and the camera ID can be replaced by the CheatData override.
        /// </summary>
        public ILevelSceneData BuildMapTemplate(LevelSceneData levelDataPrefab, int themeID, bool canFlipX, bool canFlipZ, bool dontBuildBarriers)
        {
            var levelData = Instantiate(levelDataPrefab, Vector3.zero, Quaternion.identity);

            currentMap = levelData.gameObject;

            CurrentLevelData = levelData;

            CurrentLevelData.GroundPlace.transform.localScale = new Vector3(CurrentLevelData.Width + 2, CurrentLevelData.Height + 1, 1);

            mapSkyBoxHandler?.ApplySize(CurrentLevelData.GroundPlace.transform.localScale);

            mapSkyBoxHandler?.ApplyPosition(new Vector3(CurrentLevelData.Width / 2, 0, CurrentLevelData.Height / 2));

            if (CurrentLevelMapConfig != null)
            {
                // When CheatData.UseOverrideCameraConfig is set, its camera ID is used instead of
                // the map's.
                var cameraConfigId = CheatData.UseOverrideCameraConfig ? CheatData.OverrideCameraConfigId : CurrentLevelMapConfig.CameraID;
                ApplyCameraSettings(cameraConfigId);
            }

            if (!dontBuildBarriers)
            {
                BuildMapWalls(themeID, levelData);
            }
            LoadBackground(themeID, levelData);
            BuildDecoration(levelData.ObjectProps, themeID, levelData.Width, levelData.Height, canFlipX, canFlipZ);

            return levelData;
        }

        /// <summary>
        /// Same steps as BuildMapTemplate except the sky box is neither resized nor moved.
        /// </summary>
        private void BuildMap(LevelSceneData levelDataPrefab, int themeID, bool canFlipX, bool canFlipZ, bool dontBuildBarriers)
        {
            var levelData = Instantiate(levelDataPrefab, Vector3.zero, Quaternion.identity);

            currentMap = levelData.gameObject;

            CurrentLevelData = levelData;

            CurrentLevelData.GroundPlace.transform.localScale = new Vector3(CurrentLevelData.Width + 2, CurrentLevelData.Height + 1, 1);

            if (CurrentLevelMapConfig != null)
            {
                var cameraConfigId = CheatData.UseOverrideCameraConfig ? CheatData.OverrideCameraConfigId : CurrentLevelMapConfig.CameraID;
                ApplyCameraSettings(cameraConfigId);
            }

            if (!dontBuildBarriers)
            {
                BuildMapWalls(themeID, levelData);
            }
            LoadBackground(themeID, levelData);
            BuildDecoration(levelData.ObjectProps, themeID, levelData.Width, levelData.Height, canFlipX, canFlipZ);
        }

        public void BuildMapWalls(int themeID, LevelSceneData levelSceneData)
        {
            CreateMapWalls(themeID, levelSceneData);
        }

        public void LoadBackground(int themeID, LevelSceneData levelSceneData)
        {
            LoadMapBackground(themeID, levelSceneData);
        }

        /// <summary>
        /// When no camera settings exist for the ID, logs an error and returns, leaving the
        /// camera's current settings in place.
        /// </summary>
        private void ApplyCameraSettings(int cameraID)
        {
            var config = ContentManager.Instance.GetCameraSettings(cameraID);
            if (config == null)
            {
                Debug.LogError($"cannot found camera settings for id {cameraID}");
                return;
            }
            CameraController.Instance.LoadSettings(config);
        }

        /// <summary>
        /// Always loads by theme path; the override paths in the map config apply only to the async
        /// ApplyMapBackgroundTheme.
        /// </summary>
        private void LoadMapBackground(int themeID, LevelSceneData levelSceneData)
        {
            var backgroundMaterial = Resources.Load<Material>(string.Format(LEVEL_PROP_BACKGROUND_PATH, themeID));
            levelSceneData.GroundPlace.material = backgroundMaterial;
            var skyBoxMaterial = Resources.Load<Material>(string.Format(LEVEL_PROP_SKY_BOX_PATH, themeID));
            mapSkyBoxHandler?.ApplySkyBoxMaterial(skyBoxMaterial as Material);
        }

        /// <summary>
        /// Synchronous decoration pass. Props are not wrapped in try/catch here, so an exception
        /// from one prop leaves the rest unbuilt and the two populate calls unrun.
        /// </summary>
        public void BuildDecoration(IObjectPropData[] props, int themeID, int width, int height, bool canFlipX, bool canFlipZ)
        {
            PropsTileManager.Instance.InitializeManager(themeID);

            foreach (var prop in props)
            {
                if (prop == null)
                {
                    continue;
                }
                BuildMapProp(prop, themeID, width, height, canFlipX, canFlipZ);
            }

            PropsTileManager.Instance.PopulatePropsMatrix();
            PropsTileManager.Instance.PopulatePropsData();
        }

        private void BuildMapProp(IObjectPropData propData, int themeID, int width, int height, bool canFlipX, bool canFlipZ)
        {
            var prop = CreateObjectProp(themeID, propData, width, height, canFlipX, canFlipZ);

            CreateSpecialLogicProp(propData, prop);
        }

        /// <summary>
        /// Road options, wattle connections, water pools and holes are registered with
        /// PropsTileManager by position and type. Exit captures the model's exit gate, and
        /// InvincibleWall is replaced by a limitation clone. Other types need nothing extra.
        /// </summary>
        private void CreateSpecialLogicProp(IObjectPropData propData, GameObject prop)
        {
            switch (propData.PropType)
            {
                case ObjectPropType.RoadOption1:
                    CreateProps(propData.Position, ObjectPropType.RoadOption1, propData.GameObject);
                    break;
                case ObjectPropType.RoadOption2:
                    CreateProps(propData.Position, ObjectPropType.RoadOption2, propData.GameObject);
                    break;
                case ObjectPropType.WattleConnection:
                    CreateProps(propData.Position, ObjectPropType.WattleConnection, propData.GameObject);
                    break;
                case ObjectPropType.WaterPool:
                    CreateProps(propData.Position, ObjectPropType.WaterPool, propData.GameObject);
                    break;
                case ObjectPropType.Hole:
                    CreateProps(propData.Position, ObjectPropType.Hole, propData.GameObject);
                    break;
                case ObjectPropType.Exit:
                    // The model can be null (no usable prop ID), so it is checked before reading
                    // its component.
                    if (prop != null && prop.TryGetComponent(out IExitGate exitGate))
                    {
                        ExitGate = exitGate;
                    }
                    break;
                case ObjectPropType.InvincibleWall:
                    CreateLevelLimitation(propData);
                    break;
                default:
                    break;
            }
        }

        private void CreateProps(Vector3 position, ObjectPropType propType, GameObject propHolder)
        {
            var levelProps = new LevelProps(position, propType);
            PropsTileManager.Instance.AddLevelProps(levelProps);
        }

        /// <summary>
        /// Copies position, rotation, parent and scale from the editor object, records the clone
        /// for ClearMap, then destroys the editor object.
        /// </summary>
        private GameObject CreateLevelLimitation(IObjectPropData objProp)
        {
            if (levelLimitation == null)
            {
                return null;
            }
            GameObject levelLimit = Instantiate(levelLimitation, objProp.Position, objProp.Rotation, objProp.GameObject.transform.parent);
            levelLimit.transform.localScale = objProp.Scale;
            invincibleWalls.Add(levelLimit);
            Destroy(objProp.GameObject);
            return levelLimit;
        }

        /// <summary>
        /// Returns -1 for an unknown group. A group with one ID returns it directly; otherwise an
        /// index is drawn uniformly, and since the int Range excludes its upper bound, three IDs
        /// give index 0, 1 or 2.
        /// </summary>
        private int GetPropID(int groupID)
        {
            var group = ContentManager.Instance.GetLevelObjectGroup(groupID);
            if (group == null)
            {
                return -1;
            }

            if (group.ObjectIDs.Length == 1)
            {
                return group.ObjectIDs[0];
            }

            return group.ObjectIDs[UnityEngine.Random.Range(0, group.ObjectIDs.Length)];
        }

        /// <summary>
        /// Synchronous counterpart of CreateMapWallsAsync with the same keys, order and positions;
        /// models load one after another.
        /// </summary>
        private void CreateMapWalls(int themeID, LevelSceneData levelSceneData)
        {
            var walls = new GameObject[]
            {
                GraphicLoader.Instance.LoadMapPropModel(string.Format(LEVEL_PROP_WALL_PATH, themeID, "Left", levelSceneData.Height)),
                GraphicLoader.Instance.LoadMapPropModel(string.Format(LEVEL_PROP_WALL_PATH, themeID, "Right", levelSceneData.Height)),
                GraphicLoader.Instance.LoadMapPropModel(string.Format(LEVEL_PROP_WALL_PATH, themeID, "Top", levelSceneData.Width)),
                GraphicLoader.Instance.LoadMapPropModel(string.Format(LEVEL_PROP_WALL_PATH, themeID, "Bottom", levelSceneData.Width)),
            };
            if (walls[0])
            {
                Instantiate(walls[0], new Vector3(0, 0, levelSceneData.Height / 2f), Quaternion.identity, levelSceneData.transform);
            }
            if (walls[1])
            {
                Instantiate(walls[1], new Vector3(levelSceneData.Width, 0, levelSceneData.Height / 2f), Quaternion.identity, levelSceneData.transform);
            }
            if (walls[2])
            {
                Instantiate(walls[2], new Vector3(levelSceneData.Width / 2f, 0, levelSceneData.Height), Quaternion.identity, levelSceneData.transform);
            }
            if (walls[3])
            {
                Instantiate(walls[3], new Vector3(levelSceneData.Width / 2f, 0, 0), Quaternion.identity, levelSceneData.transform);
            }
        }

        /// <summary>
        /// Returns null for null data, an unknown group, ID 0, or a missing model. When a model is
        /// built, the editor object is always deactivated rather than destroyed.
        /// </summary>
        private GameObject CreateObjectProp(int themeID, IObjectPropData objProp, int width, int height, bool canFlipX, bool canFlipZ)
        {

            if (objProp == null)
            {
                return null;
            }

            var propID = GetPropID(objProp.GroupID);
            if (propID == -1 || propID == 0)
            {
                return null;
            }
            string propPath = string.Format(LEVEL_PROP_PATH, themeID, propID);

            var prefab = GraphicLoader.Instance.LoadMapPropModel(propPath);
            if (!prefab)
            {
                return null;
            }

            var position = CalculatePosition(objProp.Position, canFlipX, canFlipZ, width, height);


            var prop = GameObject.Instantiate(prefab, position, objProp.Rotation, objProp.GameObject.transform.parent);
            generatedMapProps.Add(prop);

            objProp.GameObject.SetActive(false);

            return prop;
        }

        /// <summary>
        /// Mirrors a point across the level's center on each flipped axis and leaves Y unchanged.
        /// With width 20 and x = 3, flipping X gives 2 * 10 - 3 = 17.
        /// </summary>
        private Vector3 CalculatePosition(Vector3 originPosition, bool flipX, bool flipZ, float width, float height)
        {
            Vector3 middlePoint = new(width / 2, 0, height / 2);
            originPosition.x = flipX ? 2 * middlePoint.x - originPosition.x : originPosition.x;
            originPosition.z = flipZ ? 2 * middlePoint.z - originPosition.z : originPosition.z;
            return originPosition;
        }

        /// <summary>
        /// Bakes synchronously, then invokes the callback whether or not a surface is assigned.
        /// </summary>
        public void PreparePathFinder(Action callback)
        {
            navMeshSurface?.BuildNavMesh();
            callback?.Invoke();
        }

        public async Task PreparePathFinder()
        {
            // Yields to the end of two player-loop frames before baking, by which point Unity has
            // carried out the deferred Destroy calls made during the build.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
            navMeshSurface?.BuildNavMesh();
        }

        /// <summary>
        /// Synchronous load: resolves campaign, floor, map config and prefab, storing each for the
        /// later build. It throws when any lookup fails.
        /// </summary>
        public ILevelSceneData LoadMap(int campaignId, int floorIndex, int? overrideMapId = null, List<int> mapIdException = null)
        {
            var dungeon = GetCampaignData(campaignId);

            CurrentDungeonFloorConfig = GetDungeonFloorData(dungeon, floorIndex);

            var mapId = overrideMapId ?? GetMapId(CurrentDungeonFloorConfig, mapIdException);

            CurrentLevelMapConfig = GetLevelSceneData(mapId);

            levelDataPrefab = GameMapHelper.GetLeveLScenePrefab(CurrentLevelMapConfig);

            return levelDataPrefab;
        }

        /// <summary>
        /// Throws when the spawning area group is unknown instead of returning an empty list.
        /// </summary>
        List<ILevelSpawningAreaConfig> GetLevelSpawningAreas(int spawningGroupId)
        {
            if (!ContentManager.Instance.HasSpawningAreaGroup(spawningGroupId))
            {
                throw new Exception($"Data has no spawning area {spawningGroupId}");
            }

            return ContentManager.Instance.GetAreaConfigs(spawningGroupId);
        }

        /// <summary>
        /// Throws when the map ID has no config, so callers never get a null config back.
        /// </summary>
        ILevelMapConfig GetLevelSceneData(int mapID)
        {
            if (!ContentManager.Instance.HasLevelMapConfig(mapID))
            {
                throw new Exception($"Data has no level map id {mapID}");
            }

            return ContentManager.Instance.GetLevelMapConfig(mapID);
        }

        /// <summary>
        /// Throws when the floor lists no maps. A single map is returned even if it is excluded.
        /// Otherwise each excluded ID is removed from a copy, and one of the rest is drawn at
        /// random: [4, 5, 6] excluding [5] yields 4 or 6. If every ID is excluded, indexing the
        /// empty list throws.
        /// </summary>
        int GetMapId(IDungeonFloorConfig floor, List<int> mapIdException)
        {
            if (floor.MapIDs == null || floor.MapIDs.Length == 0)
            {
                throw new Exception("Dungeon floor has no map id");
            }
            if (floor.MapIDs.Length == 1)
            {
                return floor.MapIDs[0];
            }

            var availMaps = new List<int>(floor.MapIDs);
            if (mapIdException != null)
            {
                foreach (var ex in mapIdException)
                {
                    availMaps.Remove(ex);
                }
            }

            return availMaps[UnityEngine.Random.Range(0, availMaps.Count)];
        }

        IDungeonFloorConfig GetDungeonFloorData(IDungeonConfig dungeon, int floorIndex)
        {
            // Only the upper bound is checked, and an index equal to FloorNum passes: with
            // FloorNum 5, index 5 is accepted and 6 throws.
            if (floorIndex > dungeon.FloorNum)
            {
                throw new Exception("Select floor large than dungeon floor num");
            }

            return ContentManager.Instance.GetDungeonFloorConfig(dungeon.DungeonID, floorIndex);
        }

        /// <summary>
        /// Prefers the server-provided dungeon config from the game view model, falls back to the
        /// client content data, and throws when neither has the campaign.
        /// </summary>
        IDungeonConfig GetCampaignData(int campaignId)
        {
            var dungeonConfig = APIManager.Data.GameViewModel.GetDungeonConfigById(campaignId);
            if (dungeonConfig != null)
            {
                return dungeonConfig;
            }

            Debug.Log($"Data has no campaign id {campaignId} config in server");

            if (!ContentManager.Instance.HasDungeonConfig(campaignId))
            {
                Debug.Log($"Data has no campaign id {campaignId} config in client");
            }
            else
            {
                return ContentManager.Instance.GetDungeonConfig(campaignId);
            }

            throw new Exception($"Data has no campaign id {campaignId} config");
        }

        public bool IsPointBlockedByUnWalkableProp(Vector3 point)
        {
            // The ray starts 50 units above the point and points straight down for 50 units, so it
            // only meets colliders on the mask between the point and that height.
            Vector3 start = point + new Vector3(0f, 50f, 0f);

            Vector3 dir = (point - start).normalized;

            // 레이캐스트 수행
            if (Physics.Raycast(start, dir, out RaycastHit hit, 50, unwalkablePropLayer))
            {
                // 맞은 오브젝트가 걸을 수 있는지, 아니면 제한된 오브젝트인지 확인
                var hitObject = hit.collider.gameObject;
                // An Obstacle blocks unless it is marked walkable.
                if (hitObject.TryGetComponent(out Obstacle prop))
                {
                    return !prop.Walkable;
                }
                else
                {
                    // Without an Obstacle, only objects tagged LevelLimitation block.
                    return hitObject.tag.Equals(LEVEL_LIMITATION);
                }
            }

            // Nothing on the mask above the point means the point is open.
            return false;
        }

        /// <summary>
        /// Returns a point on the path from source to target that stops short of the first
        /// non-walkable obstacle, or the target itself when nothing blocks. For source (0,0,0),
        /// target (10,0,0), a hit at x = 6, radius 0.5 and offset 0.2, the result is (5.3, 0, 0).
        /// </summary>
        public Vector3 GetWalkablePointToward(Vector3 targetPoint, Vector3 sourcePosition, float characterRadius, float offset)
        {
            Vector3 dir = targetPoint - sourcePosition;
            float distance = dir.magnitude;

            // The reverse cast starts half a unit above the target and runs back toward the source
            // over the full distance; among non-walkable obstacles it keeps the one whose Position
            // is nearest the source.
            var hits = Physics.RaycastAll(targetPoint + Vector3.up / 2, -dir.normalized, distance, unwalkablePropLayer); // Reversed

            Collider mostNearestCollider = null;

            foreach (var hit in hits)
            {
                if (hit.collider.TryGetComponent<IObstacle>(out var obstacle) && !obstacle.Walkable) 
                {
                    if (mostNearestCollider == null)
                    {
                        mostNearestCollider = hit.collider;
                        continue;
                    }

                    if (mostNearestCollider == null)
                    {
                        continue;
                    }

                    // Compares the new obstacle's Position with the stored collider's transform
                    // position, both measured from the source.
                    if ((obstacle.Position - sourcePosition).sqrMagnitude <
                        (mostNearestCollider.transform.position - sourcePosition).sqrMagnitude) // Nearest point on collider hit to source Position
                    {
                        mostNearestCollider = hit.collider;
                        continue;
                    }
                }
            }

            // Forward cast from the source; its hit points supply the final position in both
            // branches below.
            hits = Physics.RaycastAll(sourcePosition, dir.normalized, distance, unwalkablePropLayer);

            // When the reverse pass found nothing, the nearest non-walkable obstacle among the
            // forward hits is chosen, and its hit is kept for the returned point.
            if (mostNearestCollider == null)
            {
                RaycastHit mostNearestHit = new();

                foreach (var hit in hits)
                {
                    if (hit.collider.TryGetComponent<IObstacle>(out var obstacle) && !obstacle.Walkable)
                    {
                        if (mostNearestCollider == null)
                        {
                            mostNearestCollider = hit.collider;
                            mostNearestHit = hit;
                            continue;
                        }

                        if (mostNearestCollider == null)
                        {
                            continue;
                        }

                        if ((obstacle.Position - sourcePosition).sqrMagnitude <
                            (mostNearestCollider.transform.position - sourcePosition).sqrMagnitude)
                        {
                            mostNearestHit = hit;
                            mostNearestCollider = hit.collider;
                            continue;
                        }
                    }
                }

                // Pulls back from the hit point along the travel direction by the character radius
                // plus offset, so the character stops before touching the obstacle.
                if (mostNearestCollider)
                {
                    return mostNearestHit.point - (characterRadius + offset) * dir.normalized;
                }
            }
            else
            {
                // Uses the forward hit point on the collider chosen by the reverse pass; if the
                // forward ray never hit that collider, the loop finds nothing and the target is
                // returned.
                foreach (var hit in hits)
                {
                    if (hit.collider == mostNearestCollider)
                    {
                        return hit.point - (characterRadius + offset) * dir.normalized;
                    }
                }
            }

            return targetPoint;
        }
    }
}
