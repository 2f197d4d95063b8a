/*
 * Hands out drop objects for dungeons, built from ContentManager storage tables. Coin drops, heart
 * drops and forest dealers are cached in dictionaries and reused on later calls, while equipment
 * and item drops are built fresh on each call. Private Get...Data helpers do the table lookups and
 * return null when the dungeon or floor has no entry, and the public getter then returns null too.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
    public class LootSystemService : ILootSystemService
    {
        /// <summary>
        /// Outer key is the dungeon id and inner key the floor; only floors that had data are
        /// stored.
        /// </summary>
        private Dictionary<int, Dictionary<int, ICoinDropable>> coinDrops = new Dictionary<int, Dictionary<int, ICoinDropable>>();
        private Dictionary<int, ILevelDropable> heartDrops = new Dictionary<int, ILevelDropable>();
        private Dictionary<int, IForestDealer> forestDeals = new Dictionary<int, IForestDealer>();

        private Content.ContentManager content => Content.ContentManager.Instance;

        /// <summary>
        /// A cached coin drop is shared between calls, so InitTotalMob below re-initialises that
        /// same object with the new mob count each time. Missing data is not cached, so the content
        /// lookup is repeated on every request for that floor.
        /// </summary>
        public ICoinDropable GetCoinDropable(int dungeonId, int dungeonFloor, int totalMob)
        {
            ICoinDropable coinDrop = null;
            
            if (coinDrops.ContainsKey(dungeonId))
            {
                var floorToCoin = coinDrops[dungeonId];
                if (floorToCoin.ContainsKey(dungeonFloor))
                {
                    coinDrop = floorToCoin[dungeonFloor];
                }
                else
                {
                    var coinData = GetCoinDropData(dungeonId, dungeonFloor);
                    if (coinData != null)
                    {
                        var data = new CoinDropable(coinData);
                        floorToCoin.Add(dungeonFloor, data);
                        coinDrop = data;
                    }

                    
                }
            }
            else
            {
                // First request for this dungeon: the inner dictionary is created holding just
                // this floor.
                if (GetCoinDropData(dungeonId, dungeonFloor) != null)
                {
                    
                    var data = new CoinDropable(GetCoinDropData(dungeonId, dungeonFloor));
                    coinDrop = data;
                    coinDrops.Add(dungeonId, new Dictionary<int, ICoinDropable>()
                    {
                        { dungeonFloor, data },
                    });
                    
                }
            }

            // Runs for both cached and newly built drops.
            if (coinDrop != null)
            {
                coinDrop.InitTotalMob(totalMob);
            }

            return coinDrop;
        }

        /// <summary>
        /// Uses the dungeon's entry that is not marked as first-time.
        /// </summary>
        public IEquipDropable GetEquipDropable(int dungeonId)
        {
            EquipDropable eDrop = null;
            var data = GetEquipDropData(dungeonId);
            if (data != null)
            {
                eDrop = new EquipDropable();
                eDrop.InitData(data);
            }
            return eDrop;
        }

        /// <summary>
        /// Uses the first-time entry whose level matches, or returns null when the dungeon has none
        /// for that level.
        /// </summary>
        public IEquipDropable GetEquipDropable(int dungeonId, int level)
        {
            EquipDropable eDrop = null;
            var data = GetEquipDropData(dungeonId, level);
            if (data != null)
            {
                eDrop = new EquipDropable();
                eDrop.InitData(data);
            }
            return eDrop;
        }

        public IItemDropable GetItemDropable(int dungeonId, int floor)
        {
            ItemDropable iDrop = null;
            var data = GetItemDropData(dungeonId, floor);
            if (data != null)
            {
                iDrop = new ItemDropable();
                iDrop.InitData(data);
            }
            return iDrop;
        }
        /// <summary>
        /// Each dealer is created once per id and reused afterwards; its data is read straight from
        /// the storage indexer by id.
        /// </summary>
        public IForestDealer GetForestDealer(int id)
        {
            IForestDealer dealer;
            if (forestDeals.ContainsKey(id))
            {
                dealer = forestDeals[id];
            }
            else
            {
                dealer = new ForestDealder(content.Storage.ForestDealerDatas[id]);
                forestDeals.Add(id, dealer);
            }

            return dealer;
        }

        /// <summary>
        /// The HeartDropable instance is kept per dungeon, but InitData runs again on every call
        /// with the current storage data. Returns null and caches nothing when the dungeon has no
        /// heart data.
        /// </summary>
        public ILevelDropable GetHeartDropable(int dungeonId)
        {
            HeartDropable heartDrop = null;
            if (GetHeartDropData(dungeonId) != null)
            {
                if (heartDrops.ContainsKey(dungeonId))
                {
                    heartDrop = (HeartDropable)heartDrops[dungeonId];

                }
                else
                {
                    heartDrop = new HeartDropable();
                    heartDrops.Add(dungeonId, heartDrop);
                }

                heartDrop.InitData(GetHeartDropData(dungeonId));
            }
            return heartDrop;
        }

        /// <summary>
        /// Two-level lookup, first by dungeon id and then by level, which is the floor passed in by
        /// GetCoinDropable.
        /// </summary>
        private ICoinDropableData GetCoinDropData(int dungeonId, int level)
        {
            var dicCoinDrop = content.Storage.CoinDropableDatas;
            if (dicCoinDrop.ContainsKey(dungeonId))
            {
                var levelToData = dicCoinDrop[dungeonId];
                if (levelToData.ContainsKey(level))
                {
                    return levelToData[level];
                }
                return null;
            }
            return null;
        }
        
        private IHeartDropableData GetHeartDropData(int dungeonId)
        {
            var dicHeartDrop = content.Storage.HeartDropableDatas;
            if (dicHeartDrop.ContainsKey(dungeonId))
            {
                return dicHeartDrop[dungeonId];
            }

            return null;
        }
        
        private IEquipDropableData GetEquipDropData(int dungeonId)
        {
            var dicEquipDrop = content.Storage.EquipDropableDatas;
            if (dicEquipDrop.ContainsKey(dungeonId))
            {
                // Find returns the first entry in list order that matches, or null if none does.
                return dicEquipDrop[dungeonId].Find(x => !x.IsFirstTimeArchive);
            }

            return null;
        }
        
        private IEquipDropableData GetEquipDropData(int dungeonId, int level)
        {
 
            var dicEquipDrop = content.Storage.EquipDropableDatas;
            if (dicEquipDrop.ContainsKey(dungeonId))
            {
                return dicEquipDrop[dungeonId]
                    .Find(x => x.IsFirstTimeArchive && x.LevelFirstTimeArchive == level);
            }

            return null;
        }
        
        private IItemDropableData GetItemDropData(int dungeonId, int floor)
        {
            var dicItemDrop = content.Storage.ItemDropableDatas;
            if (dicItemDrop.ContainsKey(dungeonId))
            {
                var floorToData = dicItemDrop[dungeonId];
                if (floorToData.ContainsKey(floor))
                {
                    return floorToData[floor];
                }
                return null;
            }
            return null;
        }
    }
}
