/*
 * Drives the main menu scene: once the UI manager and its frame report initialized, it closes the
 * scene loading screen, refreshes farm status, shows the header bar and opens a starting window.
 * Window, popup and panel requests arrive as events on APIEventManager.Dispatcher. Each is cast to
 * its event data and routed by UINameType through OpenWindow, CloseWindow or ShowPanel to a
 * helper. Most helpers show the API loading screen, await view model fetches on APIManager.Data,
 * then open the UI through mainMenuUiManager. World boss rewards are shown as a chain of popups
 * whose position is kept in the view model's CurrentSelectRewardIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.Mirai.SoccerLegend;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using Mirai;
using ThirdPartyServices.Firebase;
using UnityEngine;

/// <summary>
/// Scene component that turns dispatcher events into calls on mainMenuUiManager, fetching whatever
/// server data a window needs first. It keeps one piece of state of its own, shopData; all other
/// data lives on the APIManager.Data view models.
/// </summary>
public class MainMenuSceneController : MonoBehaviour
{
    /// <summary>
    /// Target of every open, close and show call in this class; Start polls its Initialized flag,
    /// so it must be assigned in the inspector.
    /// </summary>
    [SerializeField]
    private MainMenuUiManager mainMenuUiManager;
    /// <summary>
    /// Supplies the default starting window and an optional one-shot override; Starting reads it
    /// and then clears useOverrideStartedWindow.
    /// </summary>
    [SerializeField]
    private MainMenuSceneData mainMenuSceneData;
    /// <summary>
    /// Last shop list fetched by OpenShopWindow; OpenShopRazorWindow reads it without fetching, so
    /// that window needs a prior successful shop open.
    /// </summary>
    IShopData shopData;


    #region Unity MonoBehaviour Callbacks

    /// <summary>
    /// Registering in Awake, before Start, lets events posted during startup, such as the ShowPanel
    /// and OpenWindow events from Starting, reach this object.
    /// </summary>
    private void Awake()
    {
        RegisterListeners();
    }

    /// <summary>
    /// Pairs with Awake so the dispatcher is left without handlers that point at this destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        RemoveListeners();
    }

    /// <summary>
    /// async void, so a failure after the first await is not observed by any caller.
    /// </summary>
    private async void Start()
    {
        // The two waits run in order: first the manager, then its UIFrame, since opening windows
        // needs both ready.
        await UniTask.WaitUntil(() => mainMenuUiManager.Initialized);
        await UniTask.WaitUntil(() => mainMenuUiManager.UIFrame.Initialized);
        // Waits until the last post-late-update of the frame before closing the loading screen and
        // starting the menu flow.
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.SceneLoadingScreen));
        Starting();
    }

    #endregion





    #region Private SDK Functions

    /// <summary>
    /// Each handler takes the event payload as object and casts it; keep this list in step with
    /// RemoveListeners.
    /// </summary>
    private void RegisterListeners()
    {
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, OnOpenWindow);
        APIEventManager.Dispatcher.RegisterListener(EventID.CloseWindow, OnCloseWindow);
        APIEventManager.Dispatcher.RegisterListener(EventID.ShowPanel, OnShowPanel);
        APIEventManager.Dispatcher.RegisterListener(EventID.PlayGame, OnPlayGame);
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenHeroDetailFromGameplay, OpenHeroSelectionFromGamePlay);
    }

    /// <summary>
    /// Removes the same five event and handler pairs that RegisterListeners added, one for one.
    /// </summary>
    private void RemoveListeners()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenWindow, OnOpenWindow);
        APIEventManager.Dispatcher.RemoveListener(EventID.CloseWindow, OnCloseWindow);
        APIEventManager.Dispatcher.RemoveListener(EventID.ShowPanel, OnShowPanel);
        APIEventManager.Dispatcher.RemoveListener(EventID.PlayGame, OnPlayGame);
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenHeroDetailFromGameplay, OpenHeroSelectionFromGamePlay);
    }

    /// <summary>
    /// The three farm status updates are awaited one after another, so the header bar and first
    /// window appear only after all finish. A throw in any of them ends this async void method
    /// before a window opens.
    /// </summary>
    private async void Starting()
    {
        APIManager.Data.VmMyInfo.OpenGame();

        await FarmStatusHelper.UpdateFruitStatus();
        await FarmStatusHelper.UpdateStoreStatus();
        await FarmStatusHelper.UpdateFoodStatus();
        
        ShowHeaderBar();
        
        // With the override flag set, the window type and properties come from the scene data
        // instead of DefaultStartedWindow; for example, a caller can set overrideStartedWindowType
        // before loading the scene to land on a specific window.
        if (!mainMenuSceneData.useOverrideStartedWindow)
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(mainMenuSceneData.DefaultStartedWindow));
        else
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(mainMenuSceneData.overrideStartedWindowType, mainMenuSceneData.overrideStartedWindowProperties));
        
        // Clearing the flag makes the override apply to one start only; later starts fall back to
        // DefaultStartedWindow unless the flag is set again.
        mainMenuSceneData.useOverrideStartedWindow = false;
    }

    /// <summary>
    /// Posts a ShowPanel event instead of calling the panel directly, so the request comes back
    /// through OnShowPanel, ShowPanel and the ShowHeaderBar(properties) overload.
    /// </summary>
    private void ShowHeaderBar()
    {
        HeaderBarPanelProperties properties = new HeaderBarPanelProperties(mainMenuUiManager,APIManager.Data.VmMyInfo);
        APIEventManager.Dispatcher.PostEvent(EventID.ShowPanel,
            new ShowPanelEventData(UINameType.HeaderBarPanel, properties));
    }

    /// <summary>
    /// Direct cast: a payload of any other type throws InvalidCastException inside the dispatcher
    /// call.
    /// </summary>
    private void OnOpenWindow(object obj)
    {
        OpenWindowEventData parameters = (OpenWindowEventData)obj;
        OpenWindow(parameters);
    }

    private void OnCloseWindow(object obj)
    {
        CloseWindowEventData parameters = (CloseWindowEventData)obj;
        CloseWindow(parameters);
    }

    /// <summary>
    /// Only GuildWindow has a close path here; any other window type in a CloseWindow event is
    /// ignored by this controller.
    /// </summary>
    private void CloseWindow(CloseWindowEventData parameters)
    {
        switch (parameters.windowType)
        {
            case UINameType.GuildWindow:
                CloseGuildWindow();
                break;
        }
    }
    void CloseGuildWindow()
    {
        mainMenuUiManager.CloseWindow(UINameType.GuildWindow.ToString());
    }

    void OnMatchMakingError(int code, string message)
    {
        Debug.Log($"match making error: {code} | message: {message}");
    }

    /// <summary>
    /// Same cast rule as OnOpenWindow: the payload must be ShowPanelEventData.
    /// </summary>
    private void OnShowPanel(object obj)
    {
        ShowPanelEventData parameters = (ShowPanelEventData)obj;
        ShowPanel(parameters);
    }

    /// <summary>
    /// Only HeaderBarPanel is handled; the properties cast throws if a caller attached a different
    /// properties type.
    /// </summary>
    private void ShowPanel(ShowPanelEventData parameters)
    {
        switch (parameters.panelType)
        {
            case UINameType.HeaderBarPanel:
                ShowHeaderBar((HeaderBarPanelProperties)parameters.properties);
                break;
            default:
                break;
        }
    }

    private void ShowHeaderBar(HeaderBarPanelProperties properties)
    {
        mainMenuUiManager.ShowPanel(UINameType.HeaderBarPanel.ToString(), properties);
    }

    /// <summary>
    /// Requests with isPopup set are handled entirely by the first switch and return. Everything
    /// else goes to the window switch. In both switches the default case forwards the type name and
    /// the untouched properties, so a type needs its own case only when it needs a fetch or a typed
    /// cast.
    /// </summary>
    private void OpenWindow(OpenWindowEventData parameters)
    {
        string stringWindowType = parameters.windowType.ToString();

        if (parameters.isPopup)
        {
            switch (parameters.windowType)
            {
                case UINameType.LuckySpinsWindow:
                    OpenLuckySpinsWindow();
                    break;
                case UINameType.QuestWindow:
                    OpenQuestWindow();
                    break;
                case UINameType.SpecialOfferWindow:
                    OpenSpecialOffer();
                    break;

                case UINameType.GuildMemberWindow:
                    // The guild and leaderboard cases use direct casts: a null properties object
                    // passes through as null, but a wrong properties type throws
                    // InvalidCastException.
                    mainMenuUiManager.OpenPopup(stringWindowType, (GuildMemberWindowProperties)parameters.properties);
                    break;
                case UINameType.GuildDonateWindow:
                    mainMenuUiManager.OpenPopup(stringWindowType, (GuildDonateWindowProperties)parameters.properties);
                    break;
                case UINameType.GuildBossRankingRewardWindow:
                    mainMenuUiManager.OpenPopup(stringWindowType,(GuildBossRankingRewardWindowProperties)parameters.properties);
                    break;
                case UINameType.CreateGuildWindow:
                    mainMenuUiManager.OpenPopup(stringWindowType, (CreateGuildWindowProperties)parameters.properties);
                    break;
                case UINameType.GuildBuySeatWindow:
                    mainMenuUiManager.OpenPopup(stringWindowType, (GuildBuySeatWindowProperties)parameters.properties);
                    break;
                case UINameType.SellBuyFractionWindow:
                    mainMenuUiManager.OpenPopup(stringWindowType, (GuildSellBuyFractionWindowProperties)parameters.properties);
                    break;
                case UINameType.LevelUpGuildWindow:
                    mainMenuUiManager.OpenPopup(stringWindowType, (LevelUpGuildWindowProperties)parameters.properties);
                    break;
                case UINameType.GuildSettingWindow:
                    mainMenuUiManager.OpenPopup(stringWindowType, (GuildSettingWindowProperties)parameters.properties);
                    break;
                case UINameType.SellSlotGuildWindow:
                    mainMenuUiManager.OpenPopup(stringWindowType, (SellSlotGuildWindowProperties)parameters.properties);
                    break;
                case UINameType.MonsterLeaderboardPopup:
                    mainMenuUiManager.OpenPopup(stringWindowType, (MonsterLeaderboardPopupProperties)parameters.properties);
                    break;
                case UINameType.GuildSeasonWindow:
                    mainMenuUiManager.OpenPopup(stringWindowType, (GuildSeasonWindowProperties)parameters.properties);
                    break;
                

                case UINameType.AdBuffPopup:
                    OpenAdBuffPopup();
                    break;
                case UINameType.MailBoxPopup:
                    OpenMailBox();
                    break;
                
                default:
                    // Types without a case, such as EventLeaderboardRewardPopup posted by
                    // ShowRewardWindow, open as plain popups with whatever properties were sent.
                    mainMenuUiManager.OpenPopup(stringWindowType, parameters.properties);
                    break;
            }
            return;
        }

        switch (parameters.windowType)
        {
            case UINameType.ChapterSelectionWindow:
                OpenChapterSelectionWindow();
                break;
            case UINameType.MainMenuWindow:
                OpenMainMenuWindow();
                break;
            case UINameType.HeroSelectionWindow:
                // Unlike most cases here, these hand the caller's properties on; the adventure
                // window helper below replaces them with a new object.
                OpenHeroSelectionWindow(parameters.properties);
                break;
            case UINameType.HeroMoreDetailWindow:
                OpenHeroMoreDetailWindow(parameters.properties);
                break;

            case UINameType.AdventureWindow:
                OpenAdventureWindow(parameters.properties);
                break;
            case UINameType.AdventureDetailLayout1:
                OpenAdventureLayout1(parameters.properties);
                break;
            case UINameType.AdventureDetailLayout2:
                OpenAdventureLayout2(parameters.properties);
                break;
            case UINameType.StartingFloorSelectionPopup:
                OpenFloorSelectionPopup(parameters.properties);
                break;

            case UINameType.ListHeroWindow:
                // Opens without properties, so any properties on the event are dropped.
                mainMenuUiManager.OpenWindow(UINameType.ListHeroWindow.ToString());
                break;
            case UINameType.EnergyPurchaseWindow:
                OpenEnergyPurchaseWindow();
                break;
            case UINameType.ShopWindow:
                OpenShopWindow(parameters.properties);
                break;
            case UINameType.ShopRazerWindow:
                OpenShopRazorWindow();
                break;

            case UINameType.InventoryWindow:
                OpenInventoryWindow(parameters.properties);
                break;

            case UINameType.RewardHero:
                OpenHeroRewardWindow(parameters.properties);
                break;

            case UINameType.UnlockHero:
                OpenUnlockHeroWindow(parameters.properties);
                break;
            
            case UINameType.ArenaWindow:
                OnOpenArenaWindow();
                break;

            case UINameType.GoldPackPanel:
                OpenGoldPack();
                break;
            
            case UINameType.EquipPackPanel:
                OpenEquipPack();
                break;
            
            case UINameType.Day7PackPanel:
                OpenDay7Pack();
                break;

            case UINameType.GuildWindow:
                OpenGuildWindow();
                break;
            case UINameType.GuildBossWindow:
                // Direct casts: a wrong properties type throws before the window opens.
                mainMenuUiManager.OpenWindow(stringWindowType, (GuildBossWindowProperties)parameters.properties);
                break;
            case UINameType.GuildQuestWindow:
                mainMenuUiManager.OpenWindow(stringWindowType,(GuildQuestWindowProperties)parameters.properties);
                break;
            
            case UINameType.WorldBossWindow:
                OpenWorldBossWindow();
                break;
            
            case UINameType.MonsterDefeatWindow:
                OpenMonsterDefeat();
                break;
            
            default:
                // Uses the enum name as the window id, matching the convention of every other
                // case.
                mainMenuUiManager.OpenWindow(parameters.windowType.ToString(),parameters.properties);
                break;
        }
    }


    /// <summary>
    /// The loading screen is hidden on both the success path and the catch path, so a failed fetch
    /// does not leave it up.
    /// </summary>
    async void OpenAdBuffPopup()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            
            AdBuffPopupProperties properties = new AdBuffPopupProperties();
            // The popup opens only after this fetch completes; a failure skips the popup and
            // reports the exception.
            properties.dailyAddBuffs = await APIManager.Data.DailyAdBuffViewModel.FetchDailyAdBuff();
            mainMenuUiManager.OpenPopup(UINameType.AdBuffPopup.ToString(),properties);
            
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this,ex: e);
        }
    }
    
    #region WorldBoss

    /// <summary>
    /// Opens the world boss window only while a season is open and not about to start, and also
    /// starts the reward chain when the event is about to end.
    /// </summary>
    async void OpenWorldBossWindow()
    {
        try
        {
            WorldBossViewModel viewModel = APIManager.Data.WorldBossViewModel;
            WorldBossSeasonModel season;
            // Season lookup used by every world boss method here: a missing or faulted cached
            // season task triggers a new fetch, after which its result is read; otherwise the
            // cached task is awaited.
            if (viewModel.WorldBossSeasonData == null || viewModel.WorldBossSeasonData.IsFaulted)
            {
                await viewModel.FetchWorldBossSeason();
                season = viewModel.WorldBossSeasonData.Result;
            }
            else
            {
                season = await viewModel.WorldBossSeasonData;
            }

            // Returns without opening anything, and without a message, when the event is about to
            // start or the season is not open.
            if (viewModel.IsEventAboutToStart(season) || !viewModel.IsSeasonOpening(season))
            {
                return;
            }
            
            // Both calls are async void and not awaited, so the window and the reward fetch
            // proceed independently; exceptions they throw after their first await do not reach
            // this catch.
            ShowWorldBossWindow();
            if (viewModel.IsEventAboutToEnd(season))
            {
                ShowWorldBossRewards();
            }
        }
        catch (Exception ex)
        {
            UIPetopiaExtionsion.ShowException(this,ex :ex);
        }
        
    }
    /// <summary>
    /// Resolves the season the same way as OpenWorldBossWindow, then loads the boss list for the
    /// season's code and opens the window with both.
    /// </summary>
    private async void ShowWorldBossWindow()
    {
        WorldBossViewModel viewModel = APIManager.Data.WorldBossViewModel;
        WorldBossSeasonModel season;
        if (viewModel.WorldBossSeasonData == null || viewModel.WorldBossSeasonData.IsFaulted)
        {
            await viewModel.FetchWorldBossSeason();
            season = viewModel.WorldBossSeasonData.Result;
        }
        else
        {
            season = await viewModel.WorldBossSeasonData;
        }
        // The season code from the season model selects which bosses are listed.
        var currentSeasonWorldBossData = await viewModel.GetListWorldBoss(season.season.code);
        
        // open world boss
        WorldBossWindowProperties properties = new WorldBossWindowProperties()
        {
            seasonData = season,
            worldBossDatas = currentSeasonWorldBossData
        };
        mainMenuUiManager.OpenWindow(UINameType.WorldBossWindow.ToString(),properties);
    }

    /// <summary>
    /// Builds a list of boss id and personal reward pairs for current bosses whose reward has
    /// show_claim set. Each boss is requested in turn, so the order follows current_bosses.
    /// </summary>
    async Task<List<KeyValuePair<int,WorldBossPersonalRewardAPIModels.WorldBossPersonalRewardModel>>> GetPersonalWorldBossReward()
    {
        WorldBossViewModel viewModel = APIManager.Data.WorldBossViewModel;
        var rewardData = new List<KeyValuePair<int, WorldBossPersonalRewardAPIModels.WorldBossPersonalRewardModel>>();
        //get remain rewards
        WorldBossSeasonModel season;
        if (viewModel.WorldBossSeasonData == null || viewModel.WorldBossSeasonData.IsFaulted)
        {
            await viewModel.FetchWorldBossSeason();
            season = viewModel.WorldBossSeasonData.Result;
        }
        else
        {
            season = await viewModel.WorldBossSeasonData;
        }
        var currentSeasonWorldBossData = await viewModel.GetListWorldBoss(season.season.code);
        foreach (var boss in currentSeasonWorldBossData.current_bosses)
        {
            // A failing request for one boss is swallowed, so that boss is left out and the
            // remaining bosses are still checked.
            try
            {
                var personalReward = await viewModel.GetPersonalRewardData(boss.id);
                if (personalReward.show_claim)
                {
                    rewardData.Add(new KeyValuePair<int, WorldBossPersonalRewardAPIModels.WorldBossPersonalRewardModel>(boss.id,personalReward));
                }
            }
            catch (Exception)
            {
                //ignored
            }
        }
        return rewardData;
    }
    /// <summary>
    /// Same walk as GetPersonalWorldBossReward, but it calls GetGuildRewardData for each current
    /// boss and keeps the guild rewards that have show_claim set.
    /// </summary>
    async Task<List<KeyValuePair<int,WorldBossGuildRewardAPIModels.WorldBossGuildRewardModel>>> GetGuildWorldBossReward()
    {
        WorldBossViewModel viewModel = APIManager.Data.WorldBossViewModel;
        var rewardData = new List<KeyValuePair<int, WorldBossGuildRewardAPIModels.WorldBossGuildRewardModel>>();
        //get remain rewards
        WorldBossSeasonModel season;
        if (viewModel.WorldBossSeasonData == null || viewModel.WorldBossSeasonData.IsFaulted)
        {
            await viewModel.FetchWorldBossSeason();
            season = viewModel.WorldBossSeasonData.Result;
        }
        else
        {
            season = await viewModel.WorldBossSeasonData;
        }
        var currentSeasonWorldBossData = await viewModel.GetListWorldBoss(season.season.code);
        foreach (var boss in currentSeasonWorldBossData.current_bosses)
        {
            try
            {
                var personalReward = await viewModel.GetGuildRewardData(boss.id);
                if (personalReward.show_claim)
                {
                    rewardData.Add(new KeyValuePair<int, WorldBossGuildRewardAPIModels.WorldBossGuildRewardModel>(boss.id,personalReward));
                }
            }
            catch (Exception)
            {
                //ignored
            }
        }
        return rewardData;
    }
    
    /// <summary>
    /// Collects both reward lists, stores them on the view model and resets the index to 0, so
    /// ShowRewardWindow starts at the first personal reward.
    /// </summary>
    private async void ShowWorldBossRewards()
    {
        WorldBossViewModel viewModel = APIManager.Data.WorldBossViewModel;
        WorldBossSeasonModel season;
        if (viewModel.WorldBossSeasonData == null || viewModel.WorldBossSeasonData.IsFaulted)
        {
            await viewModel.FetchWorldBossSeason();
            season = viewModel.WorldBossSeasonData.Result;
        }
        else
        {
            season = await viewModel.WorldBossSeasonData;
        }
        var currentSeasonWorldBossData = await viewModel.GetListWorldBoss(season.season.code);
        
        // get personal data
        var personalRewards = await GetPersonalWorldBossReward();
        // get guild data;
        var guildRewards = await GetGuildWorldBossReward();
        
        viewModel.PersonalRewards = personalRewards;
        viewModel.GuildRewards = guildRewards;
        viewModel.CurrentSelectRewardIndex = 0;
        ShowRewardWindow();
    }

    /// <summary>
    /// Shows the reward at CurrentSelectRewardIndex from the personal list, or from the guild list
    /// when isShowGuildReward is set. An empty personal list switches to the guild list, and with
    /// both lists empty nothing opens.
    /// </summary>
    void ShowRewardWindow(bool isShowGuildReward = false)
    {
        var viewModel = APIManager.Data.WorldBossViewModel;

        if (!isShowGuildReward && viewModel.PersonalRewards.Count == 0)
        {
            if (viewModel.GuildRewards.Count == 0)
            {
                return;
            }
            isShowGuildReward = true;
        }
        
        int currentBossId;
        int rewardCount = 0;
        WorldBossConfigModel bossConfig = null;
        IEventLeaderboardRewardPopupController reaward = null;
        IEventLeaderboardRewardPopupPropertyData propertyData = null;
        Action callBack = null;
        // Both branches find the boss config in two steps: the current boss whose id matches the
        // reward key, then the entry in all_boss whose id equals that boss's extra_data.boss_id.
        if (isShowGuildReward)
        {
            currentBossId = viewModel.GuildRewards[viewModel.CurrentSelectRewardIndex].Key;
            foreach (var boss in viewModel.ListWorldBosses.current_bosses)
            {
                if (boss.id == currentBossId)
                {
                    foreach (var bossData in viewModel.ListWorldBosses.all_boss)
                    {
                        if (bossData.id == boss.extra_data.boss_id)
                        {
                            bossConfig = bossData;
                            break;
                        }
                    }
                }
            }

            // No matching config means no popup, and the chain stops here.
            if (bossConfig == null)
            {
                return;
            }
            
            // Guild rewards are shown only to the master of the player's guild; other players get
            // nothing, and the chain ends.
            if(!SdkGuildHelper.HasGuild() || !SdkGuildHelper.IsMasterOfGuild(SdkGuildHelper.GetMyGuild().Data._id))     return; 
            // Counts the rewards left including this one; with 3 guild rewards and index 1,
            // remainRewards is 2.
            rewardCount = viewModel.GuildRewards.Count - viewModel.CurrentSelectRewardIndex;
            reaward = new WorldBossEventGuildLeaderboardRewardPopupController();
            propertyData = new WorldBossEventGuildLeaderboardRewardPopupProperties()
            {
                Title = "World Boss/ " + bossConfig.boss_name,
                Subtitle = "Guild Ranking Reward",
                TableTitle = "Leaderboard",
                bossId = currentBossId,
                remainRewards = rewardCount,
                rewardModel = viewModel.GuildRewards[viewModel.CurrentSelectRewardIndex].Value
            };
            // The closure captures this call's boss id, so the claim targets the boss whose reward
            // the popup shows.
            callBack = () => { OnWorldBossGuildRewardClaimed(currentBossId); };
        }

        else
        {   //get boss
            currentBossId = viewModel.PersonalRewards[viewModel.CurrentSelectRewardIndex].Key;
            foreach (var boss in viewModel.ListWorldBosses.current_bosses)
            {
                if (boss.id == currentBossId)
                {
                    foreach (var bossData in viewModel.ListWorldBosses.all_boss)
                    {
                        if (bossData.id == boss.extra_data.boss_id)
                        {
                            bossConfig = bossData;
                            break;
                        }
                    }
                }
            }

            if (bossConfig == null)
            {
                return;
            }
            
            // Remaining count spans both lists for a guild master: with 2 personal rewards, index
            // 0 and 3 guild rewards, remainRewards is 2 + 3 = 5.
            rewardCount = viewModel.PersonalRewards.Count - viewModel.CurrentSelectRewardIndex;
            if (SdkGuildHelper.HasGuild() && SdkGuildHelper.IsMasterOfGuild(SdkGuildHelper.GetMyGuild().Data._id))
            {
                rewardCount += viewModel.GuildRewards.Count;
            }
            reaward = new WorldBossEventPersonalLeaderboardRewardPopupController();
            propertyData = new WorldBossEventPersonalLeaderboardRewardPopupProperties()
            {
                Title = "World Boss/ " + bossConfig.boss_name,
                Subtitle = "Personal Ranking Reward",
                TableTitle = "Leaderboard",
                bossId = currentBossId,
                remainRewards = rewardCount,
                rewardModel = viewModel.PersonalRewards[viewModel.CurrentSelectRewardIndex].Value
            };
            callBack = () => { OnWorldBossPersonalRewardClaimed(currentBossId); };
        }
        
        
        
        EventLeaderboardRewardPopupProperties popupProperties = new EventLeaderboardRewardPopupProperties()
        {
            controller = reaward,
            properties = propertyData,
            onRewardClaimed = callBack
        };
        // isPopup is set so the request takes the popup branch of OpenWindow, where this type
        // falls to the default case.
        OpenWindowEventData openWindowEventData = new OpenWindowEventData(UINameType.EventLeaderboardRewardPopup, popupProperties, false, false)
        {
            isPopup = true
        };
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, openWindowEventData);
    }

    /// <summary>
    /// Claims the guild reward for the boss and then shows its trophies. The reward is read at the
    /// current index, which still points at the claimed reward, since it only advances when the
    /// trophy popup closes.
    /// </summary>
    private async void OnWorldBossGuildRewardClaimed(int bossId)
    {
        var viewModel = APIManager.Data.WorldBossViewModel;
        try
        {
            await viewModel.ClaimGuildReward(bossId);
            var reward = viewModel.GuildRewards[viewModel.CurrentSelectRewardIndex].Value;
            TrophyRewardPopupProperties properties = new TrophyRewardPopupProperties()
            {
                trophy = reward.reward.Trophies,
                OnClose = () =>
                {
                    // Advancing the index on close chains the next guild reward; when the index
                    // reaches the list count, the chain ends.
                    viewModel.CurrentSelectRewardIndex++;
                    if (viewModel.CurrentSelectRewardIndex < viewModel.GuildRewards.Count)
                    {
                        ShowRewardWindow(true);
                    }
                }
            };
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
                new OpenWindowEventData(UINameType.TrophyRewardPopup, properties, false, false));
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }
    /// <summary>
    /// Claims a personal reward, then shows two popups in turn: collected items and equipment, then
    /// trophies. Closing the trophy popup moves to the next personal reward or, after the last one,
    /// hands over to the guild rewards.
    /// </summary>
    private async void OnWorldBossPersonalRewardClaimed(int bossId)
    {
        var viewModel = APIManager.Data.WorldBossViewModel;
        try
        {
            await viewModel.ClaimPersonalReward(bossId);
            var reward = viewModel.PersonalRewards[viewModel.CurrentSelectRewardIndex].Value;
            
            // Item ids are converted to int and paired with counts, and equipment ids with rarity;
            // the third list passed to the popup is empty.
            var items = reward.GetItemRewards().Select(reward => new KeyValuePair<int,int>(Convert.ToInt32(reward.itemId),reward.itemCount)).ToList();
            var equips = reward.GetEquipmentRewards().Select(reward => new KeyValuePair<int,int>(Convert.ToInt32(reward.itemId),reward.rarity)).ToList();
            var datas = new List<int>();
            RewardCollectedPopupProperties properties = new RewardCollectedPopupProperties(items,equips,datas);
            properties.OnClose = () =>
            {
                TrophyRewardPopupProperties trophyPopupProperties = new TrophyRewardPopupProperties()
                {
                    trophy = reward.reward.trophies,
                    OnClose = () =>
                    {
                        viewModel.CurrentSelectRewardIndex++;
                        if (viewModel.CurrentSelectRewardIndex < viewModel.PersonalRewards.Count)
                        {
                            ShowRewardWindow();
                        }
                        else
                        {
                            // Resets the index for the guild list; guild rewards follow only when
                            // there are any and the player is master of their guild.
                            viewModel.CurrentSelectRewardIndex = 0;
                            if (viewModel.CurrentSelectRewardIndex < viewModel.GuildRewards.Count &&
                                SdkGuildHelper.HasGuild() && SdkGuildHelper.IsMasterOfGuild(SdkGuildHelper.GetMyGuild().Data._id))
                            {
                                ShowRewardWindow(true);
                            }
                        }
                    }
                };
                APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.TrophyRewardPopup, trophyPopupProperties, false, false));
            };
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup,properties,false,false));
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }
    #endregion
    
    #region Guild

    /// <summary>
    /// Fetches the player's guild and user info before opening, so GuildWindowProperties reflect
    /// server state.
    /// </summary>
    private async void OpenGuildWindow()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            await SdkGuildHelper.GetMyGuild().Fetch();
            var myData = await  APIManager.Data.VmMyInfo.FetchMyInfo();
            GuildWindowProperties gwp = new GuildWindowProperties()
            {
                isInGuild = SdkGuildHelper.HasGuild(),
                isBanned = myData.user_guild_profile!= null && myData.user_guild_profile.is_banned,
                hasSeatOnSale= (await SdkGuildHelper.GetSellSlotData()) != null
            };
            mainMenuUiManager.OpenWindow(UINameType.GuildWindow.ToString(),gwp);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }

    }

    #endregion

    /// <summary>
    /// Stores the fetched list in the shopData field, then fills either the caller's
    /// ShopWindowProperties or a new one. Properties of another type make the as-cast yield null,
    /// and the next assignment throws into the catch.
    /// </summary>
    async void OpenShopWindow(WindowProperties windowProperties )
    {

        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            shopData = await APIManager.Data.ShopViewModel.FetchShopList();
            var shopItems = shopData.BundleDatas;
            var sectionDatas = shopData.SectionDatas;
            
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            var data = windowProperties == null? new ShopWindowProperties() : windowProperties as ShopWindowProperties;
            data.sectionData = sectionDatas;
            data.shopItems = shopItems;

            // The header bar config of the window open before the shop is captured here; the back
            // action re-posts it so the header returns to that window's look.
            var currentHeaderBarConfig = mainMenuUiManager.GetCurrentOpeningWindow()?.GetProperties() as IHeaderBarAppearanceConfig;
            data.OnBackAction = (() =>
            {
                mainMenuUiManager.CloseWindow(UINameType.ShopWindow.ToString());
                APIEventManager.Dispatcher.PostEvent(EventID.ChangeHeaderBarAppearance, currentHeaderBarConfig);
            });
            
            mainMenuUiManager.OpenWindow(UINameType.ShopWindow.ToString(), data);
            // The visit_shop tracking event is posted only after the window has been asked to
            // open.
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("visit_shop", 0));
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    /// <summary>
    /// Reads shopData without fetching; if no shop list has been fetched yet, the field is null and
    /// this throws, with no catch here.
    /// </summary>
    void OpenShopRazorWindow()
    {
        ShopWindowProperties data = new ShopWindowProperties()
        {
            sectionData = shopData.SectionDatas,
            shopItems = shopData.BundleDatas,
            OnBackAction = (() =>
            {
                mainMenuUiManager.CloseWindow(UINameType.ShopRazerWindow.ToString());
            })
        };

        // The third argument is passed only for this window.
        mainMenuUiManager.OpenWindow(UINameType.ShopRazerWindow.ToString(), data, true);
    }

    /// <summary>
    /// The loading screen wraps a synchronous open; the as-cast passes null if the properties are
    /// of another type.
    /// </summary>
    async void OpenUserProfile(WindowProperties windowProperties)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            mainMenuUiManager.OpenWindow(UINameType.OtherUserProfilePopup.ToString(), windowProperties as OtherUserProfilePopupProperties);

            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    async void OpenEnergyPurchaseWindow()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            // This local shadows the shopData field, so the energy window's fetch leaves the field
            // that OpenShopRazorWindow reads unchanged.
            var shopData = await APIManager.Data.ShopViewModel.FetchShopList();

            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            var data = new EnergyPurchaseWindowProperties();

            int energyPackSectionID = 4;         

            // Where is lazy, so the section filter runs each time the window enumerates shopItems,
            // not here.
            data.shopItems = shopData.BundleDatas.Where(data => data.SectionId == energyPackSectionID);
            
            mainMenuUiManager.OpenWindow(UINameType.EnergyPurchaseWindow.ToString(), data);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    /// <summary>
    /// Starts loading the gameplay scene with its loading screen shown and left up for the next
    /// scene to hide. Mode-specific tracking events are posted after the load request is made.
    /// </summary>
    void OnPlayGame(object obj)
    {
        PlayGameEventData data = (PlayGameEventData)obj;
        Helper.Singleton.Singleton<GameSceneManager>.Instance.LoadScene(new CombatSystem.Content.SceneLoadParameters()
        {
            SceneType = data.gameplayScene,
            ShowLoadingScreen = true,
            AutoHideLoadingScreen = false,
        });

        // Modes other than Campaign and Adventure post no tracking event.
        switch (data.mode)
        {
            case GameplayModes.Campaign:
                APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("all_begin_dungeon", 0));
                APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("first_begin_dungeon", 0));
                break;
            case GameplayModes.Adventure:
                APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("all_begin_adventure_mode", 0));
                APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("first_begin_adventure_mode", 0));
                break;
        }
        
        // Not awaited: the refresh runs in the background and its result and any failure are not
        // observed here.
        APIManager.Data.VmMyInfo.FetchMyInfo();
    }

    /// <summary>
    /// Both dungeon fetches finish before the chapter window opens with default properties.
    /// </summary>
    async void OpenChapterSelectionWindow()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            //Fetch data
            await APIManager.Data.GameViewModel.FetchAllDungeon();
            await APIManager.Data.GameViewModel.FetchDungeonUserData();

            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            ChapterSelectionWindowProperties properties = new ChapterSelectionWindowProperties();

            mainMenuUiManager.OpenWindow(UINameType.ChapterSelectionWindow.ToString(), properties);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    /// <summary>
    /// Ignores the event payload and opens the hero window for the hero currently selected in
    /// VmListHero.
    /// </summary>
    void OpenHeroSelectionFromGamePlay(object obj)
    {
        HeroSelectionWindowProperties windowProperties = new HeroSelectionWindowProperties();
        windowProperties.vmHeroInfo = APIManager.Data.VmListHero.SelectedHero;
        mainMenuUiManager.OpenWindow(UINameType.HeroSelectionWindow.ToString(), windowProperties);
    }

    async void OpenHeroSelectionWindow(WindowProperties properties)
    {
        try
        {
            // A null argument gets fresh properties; an argument of another type becomes null
            // through the as-cast.
            HeroSelectionWindowProperties parameters = properties == null ? new HeroSelectionWindowProperties() : properties as HeroSelectionWindowProperties;
            mainMenuUiManager.OpenWindow(UINameType.HeroSelectionWindow.ToString(), parameters);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }
    void OpenMailBox()
    {
        MailBoxPopupProperties parameters = new MailBoxPopupProperties();
        mainMenuUiManager.OpenPopup(UINameType.MailBoxPopup.ToString(), parameters);
    }

    void OpenSettingWindow()
    {
        UIPetopiaExtionsion.ShowPopup(this, UINameType.SettingWindow);
    }

    void OnOpenPvpWindow()
    {
    }

    void OnEventsWindow()
    {
    }

    async void OpenMainMenuWindow()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            //Fetch data
            await APIManager.Data.GameViewModel.FetchDungeonUserData();
            await APIManager.Data.EventViewModel.GetAllEvent();

            var eventPage = APIManager.Data.EventViewModel;
            var offEvent = eventPage.GetEventShowDefault();
            if (offEvent != null)
            {
                if (offEvent.EventType == BaseEventViewModel.RacingEventType)
                    await APIManager.Data.EventViewModel.GetEventLeaderboard(APIGame.RaceEvent);

                else if (offEvent.EventType == BaseEventViewModel.SurvivalEventType)
                    await APIManager.Data.EventViewModel.GetEventLeaderboard(APIGame.SurvivalEvent);
            }

            await APIManager.Data.OnlineGiftViewModel.GetOnlineGiftData();

            var daylyRewards = await APIManager.Data.DailyRewardViewModel.GetDailyRewardData();
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            MainMenuWindowProperties properties = new MainMenuWindowProperties(daylyRewards.beginner_rewards.Count > 0, OnOpenDailyLogin);
            mainMenuUiManager.OpenMainMenuWindow(properties);
            FirebaseServiceRemoteConfig.Fetch((bool status) =>
            {
                if (!APIManager.Config.ignoreMaintain && DevelopObjectManager.CheckForMaintainMode()) return;
                DevelopObjectManager.CheckForUpdate();
            });
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    /// <summary>
    /// An iterator: the five records are generated on each enumeration, with random reward item,
    /// count and progress. Process uses the integer Random.Range, whose upper bound is exclusive; a
    /// hard point of 3 gives Range(0, 2), so 0 or 1, and a hard point of 1 gives Range(0, 0), which
    /// returns 0. RewardItemCount falls in 0 to 99.
    /// </summary>
    IEnumerable<IQuestItemData> GetQuestItemData()
    {
        string[] questNames = new string[]
        {
            "Death 3 times",
            "Shoot 5 hits",
            "Win a campaign",
            "Buy an item in shop",
            "Level up a hero"
        };

        int[] hardPoints = new int[]
        {
            3, 5, 1, 1, 1
        };

        int[] rewardItems = new int[]
        {
            401002, 402001, 401001
        };

        for (int i = 0; i < 5; i++)
        {
            yield return new QuestRecordData()
            {
                Name = questNames[i],
                Status = QuestStatus.Opened,
                RewardItem = rewardItems[UnityEngine.Random.Range(0, rewardItems.Length)],
                RewardItemCount = UnityEngine.Random.Range(0, 100),
                HardPoint = hardPoints[i],
                Process = UnityEngine.Random.Range(0, hardPoints[i] - 1)
            };
        }


    }
    /// <summary>
    /// Beginner rewards take priority; the daily list is used only once the beginner list is empty.
    /// </summary>
    IEnumerable<DayRewardData> GetDailyLoginData(DailyRewardData dailyReward)
    {
        if (dailyReward.beginner_rewards.Count > 0)
            return dailyReward.beginner_rewards;
        else return dailyReward.daily_rewards;
    }

    /// <summary>
    /// Fetches quest user data and time left, then daily reward data, and opens the quest popup
    /// with both login data and the quest item source.
    /// </summary>
    async void OpenQuestWindow()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);

            await APIManager.Data.QuestViewModel.GetDailyQuestUserData();
            await APIManager.Data.QuestViewModel.GetDailyQuestUserTimeleft();

            var dailyLoginData = await APIManager.Data.DailyRewardViewModel.GetDailyRewardData();

            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            QuestWindowProperties properties = new QuestWindowProperties()
            {
                dailyLoginData = GetDailyLoginData(dailyLoginData),
                getQuestItemDatas = GetQuestItemData,
                currentDayInWeek = (int)dailyLoginData.now.ToDateTime().DayOfWeek,
            };
            mainMenuUiManager.OpenPopup(UINameType.QuestWindow.ToString(), properties);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }
    
    /// <summary>
    /// Public because the main menu window receives it as its daily login callback in
    /// OpenMainMenuWindow.
    /// </summary>
    public async void OnOpenDailyLogin()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            var dailyLoginData = await APIManager.Data.DailyRewardViewModel.GetDailyRewardData();

            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            DailyLoginPopupProperties properties = new DailyLoginPopupProperties()
            {
                dailyLoginData = GetDailyLoginData(dailyLoginData)
            };
            mainMenuUiManager.OpenPopup(UINameType.DailyLoginPopup.ToString(), properties);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    /// <summary>
    /// Fetches online gift data and hands it to the lucky spins popup.
    /// </summary>
    async void OpenLuckySpinsWindow()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            var onlineGiftData = await APIManager.Data.OnlineGiftViewModel.GetOnlineGiftData();

            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            SpinOnlineGiftWindowProperties properties = new SpinOnlineGiftWindowProperties()
            {
                onlineGiftData = onlineGiftData
            };
            mainMenuUiManager.OpenPopup(UINameType.LuckySpinsWindow.ToString(), properties);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    void OnOpenArenaWindow()
    {

    }

    /// <summary>
    /// The shop fetch is awaited only for its side effects; the popup opens with null properties.
    /// </summary>
    async void OpenSpecialOffer()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            await APIManager.Data.ShopViewModel.FetchShopList();

            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            mainMenuUiManager.OpenPopup(UINameType.SpecialOfferWindow.ToString(), null);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    /// <summary>
    /// Refreshes the monster defeat list before the window opens without properties.
    /// </summary>
    async void OpenMonsterDefeat()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);

            await APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat.Fetch();

            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            mainMenuUiManager.OpenWindow(UINameType.MonsterDefeatWindow.ToString());
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    /// <summary>
    /// Refreshes the shop list, then opens the panel without properties; the equip and day 7 pack
    /// methods below follow the same steps.
    /// </summary>
    async void OpenGoldPack()
    {
        try
        {
            var shopViewModel = APIManager.Data.ShopViewModel;

            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            await APIManager.Data.ShopViewModel.FetchShopList();


            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            mainMenuUiManager.OpenWindow(UINameType.GoldPackPanel.ToString());
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }
    async void OpenEquipPack()
    {
        try
        {
            var shopViewModel = APIManager.Data.ShopViewModel;

            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            await APIManager.Data.ShopViewModel.FetchShopList();


            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            mainMenuUiManager.OpenWindow(UINameType.EquipPackPanel.ToString());
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }
    async void OpenDay7Pack()
    {
        try
        {
            var shopViewModel = APIManager.Data.ShopViewModel;

            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            await APIManager.Data.ShopViewModel.FetchShopList();


            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            mainMenuUiManager.OpenWindow(UINameType.Day7PackPanel.ToString());
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    /// <summary>
    /// The as-cast passes null when the properties are not HeroSelectionWindowProperties.
    /// </summary>
    void OpenHeroMoreDetailWindow(WindowProperties properties)
    {
        mainMenuUiManager.OpenWindow(UINameType.HeroMoreDetailWindow.ToString(), properties as HeroSelectionWindowProperties);
    }
    async void OpenAdventureWindow(WindowProperties properties)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);

            await APIManager.Data.GameViewModel.FetchAllDungeon();

            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            // The argument is overwritten, so properties from the event are never used for this
            // window.
            properties = new AdventureWindowProperties();
            mainMenuUiManager.OpenWindow(UINameType.AdventureWindow.ToString(), properties);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }
    /// <summary>
    /// Passes the caller's properties through unchanged, as do the other layout and floor selection
    /// helpers.
    /// </summary>
    void OpenAdventureLayout1(WindowProperties properties)
    {
        mainMenuUiManager.OpenWindow(UINameType.AdventureDetailLayout1.ToString(), properties);
    }
    void OpenAdventureLayout2(WindowProperties properties)
    {
        mainMenuUiManager.OpenWindow(UINameType.AdventureDetailLayout2.ToString(), properties);
    }

    void OpenFloorSelectionPopup(WindowProperties properties)
    {
        mainMenuUiManager.OpenWindow(UINameType.StartingFloorSelectionPopup.ToString(), properties);
    }


    /// <summary>
    /// Passes 0 and 50 to the equipment fetch, then refreshes user info. The window opens before
    /// the loading screen is hidden.
    /// </summary>
    async void OpenInventoryWindow(WindowProperties properties)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            await APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50);

            await APIManager.Data.VmMyInfo.FetchMyInfo();
            mainMenuUiManager.OpenWindow(UINameType.InventoryWindow.ToString(), properties);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            UIPetopiaExtionsion.ShowException(this,ex :e);
        }
    }

    /// <summary>
    /// Opens the reward hero window with the event's properties unchanged; the unlock hero helper
    /// below does the same for its window.
    /// </summary>
    void OpenHeroRewardWindow(WindowProperties properties)
    {
        mainMenuUiManager.OpenWindow(UINameType.RewardHero.ToString(), properties);
    }

    void OpenUnlockHeroWindow(WindowProperties properties)
    {
        mainMenuUiManager.OpenWindow(UINameType.UnlockHero.ToString(), properties);
    }

    #endregion
}
