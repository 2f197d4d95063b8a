/*
 * Abstract base for map loading that also supplies helpers to choose map IDs from a dungeon's
 * floor configs. GetMap and GetRandomMapExcept pick an ID outside an exclusion list.
 * CalculateLoopedMaps keeps that list up to date after each map according to a LevelLoopType.
 * GetAllAvailableMaps flattens the map IDs of every floor, and GetDungeonConfig reads the dungeon
 * config from ContentManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class AGameMapHandler : MonoBehaviour, IGameMapHandler
    {
        public abstract IMapBuiltData BuiltMapData { get; protected set; }

        public abstract IGameMapController GameMapController { get; protected set; }

        public abstract Task InitializeMapAsync(int selectedDungeonID, int currentDungeonFloor);

        public enum LevelLoopType
        {
            None,
            IgnoreLastMap,
            IgnorePlayedMap
        }

        /// <summary>
        /// Only the two exclusion modes choose a map. LevelLoopType.None falls out of the switch
        /// and returns -1.
        /// </summary>
        protected int GetMap(List<int> playedMap, int lastPlayedMap, IDungeonFloorConfig[] floors, LevelLoopType levelLoopType)
        {
            switch (levelLoopType)
            {
                case LevelLoopType.IgnoreLastMap:
                    return GetRandomMapExcept(floors, new List<int>() {lastPlayedMap});
                case LevelLoopType.IgnorePlayedMap:
                    return GetRandomMapExcept(floors, playedMap);
            }

            return -1;
        }

        /// <summary>
        /// Returns the last map ID that is not in excepts, scanning the floors in order and each
        /// floor's MapIDs in order; it returns -1 if every ID is excluded. Example: floors
        /// [[1,2],[3]] with excepts [3] give 2.
        /// </summary>
        protected int GetRandomMapExcept(IDungeonFloorConfig[] floors, List<int> excepts)
        {
            int result = -1;

            
            for (int j = 0; j < floors.Length; j++)
            {
                for (var i = 0; i < floors[j].MapIDs.Length; i++)
                {
                    if (excepts.Contains(floors[j].MapIDs[i]) == false)
                    {
                        result = floors[j].MapIDs[i];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A null floors array gives an empty list. Distinct keeps the first occurrence of each ID,
        /// in floor order.
        /// </summary>
        protected List<int> GetAllAvailableMaps(IDungeonFloorConfig[] floors)
        {
            List<int> mapIDs = new List<int>();
            if (floors != null)
            {
                foreach (var floor in floors)
                {
                    mapIDs.AddRange(floor.MapIDs);
                }
            }

            return mapIDs.Distinct().ToList();
        }

        /// <summary>
        /// Does nothing when no map has been played yet.
        /// </summary>
        protected void CalculateLoopedMaps(int? lastPlayedMapId, int[] nextMapIDs, List<int> playedLevelIds, LevelLoopType levelLoopType)
        {
            if (lastPlayedMapId == null)
                return;
            switch (levelLoopType)
            {
                // Replaces the list with only the last map, so the next pick excludes just that
                // map.
                case LevelLoopType.IgnoreLastMap:
                    playedLevelIds.Clear();
                    playedLevelIds.Add(lastPlayedMapId.Value);
                    break;
                // Adds the last map, then empties the list once every ID in nextMapIDs has been
                // played, so the cycle starts again. Example: played [4], last 5, next [4,5] gives
                // [4,5], which is fully played, so the list is cleared. An empty nextMapIDs also
                // clears the list.
                case LevelLoopType.IgnorePlayedMap:
                    playedLevelIds.Add(lastPlayedMapId.Value);
                    bool isAllLevelPlayed = true;
                    foreach (int nextLevelId in nextMapIDs)
                    {
                        if (playedLevelIds.Contains(nextLevelId) == false)
                        {
                            isAllLevelPlayed = false;
                            break;
                        }
                    }
                    if (isAllLevelPlayed)
                        playedLevelIds.Clear();
                    break;
            }
        }

        /// <summary>
        /// Throws instead of returning null when ContentManager holds no config for the ID.
        /// </summary>
        protected virtual IDungeonConfig GetDungeonConfig(int campaignId)
        {
            if (!ContentManager.Instance.HasDungeonConfig(campaignId))
            {
                throw new Exception("Data has no campaign id config");
            }

            return ContentManager.Instance.GetDungeonConfig(campaignId);
        }
    }
}
