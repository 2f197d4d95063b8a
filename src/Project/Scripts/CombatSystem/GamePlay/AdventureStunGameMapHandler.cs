/*
 * Chooses one map from the selected dungeon's floor configs, loads and builds it with its theme,
 * and prepares path finding. Which maps qualify depends on levelLoopType together with the
 * serialized play history in playedLevelIds and lastPlayedMap; this handler only reads and clears
 * that history.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Content.Scripts.SFG.Gameplay;

namespace CombatSystem.GamePlay
{
    using CombatSystem.Content;
    using CombatSystem.Core;   
    using LevelEditor.Core;
    using System;
    using Cysharp.Threading.Tasks;
    using UnityEngine;
    
    /// <summary>
    /// Hand the map logic related to the adventure mode
    /// </summary>
    public class InfinityGameMapHandler : AGameMapHandler
    {
        [SerializeField]
        private LevelLoopType levelLoopType;

        [SerializeField]
        private MapController mapController;

        [SerializeField] private int lastPlayedMap;
        
        [SerializeField]
        private List<int> playedLevelIds = new List<int>();
        
        public override IMapBuiltData BuiltMapData { get; protected set; }

        public override IGameMapController GameMapController
        {
            get => this.mapController;
            protected set { }
        }

        public override async Task InitializeMapAsync(int selectedDungeonID, int dungeonFloor)
        {
            var dungeonConfig = GetDungeonConfig(selectedDungeonID);
            var dungeonLevelConfigs = this.GetDungeonLevelMapConfig(dungeonConfig.DungeonID);
            var allMaps = GetAllAvailableMaps(dungeonLevelConfigs);

            // Once the history holds at least as many entries as there are available maps, it is
            // cleared so every map qualifies again.
            if (playedLevelIds.Count >= allMaps.Count)
            {
                playedLevelIds.Clear();
            }

            IDungeonFloorConfig floorConfig = null;
            int availableMapId = -1;

            // The scan keeps the last qualifying map across all floors, not the first.
            // IgnorePlayedMap skips ids in the history, IgnoreLastMap skips lastPlayedMap, and any
            // other type lets every map qualify. If none qualifies, floorConfig stays null and the
            // id stays -1.
            for (int i = 0; i < dungeonLevelConfigs.Length; i++)
            {
                for (int j = 0; j < dungeonLevelConfigs[i].MapIDs.Length; j++)
                {
                    if (!playedLevelIds.Contains(dungeonLevelConfigs[i].MapIDs[j]) || levelLoopType != LevelLoopType.IgnorePlayedMap)
                    {
                        if (dungeonLevelConfigs[i].MapIDs[j] == lastPlayedMap &&
                            levelLoopType == LevelLoopType.IgnoreLastMap)
                        {
                            continue;
                        }

                        availableMapId = dungeonLevelConfigs[i].MapIDs[j];
                        floorConfig = dungeonLevelConfigs[i];
                    }
                }
            }

            var loadedMap = await this.GameMapController.LoadMapAsync(floorConfig, availableMapId);
            // A cheat theme id, when it has a value, overrides the loaded floor's theme.
            var themeIndex = CheatData.OverrideThemeID ?? this.GameMapController.CurrentDungeonFloorConfig.ThemeID;
            this.BuiltMapData = await this.GameMapController.BuildLoadedMapAsync(loadedMap, themeIndex);
            await this.GameMapController.PreparePathFinder();
            
            // Yields until the end of the frame's late update before returning.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        }

        /// <summary>
        /// Returns the floor configs as an array, or null when ContentManager has none for the
        /// dungeon.
        /// </summary>
        private IDungeonFloorConfig[] GetDungeonLevelMapConfig(int dungeonID)
        {
            var dungeonLevelConfigs = ContentManager.Instance.GetAllDungeonFloorConfigs(dungeonID);
            if (dungeonLevelConfigs != null)
            {
                return dungeonLevelConfigs.ToArray();
            }

            return null;
        }
    }
}
