/*
 * The main menu hub screen, rebuilt by LoadData each time its properties are set. LoadData first
 * hides the feature-gated buttons, then turns them back on from remote feature config and the
 * user's id and environment. It then sets the visibility of the event, pack, spin, world-boss and
 * shop panels, and starts a tutorial step or, when none starts, opens the featured event and any
 * pending monster-defeat reward on its own. Button clicks open screens in three ways:
 * ShowWindow/ShowPopup, posted OpenWindow events, or signals. The feature config in _feaConfig is
 * shared state read by many of these methods, and listeners added in AddListeners are paired with
 * removals in RemoveListeners.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Doozy.Runtime.UIManager.Containers;
using deVoid.UIFramework;
using TMPro;
using Mirai.Utilities;
using CombatSystem.Core;
using Doozy.Runtime.Signals;
using ThirdPartyServices.Firebase;
using UnityEngine.Events;
using static Root.UIRootPetopia;
using static APIGame;
using static SoundDefine;

public class MainMenuWindow : BaseMainMenuWindow<MainMenuWindowProperties> {
    /// <summary>
    /// Static, so every instance shares it and it keeps its value across reopenings of the window;
    /// while true, ShowRacingWhenActive returns before it would open the racing popup.
    /// </summary>
    public static bool racingShowed = false;
    /// <summary>
    /// Static flag for the survival event; while true, ShowSurvivalWhenActive returns at its first
    /// check.
    /// </summary>
    public static bool survivalShowed = false;

    [Header("Components")]
    [SerializeField]
    private Image imageBackground;
    [SerializeField]
    private TMP_Text txtUserName;
    [SerializeField]
    private Image imgAvatar;
    [SerializeField]
    private Button buttonAdventure;
    [SerializeField]
    private Button buttonPvp;
    [SerializeField]
    private Button buttonCampaign;
    [SerializeField]
    private Button buttonOpenGuild;
    [SerializeField]
    private Button buttonReferral;
    [SerializeField]
    private Button buttonMissions;
    [SerializeField]
    private Button buttonDailyLogin;
    [SerializeField]
    private Button buttonLeaderboard;
    [SerializeField]
    private Button buttonShop;
    [SerializeField]
    private Button buttonRenting;
    [SerializeField]
    private Button buttonHeroes;
    [SerializeField]
    private Button buttonSkills;
    [SerializeField]
    private Button buttonInventory;
    [SerializeField]
    private Button buttonUserInfo;
    [SerializeField]
    private Button buttonLuckySpins;
    [SerializeField]
    private Button buttonRacingEvent;
    [SerializeField]
    private Button buttonChangeHero;
    [SerializeField]
    private Button buttonSpecialOffer;
    [SerializeField]
    private Button buttonMonsterDefeat;
    [SerializeField]
    private Button buttonGoldPack;
    [SerializeField]
    private Button buttonEquipPack;
    [SerializeField]
    private Button buttonDay7Pack;
    [SerializeField]
    private Button buttonSurvival;
    [SerializeField]
    private WorldBossButton buttonWorldBoss;
    [SerializeField]
    private Button buttonAdBuff;
    /// <summary>
    /// Passed together with disableMat to each event button helper when it is built in
    /// ActiveEventRacingButton and ActiveSurvivalButton.
    /// </summary>
    [SerializeField]
    private Material normalMat;
    [SerializeField]
    private Material disableMat;
    [SerializeField] TMP_Text waitEventTxt;
    [SerializeField] CurrentAdBuffHolder adBuffHolder;


    [Header("Panel & Component")]
    [SerializeField]
    private PanelUserProfiler panelUserInfo;
    [SerializeField]
    PanelMysticalShop panelMysticalShop;
    [SerializeField]
    PanelLunarEventShop panelLunarEventShop;
    [SerializeField]
    PanelLunarDailyCheckIn panelLunarCheckIn;
    [SerializeField]
    ButtonGuildSeason panelGuildSeason;

    /// <summary>
    /// Shown or hidden by CheckFeature from the matching flag of the environment feature config;
    /// left unchanged when no config is returned.
    /// </summary>
    [SerializeField]
    GameObject reneverseAd;


    [Header("Notify icon")]
    [SerializeField]
    private GameObject notifyDailyLogin;

    [Header("Notify icon")]
    [SerializeField]
    private GameObject notifyQuest;

    [Header("Notify icon")]
    [SerializeField]
    private GameObject notifyMonsterDefeat;

    [Header("Notify icon")]
    [SerializeField]
    private GameObject notifyRacingEvent;


    /// <summary>
    /// Buttons found under this window, filled in Awake or on first use by
    /// AddBtnsListener/RemoveBtnsListener, and never refreshed after that. It also holds the
    /// buttons wired one by one, so a broadcast listener runs alongside their own handlers.
    /// </summary>
    private Button[] btns;
    /// <summary>
    /// Set by TutStart; LoadData reads it right after, so the event and reward popups stay shut
    /// while a tutorial step runs.
    /// </summary>
    bool isShowTut = false;

    /// <summary>
    /// Environment feature flags, reloaded by CheckFeature on every LoadData and possibly null.
    /// Readers differ on null: comparisons against false (guild season, monster defeat) let a null
    /// flag through, comparisons against true (shops, check-in) treat it as off.
    /// </summary>
    RemoteConfigFeatureByEnvModel _feaConfig;

    /// <summary>
    /// A new helper is built on each LoadData; OnDestroy passes destruction on to whichever helper
    /// is current.
    /// </summary>
    EventButton _racingEventButton;

    EventButton _survivalEventButton;
    /// <summary>
    /// Becomes true once a monster-defeat reward popup is posted, and goes back to false in Start.
    /// </summary>
    bool _isShowResultMonsterDefeat = false;

    /// <summary>
    /// Expression-bodied, so each access reads the current APIManager.Data; the += in AddListeners
    /// and the -= in RemoveListeners must reach the same object for the handler to be removed.
    /// </summary>
    MyInfoViewModel VmMyInfo => APIManager.Data.VmMyInfo;
    QuestViewModel QuestViewModel => APIManager.Data.QuestViewModel;
    ViewModelFetch<List<GuildSeasonDataModel>> VmListGuildSeason => APIManager.Data.VmListGuildSeason;

    /// <summary>
    /// Read-only access to three serialized buttons for outside code.
    /// </summary>
    public Button btnHeroes => buttonHeroes;
    public Button btnAdventure => buttonAdventure;
    public Button btnCampaign => buttonCampaign;

    protected override void Awake() {
        // The background sprite comes from the app theme asset and is set before the base Awake
        // runs.
        imageBackground.sprite = SingletonScriptableObject<AppThemeConfig>.GetInstance().mainmenuBackground;
        base.Awake();
        // GetComponentsInChildren with no argument skips inactive objects, so a button that is
        // inactive at Awake is left out of btns.
        btns = GetComponentsInChildren<Button>();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Null-conditional because the helpers exist only after the first LoadData.
        _racingEventButton?.OnDestroy();
        _survivalEventButton?.OnDestroy();
    }

    private void Start() {
        _isShowResultMonsterDefeat = false;
    }

    protected override void OnPropertiesSet() {
        base.OnPropertiesSet();
    }

    /// <summary>
    /// Each time properties are set, the whole menu state is reloaded.
    /// </summary>
    protected override void OnSetProperties(MainMenuWindowProperties props) {
        LoadData();
    }
    /// <summary>
    /// Order matters: ClearCoreFeature hides gated buttons so that CheckFeature re-enables only
    /// what the config allows. The auto-open methods check activeInHierarchy, so the Active* calls
    /// must run before them.
    /// </summary>
    void LoadData() {
        LoadAdBuffData();

        ClearCoreFeature();
        CheckFeature();
        // Closes the profile panel so it does not stay open from an earlier visit.
        panelUserInfo.Close();

        UpdateUI();
        ActiveEventRacingButton();
        ActiveMonsterDefeatButton();
        ActiveSpecialOfferButton();
        ActiveGoldPackButton();
        ActiveEquipPackButton();
        ActiveDay7PackButton();
        ActiveSpinButton();
        ActiveWorldBossButton();
        ActiveSurvivalButton();
        ActiveMysticalShop();
        ActiveLunarEventShop();
        ActiveLunarCheckIn();
        // Must come before the check below, because it sets isShowTut.
        TutStart();
        if (!isShowTut) {
            var eventVM = APIManager.Data.EventViewModel;
            // Picks the one featured event. Its EventType decides between racing and survival;
            // when it is null no event opens, but the reward check below still runs.
            var hot = eventVM.GetEventShowDefault();
            if (hot != null) {
                if (hot.EventType == BaseEventViewModel.RacingEventType) {
                    ShowRacingWhenActive();
                }
                else if (hot.EventType == BaseEventViewModel.SurvivalEventType) {
                    ShowSurvivalWhenActive();
                }
            }
            ShowMonsterDefeatResult();
        }
        // Async void, so LoadData goes on while the quest data is still loading.
        SetQuestNotify();
        SetMonsterDefeatNotify();
        // Binds the guild season list; UI_Close removes the binding with UnBind(this).
        CheckEventFeature();
    }

    /// <summary>
    /// Only hides the ad buff button; it contains no await, so the whole body runs at once.
    /// </summary>
    async void LoadAdBuffData() {
        buttonAdBuff.gameObject.SetActive(false);
    }

    /// <summary>
    /// Removes the guild season binding and closes the three shop and check-in panels before the
    /// base close runs.
    /// </summary>
    public override void UI_Close() {
        VmListGuildSeason.UnBind(this);
        panelMysticalShop.Close();
        panelLunarEventShop.Close();
        panelLunarCheckIn.Close();

        base.UI_Close();
    }

    /// <summary>
    /// Buttons reached with ?. may be left empty in the inspector. Guild, referral, leaderboard,
    /// monster defeat, world boss and ad buff are used without it, so they must be assigned.
    /// </summary>
    protected override void AddListeners() {
        base.AddListeners();
        buttonAdventure?.onClick.AddListener(OnAdventureClicked);
        buttonPvp?.onClick.AddListener(OnPvpClicked);
        buttonCampaign?.onClick.AddListener(OnCampaignClicked);
        buttonOpenGuild.onClick.AddListener(OnOpenGuild);
        buttonReferral.onClick.AddListener(OnOpenReferral);
        buttonLeaderboard.onClick.AddListener(OnOpenLeaderboard);
        buttonMonsterDefeat.onClick.AddListener(OnOpenMonsterDefeat);


        buttonDailyLogin?.onClick.AddListener(OnDailyLoginClicked);
        buttonShop?.onClick.AddListener(OnShopClicked);
        buttonRenting?.onClick.AddListener(OnRentingClicked);
        buttonHeroes?.onClick.AddListener(OnHeroesClicked);
        buttonSkills?.onClick.AddListener(OnSkillsClicked);
        buttonInventory?.onClick.AddListener(OnInventoryClicked);
        buttonUserInfo?.onClick.AddListener(OnUserInfoClicked);
        buttonMissions?.onClick.AddListener(OnMissionsClicked);
        buttonLuckySpins?.onClick.AddListener(OnLuckySpinsClicked);
        buttonRacingEvent?.onClick.AddListener(OnRacingEventClicked);
        buttonChangeHero?.onClick.AddListener(OnChangeHeroClicked);
        buttonSpecialOffer?.onClick.AddListener(OnSpecicalOfferClicked);
        buttonGoldPack?.onClick.AddListener(OnGoldPackClicked);
        buttonEquipPack?.onClick.AddListener(EquipPackClicked);
        buttonDay7Pack?.onClick.AddListener(Day7PackClicked);
        buttonWorldBoss.onClick.AddListener(OnWorldBossClicked);
        buttonSurvival?.onClick.AddListener(OnSurvivalClickedAsync);
        buttonAdBuff.onClick.AddListener(OnAddBuffClicked);

        // Both view models report to the same handler, so a quest property change also re-runs
        // guild gating and UpdateUI.
        VmMyInfo.PropertyChanged += OnMyInfoPropertyChanged;
        QuestViewModel.PropertyChanged += OnMyInfoPropertyChanged;
        InTransitionFinished += OnFadeInFinished;
        OutTransitionFinished += OnFadeOutFinished;
        // Plain assignment, so there is only one callback at a time; RemoveListeners sets it back
        // to null.
        buttonWorldBoss.onWorldBossOpen = OnWorldBossOpened;
    }

    protected override void RemoveListeners() {
        base.RemoveListeners();
        buttonLeaderboard.onClick.RemoveListener(OnOpenLeaderboard);
        buttonAdventure?.onClick.RemoveListener(OnAdventureClicked);
        buttonPvp?.onClick.RemoveListener(OnPvpClicked);
        buttonCampaign?.onClick.RemoveListener(OnCampaignClicked);
        buttonOpenGuild.onClick.RemoveListener(OnOpenGuild);
        buttonReferral.onClick.RemoveListener(OnOpenReferral);


        buttonDailyLogin?.onClick.RemoveListener(OnDailyLoginClicked);
        buttonMonsterDefeat.onClick.RemoveListener(OnOpenMonsterDefeat);
        buttonShop?.onClick.RemoveListener(OnShopClicked);
        buttonRenting?.onClick.RemoveListener(OnRentingClicked);
        buttonHeroes?.onClick.RemoveListener(OnHeroesClicked);
        buttonSkills?.onClick.RemoveListener(OnSkillsClicked);
        buttonInventory?.onClick.RemoveListener(OnInventoryClicked);
        buttonUserInfo?.onClick.RemoveListener(OnUserInfoClicked);
        buttonMissions?.onClick.RemoveListener(OnMissionsClicked);
        buttonLuckySpins?.onClick.RemoveListener(OnLuckySpinsClicked);
        buttonRacingEvent?.onClick.RemoveListener(OnRacingEventClicked);
        buttonChangeHero?.onClick.RemoveListener(OnChangeHeroClicked);
        buttonSpecialOffer?.onClick.RemoveListener(OnSpecicalOfferClicked);
        buttonGoldPack?.onClick.RemoveListener(OnGoldPackClicked);
        buttonEquipPack?.onClick.RemoveListener(EquipPackClicked);
        buttonDay7Pack?.onClick.RemoveListener(Day7PackClicked);
        buttonWorldBoss.onClick.RemoveListener(OnWorldBossClicked);
        buttonAdBuff.onClick.RemoveListener(OnAddBuffClicked);

        VmMyInfo.PropertyChanged -= OnMyInfoPropertyChanged;
        QuestViewModel.PropertyChanged -= OnMyInfoPropertyChanged;
        InTransitionFinished -= OnFadeInFinished;
        OutTransitionFinished -= OnFadeOutFinished;
        buttonWorldBoss.onWorldBossOpen = null;
    }

    /// <summary>
    /// Resets the gated buttons to hidden before CheckFeature and the Active* methods decide which
    /// to show.
    /// </summary>
    private void ClearCoreFeature() {
        TurnOnFea(false);
        buttonRacingEvent.gameObject.SetActive(false);
        buttonMonsterDefeat.gameObject.SetActive(false);
        buttonReferral.gameObject.SetActive(false);
    }

    /// <summary>
    /// Switches three together: the guild season container (the panel's parent), guild and
    /// leaderboard. Referral and monster defeat are not touched.
    /// </summary>
    private void TurnOnFea(bool isOn) {
        panelGuildSeason.transform.parent.gameObject.SetActive(isOn);
        buttonOpenGuild.gameObject.SetActive(isOn);
        buttonLeaderboard.gameObject.SetActive(isOn);
    }

    private void CheckEventFeature() {
        // Runs the callback when the list's Value changes; the binding is keyed on this so
        // UnBind(this) can find it.
        VmListGuildSeason.Bind(this, nameof(VmListGuildSeason.Value), () => {
            // Only an explicit false skips the update; a null config or flag lets it continue.
            if (_feaConfig?.guildSeasonStatus == false) { return; }
            // On a null list, Count > 0 lifts to null and the result is false. Examples: null or
            // empty hides the container; 2 seasons shows it, and only the first is used.
            panelGuildSeason.transform.parent.gameObject.SetActive(VmListGuildSeason.Value?.Count > 0);
            if (VmListGuildSeason.Value == null || VmListGuildSeason.Value.Count <= 0) {
                panelGuildSeason.ClearSeason();
                return;
            }
            // Only index 0 is shown. Forget lets the season check run without this callback
            // waiting for it.
            var seasonModel = VmListGuildSeason.Value[0];
            panelGuildSeason.CheckSeason(seasonModel).Forget();
        });
    }

    private void OnOpenGuild() {
        this.ShowWindow(UINameType.GuildWindow);
    }

    private void OnOpenReferral() {
        // haveAssetAdress is true when the profile or its address is null or empty.
        var profile = SdkGuildHelper.GetUserGasofiProfile();
        var haveAssetAdress = string.IsNullOrEmpty(profile?.address);
        // The non-short-circuit | evaluates both sides; if either the id or the address is
        // missing, the prompt appears instead of the referral popup.
        if (string.IsNullOrEmpty(VmMyInfo.MyInfo.mirai_id) | haveAssetAdress) {
            // The confirm action is OnUserInfoClicked, so accepting opens the profile panel.
            this.ShowConfirm("Please connect your Mirai Wallet and Mirai ID to using this feature", "", OnUserInfoClicked, true, true, null, "Connect", "Cancel");
            return;
        }
        this.ShowPopup(UINameType.ReferralProgramWindow);
    }

    private void OnOpenLeaderboard() {
        this.ShowWindow(UINameType.PersonalLeaderboardWindow);
    }

    private void OnOpenMonsterDefeat() {
        this.ShowWindow(UINameType.MonsterDefeatWindow);
    }

    /// <summary>
    /// Paired with OnFadeOutFinished: the review handler is on only while the window has faded in.
    /// </summary>
    void OnFadeInFinished(IUIScreenController controller) {
        MainMenuReviewHandler.Activate();
    }

    void OnFadeOutFinished(IUIScreenController controller) {
        MainMenuReviewHandler.Disable();
    }

    /// <summary>
    /// The dot lights only if some beginner reward is claimable and not yet claimed. Example:
    /// [claimed, can_claim and not claimed] lights it; an empty list leaves it hidden.
    /// </summary>
    void SetDailyLoginNotify() {
        // Called only from UpdateUI when beginner rewards are enabled; dailyRewardData is used
        // without a null check.
        var dailyRewardData = APIManager.Data.DailyRewardViewModel.dailyRewardData;
        notifyDailyLogin.SetActive(false);
        if (dailyRewardData.beginner_rewards.Count > 0) {
            var buf = false;
            foreach (var dayReward in dailyRewardData.beginner_rewards) {
                if (dayReward.can_claim && !dayReward.claimed) {
                    buf = true;
                    break;
                }
            }
            notifyDailyLogin.SetActive(buf);
        }
    }

    /// <summary>
    /// Fetches fresh daily quest data first. A quest counts as ready when it is unclaimed and
    /// processed reaches the quantity from DicDailyQuestDatas, and every user quest id must be a
    /// key in that dictionary.
    /// </summary>
    async void SetQuestNotify() {
        await APIManager.Data.QuestViewModel.GetDailyQuestUserData();
        var dailyQuestUserDatas = QuestViewModel.DailyQuestUserDatas;
        var dicDailyQuestDatas = QuestViewModel.DicDailyQuestDatas;
        var isActive = false;
        foreach (var handler in dailyQuestUserDatas) {
            if (handler.claimed) { continue; }
            var dailyQuestData = dicDailyQuestDatas[handler.id];
            // Example: processed 3 with quantity 3 means ready, so the dot lights and achievements
            // are not fetched.
            if (handler.processed >= dailyQuestData.quantity) {
                isActive = true;
                break;
            }
        }
        // Achievements are fetched only when no daily quest is ready.
        if (!isActive) {
            var achievements = await APIManager.Data.QuestViewModel.GetAchievement();
            foreach (var handler in achievements) {
                if (handler.can_claim && !handler.claimed){
                    isActive = true;
                    break;
                }
            }
        }
        // Unity's overloaded != also treats an icon destroyed during the awaits as null, so it is
        // skipped.
        if (notifyQuest != null) {
            notifyQuest.SetActive(isActive);
        }
    }

    /// <summary>
    /// Only hides the monster-defeat dot.
    /// </summary>
    async void SetMonsterDefeatNotify() {
        notifyMonsterDefeat.SetActive(false);
    }

    /// <summary>
    /// If there are beginner rewards, the callback from properties runs (if set); otherwise the
    /// quest window opens.
    /// </summary>
    public void OnDailyLoginClicked() {
        if (APIManager.Data.DailyRewardViewModel.dailyRewardData.beginner_rewards.Count > 0) {
            Properties.onOpenDailyLogin?.Invoke();
            return;
        }

        this.ShowPopup(UINameType.QuestWindow);
    }

    /// <summary>
    /// The loading screen is hidden on both paths, before the popup opens or the error is shown.
    /// </summary>
    async void OnMissionsClicked() {
        try {
            this.ShowApiLoadingScreen();
            await APIManager.Data.QuestViewModel.GetAchievement();
            this.HideApiLoadingScreen();
            this.ShowPopup(UINameType.QuestWindow);
        }
        catch (Exception e) {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    void OnLuckySpinsClicked() {
        this.ShowPopup(UINameType.LuckySpinsWindow);
    }

    /// <summary>
    /// Loads the racing leaderboard (RaceEvent from the static import) before opening the popup, so
    /// the popup has that data when it opens.
    /// </summary>
    async void OnRacingEventClicked() {
        try {
            this.ShowApiLoadingScreen();
            await APIManager.Data.EventViewModel.GetEventLeaderboard(RaceEvent);
            this.HideApiLoadingScreen();
            this.ShowPopup(UINameType.RacingEventPopup);
        }
        catch (Exception e) {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Runs for both view models. haveMirai needs a non-empty id and an environment other than
    /// AlphaTest. Without a config, the three grouped buttons follow haveMirai. With a config and
    /// haveMirai they follow its flags. With a config but no haveMirai they stay as they are.
    /// </summary>
    void OnMyInfoPropertyChanged(object sender, PropertyChangedEventArgs args) {
        if (VmMyInfo?.MyInfo == null) { return; }
        var haveMirai = !string.IsNullOrEmpty(VmMyInfo.MyInfo.mirai_id) && APIManager.Config.Environment != VersionEnvironment.Env.AlphaTest;
        if (_feaConfig == null) {
            TurnOnFea(haveMirai);
        } else if (haveMirai) {
            panelGuildSeason.transform.parent.gameObject.SetActive(_feaConfig.guildSeasonStatus);
            buttonOpenGuild.gameObject.SetActive(_feaConfig.guildStatus);
            buttonLeaderboard.gameObject.SetActive(true);
        }
        UpdateUI();
    }

    /// <summary>
    /// Reads MyInfo.Name directly, so MyInfo must be non-null on the LoadData path.
    /// </summary>
    void UpdateUI() {
        txtUserName.text = VmMyInfo.MyInfo.Name;

        // The daily login button follows the window properties, and its dot is worked out only
        // when the button shows.
        buttonDailyLogin.gameObject.SetActive(Properties.showBeginnerDailyReward);
        if (Properties.showBeginnerDailyReward) {
            SetDailyLoginNotify();
        }

        SetAvatar();
    }

    /// <summary>
    /// Reads CoreFeatureStatus from Firebase Remote Config and narrows it to the current
    /// environment. A null result changes nothing, so buttons hidden by ClearCoreFeature stay
    /// hidden.
    /// </summary>
    private void CheckFeature() {
        var cfs = FirebaseServiceRemoteConfig.Get<RemoteConfigFeatureModel>(RemoteConfigType.CoreFeatureStatus);
        _feaConfig = VersionEnvironment.GetEnvFeatureConfig(cfs);
        if (_feaConfig != null) {
            reneverseAd.SetActive(_feaConfig.reneverseAd);
            // With no id or in AlphaTest, the grouped features stay off; referral and monster
            // defeat stay hidden from ClearCoreFeature.
            if (string.IsNullOrEmpty(VmMyInfo.MyInfo.mirai_id) || APIManager.Config.Environment == VersionEnvironment.Env.AlphaTest) {
                TurnOnFea(false);
            }
            else {
                panelGuildSeason.transform.parent.gameObject.SetActive(_feaConfig.guildSeasonStatus);
                buttonOpenGuild.gameObject.SetActive(_feaConfig.guildStatus);
                buttonReferral.gameObject.SetActive(_feaConfig.referralStatus);
                buttonLeaderboard.gameObject.SetActive(true);
                buttonMonsterDefeat.gameObject.SetActive(_feaConfig.monsterDefeatStatus);
            }
        }
    }

    private void SetAvatar() {
        // Looks up the character for the avatar code; if none is found the current image stays.
        ICharacterData characterDatas = DataMyInfo.GetCharacterByAvatarID(VmMyInfo.MyInfo.extra_data.avatar_code);
        if (characterDatas != null) { SetIconAsync(characterDatas); }
    }

    /// <summary>
    /// Async void: the sprite is applied only if the load returns one, and when two loads overlap,
    /// the one that finishes last wins.
    /// </summary>
    private async void SetIconAsync(ICharacterData data) {
        Sprite sprite = await GraphicLoader.Instance.LoadSpriteAsync(data.IconPath);
        if (sprite != null) {
            imgAvatar.sprite = sprite;
        }
    }
    void OnAdventureClicked() {
        var unlockedDungeonConditions = APIManager.Data.GameViewModel.unlockedDungeonConditions;
        // Adventure opens only if unlockedDungeonConditions contains 1; otherwise a toast is shown
        // and nothing opens.
        if (!unlockedDungeonConditions.Contains(1)) {
            ToastNew.Show("Pass jungle dungeon to unlock this feature", 1.5f);
            return;
        }
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.AdventureWindow));
    }
    void OnPvpClicked() {
        Signal.Send(StreamId.Window.OpenPvpWindow, SignalDefine.SIGNAL_NAME_OPEN_PVP_WINDOW);
    }

    void OnCampaignClicked() {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.ChapterSelectionWindow));
    }

    public void OnUserInfoClicked() {
        panelUserInfo.Open();
    }
    private void OnShopClicked() {
        this.ShowWindow(UINameType.ShopWindow);
    }

    private void OnRentingClicked() {
        Signal.Send(StreamId.Window.OpenRentingHeroWindow, SignalDefine.SIGNAL_NAME_OPEN_RENTINGHERO_WINDOW);
    }

    /// <summary>
    /// Gated on IsUnlockFeature(5); OnChangeHeroClicked opens the same window with no gate.
    /// </summary>
    public void OnHeroesClicked() {
        if (!UserInventoryManager.Instance.UserData.IsUnlockFeature(5)) {
            ToastNew.Show("Pass jungle dungeon floor to unlock this feature", 1.5f);
            return;
        }
        this.ShowWindow(UINameType.ListHeroWindow);
    }
    private void OnSkillsClicked() {
    }

    private void OnInventoryClicked() {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.InventoryWindow));
    }

    public void OnChangeHeroClicked() {
        this.ShowWindow(UINameType.ListHeroWindow);
    }
    private void OnSpecicalOfferClicked() {
        this.ShowPopup(UINameType.SpecialOfferWindow);
    }

    private void OnGoldPackClicked() {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.GoldPackPanel));
    }

    private void EquipPackClicked() {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.EquipPackPanel));
    }

    private void Day7PackClicked() {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.Day7PackPanel));
    }
    void OnWorldBossClicked() {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.WorldBossWindow));
    }

    void OnAddBuffClicked() {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.AdBuffPopup, isPopup:true));
    }

    async void OnSurvivalClickedAsync() {
        try {
            this.ShowApiLoadingScreen();
            await APIManager.Data.EventViewModel.GetEventLeaderboard(SurvivalEvent);
            this.HideApiLoadingScreen();
            this.ShowPopup(UINameType.SurvivalEventWindow);
        }
        catch (Exception e) {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Adds the same action to every button in btns. Pass the same delegate instance to
    /// RemoveBtnsListener to take it off again.
    /// </summary>
    public void AddBtnsListener(UnityAction action) {
        if (btns == null) {
            btns = GetComponentsInChildren<Button>();
        }
        foreach (var btn in btns) {
            btn.onClick.AddListener(action);
        }
    }
    public void RemoveBtnsListener(UnityAction action) {
        if (btns == null) {
            btns = GetComponentsInChildren<Button>();
        }
        foreach (var btn in btns) {
            btn.onClick.RemoveListener(action);
        }
    }

    /// <summary>
    /// Shown when the list has items and the config flag is not an explicit false. Examples: null
    /// config with 2 items shows it; flag false hides it; a null list gives false.
    /// </summary>
    void ActiveMonsterDefeatButton() {
        var vm = APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat;
        buttonMonsterDefeat.gameObject.SetActive(vm?.Value?.Count > 0 && _feaConfig?.monsterDefeatStatus != false);
    }
    void ActiveEventRacingButton() {
        var eventVM = APIManager.Data.EventViewModel;
        var hotEvent = eventVM.GetRacing();
        // Built from the racing event and both materials; Init sets the button up from that event.
        _racingEventButton = new RacingEventButton(buttonRacingEvent.gameObject, hotEvent, disableMat, normalMat);
        _racingEventButton.Init();
    }

    void ActiveSurvivalButton() {
        var eventVM = APIManager.Data.EventViewModel;
        var hotEvent = eventVM.GetSurvival();
        _survivalEventButton = new SurvivalEventButton(buttonSurvival.gameObject, hotEvent, disableMat, normalMat);
        _survivalEventButton.Init();
    }

    /// <summary>
    /// Opens on its own only when the static flag is false, the button is active in the hierarchy,
    /// and the event is showing but neither waiting nor complete. It then waits 200 ms and runs the
    /// normal click path.
    /// </summary>
    async void ShowRacingWhenActive() {
        if (racingShowed || !buttonRacingEvent.gameObject.activeInHierarchy) { return; }
        var eventVM = APIManager.Data.EventViewModel;
        var hotEvent = eventVM.GetRacing();
        var isShowing = eventVM.IsShowingEvent(hotEvent);
        var isWaiting = eventVM.IsWaitingEvent(hotEvent);
        var isComplete = eventVM.IsCompleteEvent(hotEvent);
        var isAutoOpenNewEvent = false;
        if (isShowing && !isWaiting && !isComplete) {
            isAutoOpenNewEvent = true;
        }

        if (!isAutoOpenNewEvent) { return; }
        await UniTask.Delay((int)(200f * 1));
        OnRacingEventClicked();
    }

    /// <summary>
    /// Finds the first item that has ended, is unclaimed and has extra_data. After 500 ms it posts
    /// one reward popup, then stops, so each call opens at most one popup.
    /// </summary>
    async void ShowMonsterDefeatResult() {
        if (!buttonMonsterDefeat.gameObject.activeInHierarchy) { return; }
        var vm = APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat;
        if (vm.Value == null || vm.Value.Count <= 0) { return; }

        var c = vm.Value.Count;
        for (var i = 0; i < c; i++) {
            var item = vm.Value[i];
            if (!item.is_end || item.claimed || item.extra_data == null) { continue; }
            // The delay happens only once a matching item is found, before the popup is built.
            await UniTask.Delay((int)(500f * 1));
            var controller = new MonsterDefeatEventGuildLeaderboardRewardPopupController();
            var properties = new MonsterDefeatEventGuildLeaderboardRewardPopupProperties() {
                Title = "Monster Defeat",
                Subtitle = "Ranking Reward",
                TableTitle = "Leaderboard",
                data = item
            };
            var popupProperties = new EventLeaderboardRewardPopupProperties();
            popupProperties.controller = controller;
            popupProperties.properties = properties;
            var windowOpenData = new OpenWindowEventData(UINameType.EventLeaderboardRewardPopup, popupProperties);
            windowOpenData.isPopup = true;
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, windowOpenData);
            _isShowResultMonsterDefeat = true;
            // The break keeps later matching items for a later LoadData.
            break;
        }
    }

    async void ShowSurvivalWhenActive() {
        if (survivalShowed || !buttonSurvival.gameObject.activeInHierarchy) { return; }
        var eventVM = APIManager.Data.EventViewModel;
        var hotEvent = eventVM.GetSurvival();
        var isShowing = eventVM.IsShowingEvent(hotEvent);
        var isWaiting = eventVM.IsWaitingEvent(hotEvent);
        var isComplete = eventVM.IsCompleteEvent(hotEvent);
        var isAutoOpenNewEvent = false;
        if (isShowing && !isWaiting && !isComplete) {
            isAutoOpenNewEvent = true;
        }

        if (!isAutoOpenNewEvent) { return; }
        await UniTask.Delay((int)(200f * 1));
        OnSurvivalClickedAsync();
    }

    /// <summary>
    /// The special offer button is always shown.
    /// </summary>
    void ActiveSpecialOfferButton() {
        buttonSpecialOffer.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shown when the gold pack id is in the shop and AllPurchaseCount is below Limit. Examples:
    /// limit 1, count 1 hides it; limit 0 also hides it, since 0 &gt;= 0.
    /// </summary>
    public void ActiveGoldPackButton() {
        var dicShopItemById = APIManager.Data.ShopViewModel.DicShopItemById;
        IShopItemData shopItemData = null;
        var isAvailable = dicShopItemById.ContainsKey(ShopViewModel.goldPack);
        var purchased = false;
        if (isAvailable) {
            shopItemData = dicShopItemById[ShopViewModel.goldPack];
            purchased = shopItemData.AllPurchaseCount >= shopItemData.Limit;
        }
        ActiveGoldPackButton(isAvailable && !purchased);
    }
    public void ActiveGoldPackButton(bool active) {
        buttonGoldPack.gameObject.SetActive(active);
    }

    public void ActiveEquipPackButton() {
        var dicShopItemById = APIManager.Data.ShopViewModel.DicShopItemById;
        IShopItemData shopItemData = null;
        var isAvailable = dicShopItemById.ContainsKey(ShopViewModel.equipPack);
        var purchased = false;
        if (isAvailable) {
            shopItemData = dicShopItemById[ShopViewModel.equipPack];
            purchased = shopItemData.AllPurchaseCount >= shopItemData.Limit;
        }
        ActiveEquipPackButton(isAvailable && !purchased);
    }
    public void ActiveEquipPackButton(bool active) {
        buttonEquipPack.gameObject.SetActive(active);
    }

    public void ActiveDay7PackButton() {
        var isAvailable = APIManager.Data.ShopViewModel.DicShopItemById.ContainsKey(ShopViewModel.day7Pack);
        var purchased = false;
        if (isAvailable) {
            var shopItemData = APIManager.Data.ShopViewModel.DicShopItemById[ShopViewModel.day7Pack];
            // Unlike the gold and equip packs, a Limit of 0 or less counts as no limit, so the
            // button stays visible.
            if (shopItemData.Limit > 0) {
                purchased = shopItemData.AllPurchaseCount >= shopItemData.Limit;
            }
        }
        ActiveDay7PackButton(isAvailable && !purchased);
    }

    /// <summary>
    /// Visibility and Open/Close both follow the flag; a null config hides the panel and closes it.
    /// </summary>
    private void ActiveMysticalShop() {
        panelMysticalShop.gameObject.SetActive(_feaConfig?.mysticalShop == true);
        if (_feaConfig?.mysticalShop == true) {
            panelMysticalShop.Open();
        }
        else {
            panelMysticalShop.Close();
        }
    }

    private void ActiveLunarEventShop() {
        panelLunarEventShop.gameObject.SetActive(_feaConfig?.lunarEventShop == true);
        if (_feaConfig?.lunarEventShop == true) {
            panelLunarEventShop.Open();
        }
        else {
            panelLunarEventShop.Close();
        }
    }
    public void ActiveLunarCheckIn() {
        panelLunarCheckIn.gameObject.SetActive(_feaConfig?.lunarDailyCheckIn == true);
        if (_feaConfig?.lunarDailyCheckIn == true) {
            panelLunarCheckIn.Open();
        }
        else {
            panelLunarCheckIn.Close();
        }
    }
    /// <summary>
    /// Reuses the cached season task unless it is null or faulted, and fetches it again in those
    /// cases. _feaConfig is read without ?., so a null config throws here, lands in the catch and
    /// hides the button.
    /// </summary>
    async void ActiveWorldBossButton() {
        var worldboss = APIManager.Data.WorldBossViewModel;
        try {
            WorldBossSeasonModel worldBossSeasonModel = default;
            if (worldboss.WorldBossSeasonData == null || worldboss.WorldBossSeasonData.IsFaulted) {
                await worldboss.FetchWorldBossSeason();
                worldBossSeasonModel = worldboss.WorldBossSeasonData.Result;
            }
            else {
                worldBossSeasonModel = await worldboss.WorldBossSeasonData;
            }

            // There is no return here, so the opening and flag checks below still run on a null
            // model.
            if (worldBossSeasonModel == null) {
                buttonWorldBoss.gameObject.SetActive(false);
            }

            var isSeasonOpen = worldboss.IsSeasonOpening(worldBossSeasonModel);
            buttonWorldBoss.gameObject.SetActive(_feaConfig.worldBossStatus && isSeasonOpen);

            // Checked in order: started, then about to start, then about to end. The first match
            // sets the status; only the about-to-start case passes true, with the open time.
            if (isSeasonOpen) {
                if (worldboss.IsEventStarted(worldBossSeasonModel)) {
                    buttonWorldBoss.SetStatus(false, worldboss.GetEventDuration(worldBossSeasonModel));
                }
                else if (worldboss.IsEventAboutToStart(worldBossSeasonModel)) {
                    buttonWorldBoss.SetStatus(true, worldboss.GetOpenTime(worldBossSeasonModel));
                }
                else if (worldboss.IsEventAboutToEnd(worldBossSeasonModel)) {
                    buttonWorldBoss.SetStatus(false, worldboss.GetCloseTime(worldBossSeasonModel));
                }
            }
        }
        catch (Exception _) {
            buttonWorldBoss.gameObject.SetActive(false);
            buttonWorldBoss.SetStatus(false, null);
        }
    }

    /// <summary>
    /// The world boss button calls this back, and the season check runs again.
    /// </summary>
    void OnWorldBossOpened() {
        ActiveWorldBossButton();
    }

    public void ActiveDay7PackButton(bool active) {
        buttonDay7Pack.gameObject.SetActive(active);
    }

    /// <summary>
    /// Shown while claimed_count is below max_roll_per_day. Examples: 2 of 3 shows it; 3 of 3 hides
    /// it; null data hides it.
    /// </summary>
    public void ActiveSpinButton() {
        var onlineGiftData = APIManager.Data.OnlineGiftViewModel.onlineGiftData;

        if (onlineGiftData == null) { buttonLuckySpins.gameObject.SetActive(false); return; }

        var buf = onlineGiftData.claimed_count < onlineGiftData.max_roll_per_day;
        buttonLuckySpins.gameObject.SetActive(buf);
    }

    /// <summary>
    /// Goes through tutorials 3, 4 and 5 in order and stops at the first incomplete one. If that
    /// step's feature is not unlocked, it returns with isShowTut false and later steps are not
    /// checked.
    /// </summary>
    void TutStart() {
        isShowTut = false;
        var Ins = TutorialSystem.Instance;
        if (!Ins.IsCompleteTut(E_Tutorial.Tutorial3)) {
            Ins.ActiveTut(E_Tutorial.Tutorial3, 0);
            isShowTut = true;
            return;
        }

        if (!Ins.IsCompleteTut(E_Tutorial.Tutorial4)) {
            if (!UserInventoryManager.Instance.UserData.IsUnlockFeature(5)) return;
            Ins.ActiveTut(E_Tutorial.Tutorial4, 0);
            isShowTut = true;
            return;
        }

        if (!Ins.IsCompleteTut(E_Tutorial.Tutorial5)) {
            if (!UserInventoryManager.Instance.UserData.IsUnlockFeature(1)) return;
            Ins.ActiveTut(E_Tutorial.Tutorial5, 0);
            isShowTut = true;
        }
    }
}
