/*
 * Runs the world boss screen. It builds a sorted list of card models from the season and boss-list
 * data in its properties, and serves that list to a scroll view as both its data source and its
 * delegate. OnSetProperties is the entry point on every load and reload: it resets the list,
 * restarts the season countdown, rebuilds the models and asks the scroll view to refresh once the
 * view is active and wired. OnPlayAsync blocks repeat clicks with a ten-tick, one-second-per-tick
 * coroutine, re-queries the boss list, creates a game on the server, stores the chosen dungeon, HP
 * and ids on shared view models, and then posts the PlayGame event. The energy display follows
 * user-info and inventory events between AddListeners and RemoveListeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DG.Tweening;
using Doozy.Runtime.UIManager.Containers;
using LevelEditor.Core;
using Newtonsoft.Json;
using Cysharp.Threading.Tasks;
using CombatSystem.Content;
using reneverse.sdk;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window properties: season data and the boss list feed the window. The back action posts an
/// OpenWindow event for the main menu.
/// </summary>
[Serializable]
public class WorldBossWindowProperties : BaseMenuWindowProperties
{
    public WorldBossSeasonModel seasonData;
    public WorldBossListModel worldBossDatas;

    public WorldBossWindowProperties()
    {
        HeaderBarWindowName = "World Boss\n\n";
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        OnBackAction = OnClickBack;
    }
    
    void OnClickBack()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.MainMenuWindow));
    }
}

public class WorldBossWindow : BaseMainMenuWindow<WorldBossWindowProperties>, IWorldBossBrowserDatasource, IWorldBossBrowserDelegate
{
    [SerializeField] private WorldBossScrollView worldBossScrollView;
    [SerializeField] private float scrollDuration = 0.5f;
    [SerializeField] private CurrencyButton buttonEnergy;
    [SerializeField] private TMP_Text textTimeEnd;
    [SerializeField] private Button buttonHelp;
    /// <summary>
    /// Seconds until the season ends. Update counts this down and floors it at 0.
    /// </summary>
    private float eventRemainTime;

    private List<WorldBossItemModel> allWorldBossItem = new List<WorldBossItemModel>();
    /// <summary>
    /// Number of one-second ticks during which a further play click is refused.
    /// </summary>
    private const int PREVENT_TIME_DELAY = 10;
    /// <summary>
    /// _threadCheckPlay holds the throttle coroutine, and _currentCheckTime counts its remaining
    /// ticks. Any value above 0 blocks play.
    /// </summary>
    private IEnumerator _threadCheckPlay;
    private int _currentCheckTime;
    protected override void Awake()
    {
        // Both are cleared again in OnDestroy. RefreshView waits until both are non-null before
        // refreshing the scroll view.
        worldBossScrollView.Datasource = this;
        worldBossScrollView.Delegate = this;
        
        base.Awake();
    }

    protected override void OnDestroy()
    {
        worldBossScrollView.Datasource = null;
        worldBossScrollView.Delegate = null;
        
        base.OnDestroy();
    }

    private void Update()
    {
        if (eventRemainTime > 0)
        {
            eventRemainTime -= Time.deltaTime;
            if (eventRemainTime <= 0)
            {
                eventRemainTime = 0;
            }
            SetEndTimeText(eventRemainTime);
        }
    }
    
    protected override void OnSetProperties(WorldBossWindowProperties props)
    {
        allWorldBossItem.Clear();

        // Remaining time is the season end minus now, in timestamp seconds, floored at 0. Example:
        // an end 1000 s from now gives 1000. An end already past gives 0, so Update leaves the
        // timer alone.
        eventRemainTime = Mathf.Max(0, Properties.seasonData.season.time_end - TimeUtil.ToTimestampSeconds(DateTime.UtcNow));
        SetEndTimeText(eventRemainTime);
        SetWorldBossData(Properties.worldBossDatas);
        RefreshView();

        // Called with null to paint the energy amount straight away, since the handler ignores its
        // argument.
        OnInventoryUpdate(null);
        // Resets the play throttle so freshly loaded data can be played at once.
        _currentCheckTime = 0;
        _threadCheckPlay = null;
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        buttonEnergy.onAddClicked.AddListener(OnAddEnergyClicked);
        APIManager.Data.VmMyInfo.PropertyChanged += OnInfoChanged;
        APIEventManager.Dispatcher.RegisterListener(EventID.UserInventoryItemUpdate, OnInventoryUpdate);
        buttonHelp.onClick.AddListener(OnOpenHelpClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonEnergy.onAddClicked.RemoveListener(OnAddEnergyClicked);
        APIManager.Data.VmMyInfo.PropertyChanged -= OnInfoChanged;
        APIEventManager.Dispatcher.RemoveListener(EventID.UserInventoryItemUpdate, OnInventoryUpdate);
        StopCoroutine(_threadCheckPlay);
        buttonHelp.onClick.RemoveListener(OnOpenHelpClicked);
    }
    
    private void OnOpenHelpClicked()
    {
        var popup = UIPopup.Get("WorldBossInfoPopup");
        popup.Show();
    }

    private void OnAddEnergyClicked()
    {
        HeaderBarPanel.Instance?.OnEnergyClicked();
    }
    
    private void OnInfoChanged(object sender, PropertyChangedEventArgs e)
    {
        OnInventoryUpdate(sender);
    }
    
    private void OnInventoryUpdate(object obj)
    {
        var myInfo = APIManager.Data.VmMyInfo.MyInfo;
        buttonEnergy.SetAmount(myInfo.energy, 100, false);
    }
    
    private void SetEndTimeText(float endTime)
    {
        var time = TimeSpan.FromSeconds(endTime);
        if (time.Days < 1)
        {
            textTimeEnd.text = time.ToString("hh':'mm':'ss");
            return;
        }

        var day = time.Days;
        textTimeEnd.text = $"{day} {(day > 1 ? "days" : "day")}";
    }
    
    private void SetWorldBossData(WorldBossListModel worldBossDatas)
    {
        // Current bosses come first. Then every all_boss config whose id is not among the current
        // bossIds becomes a locked coming-soon entry carrying only its order and lock description.
        // The whole list is then sorted by order. Example: current [B order 2] with configs A1,
        // B2, C3 gives A locked, B live, C locked. OrderBy is stable, so entries with equal order
        // keep current-before-locked.
        allWorldBossItem = worldBossDatas.current_bosses.Select(data => CreateWorldBossItemModel(worldBossDatas, data)).ToList();

        if (worldBossDatas.all_boss != null)
        {
            var currentBossIds = allWorldBossItem.Select(boss => boss.bossId).ToList();
            var comingSoonBoss = worldBossDatas.all_boss.Where(boss => !currentBossIds.Contains(boss.id)).Select(boss => new WorldBossItemModel
            {
                isLocked = true,
                lockDescription = boss.lock_description,
                order = boss.order,
            });
            allWorldBossItem.AddRange(comingSoonBoss);
        }

        allWorldBossItem = allWorldBossItem.OrderBy(item => item.order).ToList();
    }

    /// <summary>
    /// The config is matched by boss_id. If none is found, order, ingameBossCharId, banner and name
    /// fall back to their defaults. Season-wide fields come from Properties.seasonData, so it must
    /// be set before this runs. playCount comes from user_data and is the same for every boss.
    /// </summary>
    private WorldBossItemModel CreateWorldBossItemModel(WorldBossListModel worldBossDatas, WorldBossModel data)
    {
        var bossData = GetBossData(worldBossDatas.all_boss, data.extra_data.boss_id);
        return new WorldBossItemModel
        {
            id = data.id,
            order = bossData?.order ?? default,
            bossId = data.extra_data.boss_id,
            ingameBossCharId = bossData?.in_game_world_boss_id ?? default,
            bossBannerImageUrl = bossData?.boss_banner ?? default,
            bossName = bossData?.boss_name ?? default,
            inGameWorldBossCampaign = data.dungeon_id,
            bossCurrentHp = data.hp,
            bossMaxHp = data.extra_data.max_hp,
            startDate = data.date,
            remainTime = data.time_remain,
            endDate = Properties.seasonData.season.time_end,
            playCostItem = Properties.seasonData.season.play_cost_item,
            playCost = Properties.seasonData.season.play_cost_item_amount,
            playCount = worldBossDatas.user_data.count,
            limitPlayPerDay = data.extra_data.limit_per_day,
        };
    }
    
    /// <summary>
    /// Linear search returning the first config with a matching id. A null list or no match returns
    /// null.
    /// </summary>
    WorldBossConfigModel GetBossData(List<WorldBossConfigModel> worldBossDatas, int bossId)
    {
        if (worldBossDatas == null)
        {
            return null;
        }
        
        foreach (var bossData in worldBossDatas)
        {
            if (bossData.id == bossId)
            {
                return bossData;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Fire-and-forget. It waits until the scroll view is active and enabled, initializes it once,
    /// waits for the delegate and data source to be set, and then refreshes.
    /// </summary>
    private async void RefreshView()
    {
        if (!worldBossScrollView.gameObject.activeInHierarchy || !worldBossScrollView.enabled)
        {
            await UniTask.WaitUntil(() => worldBossScrollView.gameObject.activeInHierarchy && worldBossScrollView.enabled, PlayerLoopTiming.Update);
        }
        if (!worldBossScrollView.IsInitialized)
        {
            worldBossScrollView.Init();
        }
        await UniTask.WaitUntil(() => worldBossScrollView.Delegate != null, PlayerLoopTiming.Update);
        await UniTask.WaitUntil(() => worldBossScrollView.Datasource != null, PlayerLoopTiming.Update);
        
        worldBossScrollView.RefreshView();
    }
    
    /// <summary>
    /// Indexes the list directly, so index must lie in 0..GetDataCount()-1.
    /// </summary>
    public WorldBossItemModel GetDataAt(int index)
    {
        return allWorldBossItem[index];
    }

    public int GetDataCount()
    {
        return allWorldBossItem.Count;
    }

    /// <summary>
    /// Reloads after a card's timer ends. A cached season task is reused unless it is missing or
    /// faulted, in which case it is fetched again and its Result read. The boss list for that
    /// season code is then fetched, and everything is fed through OnSetProperties.
    /// </summary>
    public async void OnItemRefresh(int index)
    {
        var viewModel = APIManager.Data.WorldBossViewModel;
        WorldBossSeasonModel seasonData;
        if (viewModel.WorldBossSeasonData == null || viewModel.WorldBossSeasonData.IsFaulted)
        {
            await viewModel.FetchWorldBossSeason();
            seasonData = viewModel.WorldBossSeasonData.Result;
        }
        else
        {
            seasonData = await viewModel.WorldBossSeasonData;
        }
        var worldBossDatas = await viewModel.GetListWorldBoss(seasonData.season.code);
        var props = new WorldBossWindowProperties
        {
            seasonData = seasonData,
            worldBossDatas = worldBossDatas,
        };
        
        // Properties is updated first because OnSetProperties and CreateWorldBossItemModel read
        // Properties, not the props argument.
        Properties.seasonData = props.seasonData;
        Properties.worldBossDatas = props.worldBossDatas;
        OnSetProperties(props);
    }

    public void OnOpenLeaderboard(int index)
    {
        // An out-of-range index is ignored. The popup receives the entry's id rather than its
        // config bossId.
        if (index >= allWorldBossItem.Count)
        {
            return;
        }
        
        var itemData = allWorldBossItem[index];
        var popupData = new WorldBossLeaderboardPopupProperties
        {
            bossId = itemData.id,
        };
        var windowData = new OpenWindowEventData
        {
            windowType = UINameType.WorldBossLeaderboardPopup,
            properties = popupData,
            isPopup = true,
        };
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, windowData);
    }
    
    IEnumerator CrCheckPlay()
    {
        // Sets the counter to 10 and decrements it once per second, so it reaches 0 after about
        // ten seconds.
        _currentCheckTime = PREVENT_TIME_DELAY;
        while (_currentCheckTime > 0)
        {
            _currentCheckTime--;
            yield return new WaitForSeconds(1);
        }
    }

    public async void OnPlayAsync(int index)
    {

        try
        {
            if (_currentCheckTime > 0)
            {
                // The toast reports how many ticks of the throttle remain.
                ToastNew.Show($"Please wait to {_currentCheckTime}s to click play", 1.5f);
                return;
            }
            // The throttle starts before the index check and the network calls, so attempts that
            // fail or are out of range also block further clicks.
            _threadCheckPlay = CrCheckPlay();
            StartCoroutine(_threadCheckPlay);
            if (index >= allWorldBossItem.Count)
            {
                return;
            }
            var item = allWorldBossItem[index];
            var worldBossViewModel = APIManager.Data.WorldBossViewModel;
            await worldBossViewModel.GetListWorldBoss(Properties.seasonData.season.code);
            var dungeonId = 12002;
            var heroShown = APIManager.Data.VmListHero.SelectedHero.HeroData;
            
            WorldBossModel worldBossData = null;
            // The loop does not break, so the last current boss with a matching boss_id supplies
            // both the data and the dungeon_id.
            foreach (var boss in Properties.worldBossDatas.current_bosses)
            {
                if (boss.extra_data.boss_id == item.bossId)
                {
                    worldBossData = boss;
                    dungeonId = boss.dungeon_id;
                }
            }
            
            // With no current boss for this id, no game is created.
            if (worldBossData == null)
            {
                return;
            }
            
            // The server creates the game. Its id, the selected hero id, the boss HP values and
            // the dungeon config are stored on the shared view models before PlayGame is posted.
            var worldBossGame = await worldBossViewModel.NewWorldBossGame(Properties.seasonData.season.code,
                item.id);

            
            var dungeonConfig = ContentManager.Instance.GetDungeonConfig(dungeonId);
            APIManager.Data.GameViewModel.SelectedDungeon = dungeonConfig;
            worldBossViewModel.SelectedBossCurrentHP = worldBossData.hp;
            worldBossViewModel.SelectedBossMaxHp = worldBossData.extra_data.max_hp;
            worldBossViewModel.PlayGameId = worldBossGame.id;
            worldBossViewModel.PlayHeroId = heroShown.id;
            
            
            APIEventManager.Dispatcher.PostEvent(EventID.PlayGame, new PlayGameEventData(GameplayModes.WorldBoss, SceneNameType.Gameplay_WorldBoss));
        }
        catch (Exception exception)
        {
            // Any exception in the chain, including the awaited server calls, is shown as a
            // notice.
            this.ShowException(exception, null, false, "", "Notice");
        }
    }
        
    public void OnSelect(int index)
    {
        // An out-of-range index is ignored. Otherwise the view scrolls to the card over
        // scrollDuration seconds.
        if (index < 0 || index >= GetDataCount())
        {
            return;
        }
        
            
        worldBossScrollView.SmoothScrollTo(index, scrollDuration);
    }
}
