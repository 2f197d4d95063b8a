/*
 * Builds a theme-keyed index of monster data once the content manager reports it is initialized,
 * then picks a random monster ID that fits a spawn area's NPC types and a requested theme. The
 * constructor starts Init without awaiting it, so GetMonsterIdByNpcTypes returns -1 until the
 * index exists. Theme -1 works as a wildcard bucket: its monsters join the candidates for any
 * specific theme.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using LevelEditor.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    public class MonsterService : IMonsterService
    {
        /// <summary>
        /// Stays null until Init finishes. Each list keeps the order in which the storage
        /// enumerated its monsters.
        /// </summary>
        private Dictionary<int, List<IMonsterData>> monsterDataByThemes;

        private IContentManager contentManager => Content.ContentManager.Instance;
        public MonsterService() 
        {
           Init();
        }

        /// <summary>
        /// async void means the constructor returns before the index is built, and the caller
        /// cannot observe exceptions thrown here.
        /// </summary>
        private async void Init()
        {
            // Polls until the singleton exists and reports Initialized, because the storage may
            // not be loaded when the service is constructed.
            await UniTask.WaitUntil(() => contentManager != null && contentManager.Initialized);
            var monsters = contentManager.Storage.MonsterDatas;
            monsterDataByThemes = new Dictionary<int, List<IMonsterData>>();
            foreach (var data in monsters)
            {
                var monsterData = data.Value;
                var theme = monsterData.ThemeID;
                if (monsterDataByThemes.ContainsKey(theme))
                {
                    monsterDataByThemes[theme].Add(monsterData);
                }
                else
                {
                    monsterDataByThemes.Add(theme, new List<IMonsterData>(){monsterData});
                }
            }
        }
        
        public int GetMonsterIdByNpcTypes(ILevelSpawningAreaConfig spawnConfig, int themeIds)
        {
            // A null index means Init is still waiting, so the lookup fails with -1 instead of
            // throwing.
            if (contentManager == null || monsterDataByThemes == null) return -1;
            var monstersHaveTheMatchTheme = new List<IMonsterData>();
            // -1 is both the wildcard theme key and the failure value this method returns.
            int allThemesID = -1;

            // The wildcard bucket is copied so that the AddRange below does not grow the cached
            // list. When themeIds is already -1, the list stays empty here and the -1 bucket is
            // added once below. Example: bucket -1 holds {A} and bucket 3 holds {B, C}; asking for
            // theme 3 gives candidates A, B, C.
            if (themeIds != allThemesID)
            {
                if (monsterDataByThemes.ContainsKey(allThemesID))
                {
                    monstersHaveTheMatchTheme = new List<IMonsterData>(monsterDataByThemes[allThemesID]);
                }
            }
            
            if (!monsterDataByThemes.ContainsKey(themeIds) && monstersHaveTheMatchTheme.Count <= 0)
            {
                return -1;
            }
            if (monsterDataByThemes.ContainsKey(themeIds))
            {
                monstersHaveTheMatchTheme.AddRange(monsterDataByThemes[themeIds]);
            }

            if (monstersHaveTheMatchTheme.Count <= 0)
            {
                return -1;
            }
            // Keeps candidates whose theme is the wildcard or the requested one and whose NpcType
            // appears in spawnConfig.NpcTypes.
            var matchMonsters =  monstersHaveTheMatchTheme.FindAll(
                x => IsSameThemes(allThemesID, themeIds, x.ThemeID)
                     && IsSameType(spawnConfig.NpcTypes, x.NpcType)
                );

            if (matchMonsters.Count <= 0)
            {
                return -1;
            }
            // The integer Random.Range excludes its max, so each match has an equal chance.
            return matchMonsters[Random.Range(0, matchMonsters.Count)].ID;
        }

        private bool IsSameType(int[] npcTypes, int type)
        {
            foreach (var t in npcTypes)
            {
                if (t == type) return true;
            }

            return false;
        }

        private bool IsSameThemes(int allTheme, int curTheme, int monsterTheme)
        {
            return monsterTheme == allTheme || monsterTheme == curTheme;
        }
    }
}
