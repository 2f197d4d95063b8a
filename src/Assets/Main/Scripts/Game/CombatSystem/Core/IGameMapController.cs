/*
 * Map lifecycle for a level: load scene data by campaign and floor or by floor config and map ID,
 * build it with a theme, prepare path finding and clear it afterwards. It also exposes the current
 * level data, configs, helper and exit gate, and answers walkability queries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LevelEditor;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IGameMapController
    {
        ILevelSceneData CurrentLevelData { get; }
        ILevelMapConfig CurrentLevelMapConfig { get; }
        IDungeonFloorConfig CurrentDungeonFloorConfig { get; }
        IGameMapHelper GameMapHelper { get;}
        IExitGate ExitGate { get; }
        /// <summary>
        /// Load, build and path-finder preparation each come in a direct and an async form;
        /// building takes the ILevelSceneData that loading returns.
        /// </summary>
        ILevelSceneData LoadMap(int campaignId, int floorIndex, int? overrideMap = null, List<int> mapIDException = null);
        Task<ILevelSceneData> LoadMapAsync(int campaignId, int floorIndex, int? overrideMap = null, List<int> mapIDException = null);
        Task<ILevelSceneData> LoadMapAsync(IDungeonFloorConfig floorConfig, int mapID);
        IMapBuiltData BuildLoadedMap(ILevelSceneData levelSceneData, int themeID);
        Task<IMapBuiltData> BuildLoadedMapAsync(ILevelSceneData levelSceneData, int themeID);
        void PreparePathFinder(System.Action callback);
        Task PreparePathFinder();
        void ClearMap();
        bool IsPointBlockedByUnWalkableProp(Vector3 point);
        Vector3 GetWalkablePointToward(Vector3 targetPoint, Vector3 sourcePoint, float radius, float offset = 0.2f);
    }
}
