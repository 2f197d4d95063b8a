/*
 * Builds and holds the drop controls for coins, hearts, equipment and items on the current dungeon
 * floor, and tallies what the player collected. Init reads per-floor drop tables from the dungeon
 * game model once per run. It picks the entry for the current floor, wraps it in a server dropper
 * set up with the level's enemy count, and binds a control to its view and the local player. Claim
 * and Drop forward to whichever control is passed in. The forest dealer comes from the loot
 * service and passes coin rewards into the coin control through its OnGetDealer callback.
 */
namespace CombatSystem.GamePlay
{
    using System.Collections.Generic;
    using CombatSystem.Content;
    using CombatSystem.Core;
    using UnityEngine;
    using Med.Primitive;

    public class LootSystem : MonoBehaviour, ILootSystem
    {
        [SerializeField] CoinDropView coinDropView;
        [SerializeField] HeartDropView heartDropView;
        [SerializeField] EquipDropView equipDropView;
        [SerializeField] ItemDropView itemDropView;
        [SerializeField] ForesetDealerView forestDealerViewPrefab;

        ForesetDealerView forestDealerView;
        /// <summary>
        /// The view is instantiated from the prefab on first access and reused after that.
        /// </summary>
        public ForesetDealerView ForestDealerView => forestDealerView ?? (forestDealerView = Instantiate(forestDealerViewPrefab));

        public CoinDropControl CoinDropControl { get; set; }
        public HeartDropControl HeartDropControl { get; set; }
        public EquipDropControl EquipDropControl { get; set; }
        public ItemDropControl ItemDropControl { get; set; }
        public IForestDealer ForestDealer { get; set; }
        /// <summary>
        /// Equipment and item amounts collected this run. Only a retry Reset clears them.
        /// </summary>
        public List<(IEquipmentData, int)> CollectedEquipDatas { get; set; } = new List<(IEquipmentData, int)>();
        public Dictionary<IGameItem, int> CollectedGameItemDatas { get; set; } = new Dictionary<IGameItem, int>();

        /// <summary>
        /// Drop tables keyed by floor number. Coins allow one entry per floor, while items and
        /// equipment keep a list for each floor.
        /// </summary>
        Dictionary<int, ICoinDropable> dicCoinDropable = new Dictionary<int, ICoinDropable>();
        Dictionary<int, List<ItemDrop>> dicItemDropable = new Dictionary<int, List<ItemDrop>>();
        Dictionary<int, List<EquipmentDrop>> dicEquipDropable = new Dictionary<int, List<EquipmentDrop>>();

        ILootSystemService lootService => ServiceManager.Instance.GetService<ILootSystemService>();
        ICampaignGameplayController gameController => GameController.Instance as CampaignGameController;
        ScriptableUserEquipInventory EquipInventory => UserInventoryManager.Instance.EquipInventoryData;

        /// <summary>
        /// The item id that GetDealerLister and GetTotalCoinClaim treat as the coin.
        /// </summary>
        static int coinId = 401002;

        void Awake()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.HeroRevived, OnHeroRevived);
        }

        void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.HeroRevived, OnHeroRevived);
            // Clears the callback so the dealer no longer calls into this destroyed component.
            if (ForestDealer != null)
            {
                ForestDealer.OnGetDealer = null;
            }
        }

        void OnHeroRevived(object obj)
        {
        }

        bool IsInitData;
        public void Init(bool isRetry)
        {
            // Does nothing outside a campaign, where the controller cast yields null.
            if (gameController == null)
            {
                return;
            }

            // This runs before the controls are rebuilt, so it resets the controls made by the
            // previous Init.
            Reset(isRetry);
            // A retry forces the drop tables below to be loaded again.
            if (isRetry)
            {
                IsInitData = false;
            }

            var dungeon = gameController.DungeonSessionState.DungeonID;
            var level = gameController.DungeonPlayerSession.CurrentLevel;
            var floor = gameController.DungeonPlayerSession.CurrentDungeonFloor;
            var totalMobDefeated = gameController.GameMapHandler.BuiltMapData.LevelSceneData.CountEnemy;
            var mc = gameController.GameControllerStates.LocalPlayer;

            // The tables load once per run. IsInitData is set even when the model holds no data,
            // so a missing table stays missing until a retry.
            if (!IsInitData)
            {
                IsInitData = true;
                InitCoinDic(dungeon);
                InitItemDic(dungeon);
                InitEquipDic(dungeon);
            }

            // A floor with no coin entry leaves CoinDropControl null, and Claim, Drop, Reset and
            // GetDealerLister all skip a null control.
            if (dicCoinDropable.ContainsKey(floor))
            {
                var coinDropable = dicCoinDropable[floor];
                coinDropable.InitTotalMob(totalMobDefeated);
                CoinDropControl = new CoinDropControl(coinDropable, coinDropView);
                coinDropView.Init(mc, CoinDropControl);
            }
            else
            {
                CoinDropControl = null;
            }

            if (dicItemDropable.ContainsKey(floor))
            {
                var serverItemDroper = new ItemDropableServer(dicItemDropable[floor]);
                serverItemDroper.InitTotalMob(totalMobDefeated);
                ItemDropControl = new ItemDropControl(serverItemDroper, itemDropView);
                itemDropView.Init(mc, ItemDropControl);
            }
            else
            {
                ItemDropControl = null;
            }

            if (dicEquipDropable.ContainsKey(floor))
            {
                var serverEquipDroper = new EquipDropableServer(dicEquipDropable[floor]);
                serverEquipDroper.InitTotalMob(totalMobDefeated);
                EquipDropControl = new EquipDropControl(serverEquipDroper, equipDropView);
                equipDropView.Init(mc, EquipDropControl);
            }
            else
            {
                EquipDropControl = null;
            }

            // Hearts are looked up per dungeon, not per floor.
            var heartDrop = lootService.GetHeartDropable(dungeon);
            if (heartDrop != null)
            {
                HeartDropControl = new HeartDropControl(heartDrop, heartDropView);
                HeartDropControl.Init(heartDrop, heartDropView);
                heartDropView.Init(mc, HeartDropControl);
            }
            else
            {
                HeartDropControl = null;
            }
            ForestDealer = lootService.GetForestDealer(1);
            ForestDealer.OnGetDealer = GetDealerLister;
        }

        void InitCoinDic(int dungeon)
        {
            DungeonGameModel gameModel = APIManager.Data.GameViewModel.GetNewGameModelByFloor(dungeon);
            List<CoinDrop> coin_drops = gameModel?.data.coin_drop;
            if (coin_drops == null)
            {
                return;
            }

            // The clear only happens once data is found, so a missing list keeps the earlier
            // entries. Add throws if two coin entries share a floor.
            dicCoinDropable.Clear();
            foreach (CoinDrop dropRate in coin_drops)
            {
                dicCoinDropable.Add(dropRate.floor, new CoinDropableServer(dropRate));
            }
        }

        void InitItemDic(int dungeon)
        {
            var gameModel = APIManager.Data.GameViewModel.GetNewGameModelByFloor(dungeon);
            var drop_item = gameModel?.data.item_drop;
            if (drop_item == null)
            {
                return;
            }

            dicItemDropable.Clear();
            // Groups entries by floor. For example, items on floors 1, 1 and 2 give floor 1 two
            // entries and floor 2 one.
            foreach (var item in drop_item)
            {
                if (!dicItemDropable.ContainsKey(item.floor))
                {
                    dicItemDropable.Add(item.floor, new List<ItemDrop> { item });
                }
                else
                {
                    dicItemDropable[item.floor].Add(item);
                }
            }
        }

        void InitEquipDic(int dungeon)
        {
            var gameModel = APIManager.Data.GameViewModel.GetNewGameModelByFloor(dungeon);
            var equipment_drop = gameModel?.data.equipment_drop;
            if (equipment_drop == null)
            {
                return;
            }

            dicEquipDropable.Clear();
            // Groups equipment entries by floor the same way as InitItemDic.
            foreach (var equip in equipment_drop)
            {
                if (!dicEquipDropable.ContainsKey(equip.floor))
                {
                    dicEquipDropable.Add(equip.floor, new List<EquipmentDrop> { equip });
                }
                else
                {
                    dicEquipDropable[equip.floor].Add(equip);
                }
            }
        }

        public void Claim(BaseDropControl dropControl)
        {
            if (dropControl == null)
            {
                return;
            }
            dropControl.Claim();
        }

        public void Drop(BaseDropControl dropControl, Vector3 pos)
        {
            if (dropControl == null)
            {
                return;
            }
            dropControl.Drop(pos);
        }

        public void Reset(bool isRetry)
        {
            // Null controls, from floors without that kind of drop, are skipped.
            CoinDropControl?.Reset();
            HeartDropControl?.Reset();
            EquipDropControl?.Reset();
            ItemDropControl?.Reset();

            // Only a retry zeroes the coin total and clears the collected tallies; a plain Reset
            // keeps them.
            if (isRetry)
            {
                CoinDropControl?.SetTotal(0);
                CollectedEquipDatas.Clear();
                CollectedGameItemDatas.Clear();
            }
        }

        void GetDealerLister(DealerItem obj)
        {
            // Only coin rewards are passed on; other dealer items are ignored here.
            if (obj.ItemId == coinId)
            {
                CoinDropControl?.AddTotal(obj.Amount);
            }
        }

        public void GetForesetDealer()
        {
            if (ForestDealer == null)
            {
                return;
            }
            ForestDealer.GetDealer().Claim();
        }

        public void OpenForestDealerSpinWheel()
        {
            var forestDealerItems = ForestDealer.Data.DealerItems;
            var data = new ForestDealerSpinWheelWindowProperties();

            // The window gets one spin and the dealer itself to act on.
            data.spinTurn = 1;
            data.forestDealer = ForestDealer;
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.ForestDealerSpinWheelWindow, data));
        }

        public int GetTotalCoinClaim()
        {
            var coin = ContentManager.Instance.GetGameItem(coinId);
            // Looks up the tally by the game item object returned for coinId, and returns 0 when
            // no coins were collected.
            if (CollectedGameItemDatas.ContainsKey(coin)) return CollectedGameItemDatas[coin];
            return 0;
        }

        public void ActiveForestDealerView(bool isActive)
        {
            ForestDealerView.Active(isActive);
        }

        public void SetCollectGameItem((IGameItem item, int amount) data)
        {
            // Amounts add up: collecting 5 and then 3 of the same item stores 8.
            if (CollectedGameItemDatas.ContainsKey(data.item))
            {
                CollectedGameItemDatas[data.item] += data.amount;
            }
            else
            {
                CollectedGameItemDatas.Add(data.item, data.amount);
            }
        }
    }
}
