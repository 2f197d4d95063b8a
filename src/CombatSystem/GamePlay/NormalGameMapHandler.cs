/*
 * Loads a dungeon floor's map through the scene's MapController, builds it and prepares
 * pathfinding. Start picks up MapController.Instance when no controller was assigned.
 * InitializeMapAsync then runs in order: choose the looped map, load it, build it with a theme,
 * prepare the path finder and wait for the end of the frame.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Newtonsoft.Json.Linq;
namespace CombatSystem.GamePlay
{
    public class NormalGameMapHandler : AGameMapHandler
    {
        [SerializeField]
        private AGameMapHandler.LevelLoopType levelLoopType;
        [SerializeField]
        private List<int> playedLevelIds = new List<int>();
        [SerializeField]
        private MapController mapController;
        public override LevelEditor.Core.IMapBuiltData BuiltMapData { get; protected set; }
        /// <summary>
        /// The setter does nothing, so the controller comes only from the serialized field or from
        /// Start.
        /// </summary>
        public override CombatSystem.Core.IGameMapController GameMapController { get => mapController; protected set { } }
        private async void Start() {
            if (GameMapController == null)
            {  
                // Checks once per Update until MapController.Instance exists.
                await UniTask.WaitUntil(() => MapController.Instance, PlayerLoopTiming.Update);
                mapController = MapController.Instance;
            }    
        }
        public async override Task InitializeMapAsync(int selectedDungeonID, int dungeonFloor)
        {
            var dungeonConfig = GetDungeonConfig(selectedDungeonID);
            var floorConfig = ContentManager.Instance.GetDungeonFloorConfig(dungeonConfig.DungeonID, dungeonFloor);
            // BuiltMapData still holds the previous map here, so its MapID (null before any map is
            // built) is passed before being replaced below.
            CalculateLoopedMaps(BuiltMapData?.LevelMapConfig?.MapID, floorConfig.MapIDs, playedLevelIds, levelLoopType);
            var t = await GameMapController.LoadMapAsync(selectedDungeonID, dungeonFloor, CheatData.OverrideLevelID, playedLevelIds);
            // A cheat theme override takes precedence over the floor's ThemeID.
            BuiltMapData = await GameMapController.BuildLoadedMapAsync(t, CheatData.OverrideThemeID ?? GameMapController.CurrentDungeonFloorConfig.ThemeID);

            await GameMapController.PreparePathFinder();
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        }
        protected override LevelEditor.Core.IDungeonConfig GetDungeonConfig(int campaignId)
        {
            var dungeon = APIManager.Data.GameViewModel.GetDungeonConfigById(campaignId);
            if (dungeon == null)
            {
                Debug.LogError($"Dungeon Config data is null, id = {campaignId}");
                // When the view model has no config for this ID, it logs an error and falls back
                // to local content storage indexed by the same ID.
                return ContentManager.Instance.Storage.DungeonConfigs[campaignId];
            }
            else
                return dungeon;
        }
    }
}
