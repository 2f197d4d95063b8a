using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static TestHost;

// E1-E6, Q1, Q2, Q4, Q5, M1-M3: events, leaderboards, quests, rewards, mail, referral and mini games, played against the
// server stand-in (the quest, reward, mail, referral and mini-game ones from the start's main menu by tapping).
public class EventsQuestsTests
{
    public EventsQuestsTests() => TestHost.Begin();

    // ---- E1: "Play" on the race leaderboard starts a race; its score reaches the leaderboard; its reward is claimed once ----

    [Fact]
    public void RaceRunReachesTheLeaderboardAndItsRewardIsClaimedOnce()
    {
        LoginWithMirai("racer@petopia.io");
        var events = APIManager.Data.EventViewModel;
        Wait(events.GetAllEvent());
        var race = events.GetRacing();

        var play = PressPlay<RacingEventLeaderboardPanel>();
        Assert.Equal(SceneNameType.Gameplay_EventRace, play.gameplayScene);
        var game = APIManager.Data.GameViewModel.SelectedDungeonGameData;
        Assert.Equal(race.EventID, TestHost.Server.Games[game.id].event_id);

        // what EventRaceGameController sends when the run ends
        Wait(APIManager.Data.GameViewModel.PostEndGameEvent(game.id, 7, new DungeonEventData { floor = 7, time = 95, hero_id = "101001" }));
        Wait(events.GetEventLeaderboard(APIGame.RaceEvent));
        var mine = events.dicRankByUserId[Me.id];
        Assert.Equal((1, 95L), (mine.rank, mine.time));

        int gems = Me.gem;
        var result = new GameObject("RacingEventResultPanel").AddComponent<RacingEventResultPanel>();
        Field<UnityEngine.UI.Button>(result, "btnClaim").onClick.Invoke();
        Assert.True(Until(() => events.GetRacing()?.claimed == true));
        Assert.Equal(gems + 300, Me.gem);
        Refused(() => Wait(events.PostClaimReward(APIGame.RaceEvent)));
    }

    [Fact]
    public void GuestCannotStartARace()
    {
        LoginAsGuest();
        Wait(APIManager.Data.EventViewModel.GetAllEvent());
        Assert.Null(PressPlay<RacingEventLeaderboardPanel>(expectStart: false));
        Assert.Empty(TestHost.Server.Games);
    }

    // Presses an event page's Play button and answers the PlayGame event it posts (null if none comes).
    private static PlayGameEventData PressPlay<T>(bool expectStart = true) where T : Component
    {
        PlayGameEventData posted = null;
        Action<object> listener = data => posted = (PlayGameEventData)data;
        APIEventManager.Dispatcher.RegisterListener(EventID.PlayGame, listener);
        var panel = new GameObject(typeof(T).Name).AddComponent<T>();
        Field<UnityEngine.UI.Button>(panel, "btnPlay").onClick.Invoke();
        Until(() => posted != null, expectStart ? 30 : 1);
        APIEventManager.Dispatcher.RemoveListener(EventID.PlayGame, listener);
        return posted;
    }

    // ---- E2: "Play" on the survival leaderboard starts a survival run; runs are ranked by the floors survived ----

    [Fact]
    public void SurvivalRunsAreRankedByFloorsSurvived()
    {
        var other = LoginWithMirai("survivor@petopia.io");
        PlaySurvival(floor: 9, time: 300);
        LoginWithMirai("newcomer@petopia.io");
        PlaySurvival(floor: 4, time: 100);

        var events = APIManager.Data.EventViewModel;
        Wait(events.GetEventLeaderboard(APIGame.SurvivalEvent));
        Assert.Equal(new[] { other.id, Me.id }, events.LeaderboardModel.leaderboard.OrderBy(r => r.rank).Select(r => r.user_id));
        Assert.False(TestHost.Server.EventScores.ContainsKey(GameServer.PlayRoutes.RaceEventId));
    }

    [Fact]
    public void SurvivalPopupIntroStartsASurvivalRun()
    {
        LoginWithMirai("explorer@petopia.io");
        var events = APIManager.Data.EventViewModel;
        Wait(events.GetAllEvent());
        Wait(events.GetEventLeaderboard(APIGame.SurvivalEvent)); // what the MainMenuWindow survival button fetches first
        events.SurvivalTimeLeft = (events.GetSurvival().DateTimeEnd - DateTimeOffset.UtcNow.ToUnixTimeSeconds()) * 1000; // kept by its SurvivalEventButton
        MainMenuWindow.survivalShowed = false;
        var popup = Open<SurvivalEventWindow>(new BaseEventWindowProperties());
        var intro = Field<SurvivalEventMainPanel>(popup, "panelMain");
        Assert.True(intro.gameObject.activeInHierarchy);
        Assert.False(Field<SurvivalEventLeaderboardPanel>(popup, "panelLeaderboar").gameObject.activeSelf);

        PlayGameEventData posted = null;
        Action<object> listener = data => posted = (PlayGameEventData)data;
        APIEventManager.Dispatcher.RegisterListener(EventID.PlayGame, listener);
        Field<UnityEngine.UI.Button>(intro, "btnLetGo").onClick.Invoke();
        Assert.True(Until(() => posted != null));
        APIEventManager.Dispatcher.RemoveListener(EventID.PlayGame, listener);
        Assert.Equal(SceneNameType.Gameplay_Survival, posted.gameplayScene);
        Assert.Equal(APIGame.SurvivalEvent, TestHost.Server.Games[APIManager.Data.GameViewModel.SelectedDungeonGameData.id].event_id);
    }

    private static void PlaySurvival(int floor, int time)
    {
        Wait(APIManager.Data.EventViewModel.GetAllEvent());
        Assert.Equal(SceneNameType.Gameplay_Survival, PressPlay<SurvivalEventLeaderboardPanel>().gameplayScene);
        var game = APIManager.Data.GameViewModel.SelectedDungeonGameData;
        Assert.Equal(APIGame.SurvivalEvent, TestHost.Server.Games[game.id].event_id);
        // what SurvivalGameController sends when the hero falls
        Wait(APIManager.Data.GameViewModel.PostEndGameEvent(game.id, floor, new DungeonEventData { floor = floor, time = time, hero_id = "101001" }));
    }

    // ---- E3: a monster-defeat event is joined, kills counted in a campaign run reach its leaderboard, then claimed ----

    [Fact]
    public void MonsterDefeatKillsFromACampaignRunAreRankedAndClaimed()
    {
        LoginWithMirai("hunter@petopia.io");
        var events = APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat;
        Run(events.Fetch());
        var ev = events.Value.Single();
        Assert.Null(ev.extra_data);
        Assert.True(Run(APIGame.RegisterMonsterDefeatEvent(ev.EventID)));
        Run(events.Fetch());
        Assert.NotNull(events.Value.Single().extra_data);

        var bar = MonsterDefeatViewModel.DictMonsterDefeated[ev.MonsterID];
        bar.accumulateKilled = 4; // what the in-game kill bar counts during the run
        var game = Wait(APIManager.Data.GameViewModel.PostNewGame(1));
        Wait(APIManager.Data.GameViewModel.PostEndGame(game.id, 3, TypeModeGame.CAMPAIGN));

        var rank = Run(APIGame.ListLeaderboardBasedEvent(ev.EventID)).leaderboard.Single(r => r.user_id == Me.id);
        Assert.Equal(4, rank.extra_data.monster_defeated.killed);
        int gems = Me.gem;
        Assert.True(Run(APIGame.PostClaimEventReward(ev.EventID)).claimed);
        Assert.Equal(gems + 100, Me.gem);
        Refused(() => Run(APIGame.RegisterMonsterDefeatEvent(ev.EventID)));
    }

    // ---- E4: world-boss fights' damage lowers the boss's hp and ranks the fighters ----

    [Fact]
    public void WorldBossDamageIsRanked()
    {
        var vm = APIManager.Data.WorldBossViewModel;
        var strong = LoginWithMirai("strong@petopia.io");
        int bossId = FightWorldBoss(5000);
        LoginWithMirai("weak@petopia.io");
        FightWorldBoss(1200);

        var board = Wait(vm.FetchPersonalLeaderboard(bossId));
        Assert.Equal(new[] { (strong.id, 5000), (Me.id, 1200) }, board.ranks.Select(r => (r.user_id, r.total_damage)));
        Assert.Equal(2, board.userRank.rank);
        var boss = Wait(vm.GetListWorldBoss(Wait(vm.GetWorldBossSeason()).season.code)).current_bosses.Single(b => b.id == bossId);
        Assert.Equal(boss.extra_data.max_hp - 6200, boss.hp);
        Assert.Equal(strong.id, boss.extra_data.top.user_id);
    }

    private static int FightWorldBoss(int damage)
    {
        var vm = APIManager.Data.WorldBossViewModel;
        var season = Wait(vm.GetWorldBossSeason()).season;
        var bosses = Wait(vm.GetListWorldBoss(season.code));
        int bossId = bosses.current_bosses.OrderBy(b => b.order).First().id;
        var game = Wait(vm.NewWorldBossGame(season.code, bossId));
        int heroId = TestHost.Server.HeroesOf(Me).First().id;
        Assert.True(Wait(vm.EndWorldBossGame(game.id, damage, heroId)).ended);
        return bossId;
    }

    // ---- E6: the personal leaderboards and another player's profile ----

    [Fact]
    public void CampaignLeaderboardRanksPlayersAndShowsTheirProfile()
    {
        var leader = LoginWithMirai("leader@petopia.io");
        PlayCampaign(8);
        Wait(APIManager.Data.PersonalLeaderboardViewModel.UpdatePersonalIntroduction("Catch me if you can"));
        LoginWithMirai("follower@petopia.io");
        PlayCampaign(3);

        var board = Wait(APIManager.Data.PersonalLeaderboardViewModel.FetchPersonalCampaignLeaderboard());
        Assert.Equal(new[] { leader.id, Me.id }, board.listRanks.Select(r => r.user_id));
        Assert.Equal(2, board.userRank.rank);
        Assert.Equal(8, board.listRanks[0].max_floor_highest);
        Assert.Equal("Catch me if you can", board.listRanks[0].user.GetUserDescription());
        Assert.NotEmpty(Run(APIGame.GetUserDetailInfo(leader.id)).data);
    }

    private static void PlayCampaign(int floor)
    {
        var game = Wait(APIManager.Data.GameViewModel.PostNewGame(1));
        Wait(APIManager.Data.GameViewModel.PostEndGame(game.id, floor, TypeModeGame.CAMPAIGN));
    }

    // ---- Q1: from the main menu's quest button, a done daily quest is claimed once; an unfinished one can only go to its feature ----

    [Fact]
    public void DoneDailyQuestIsClaimedAndAnUnfinishedOneGoesToItsFeature()
    {
        Tap(Field<UnityEngine.UI.Button>(ToMainMenu(), "buttonMissions"));
        var window = Shown<QuestWindow>();
        Assert.True(Until(() => System.Text.RegularExpressions.Regex.IsMatch(Text(Field<DailyQuestHolder>(window, "dailyQuestHolder"), "txtTimeLeft"),
            @"^Time left <color=#44A816>(2[0-3]|[01]\d):[0-5]\d:[0-5]\d</color>$")));
        var login = Quest("Log in today");
        Assert.Equal(("1/1", "Claim"), (Text(login, "textProcess"), QuestButtonText(login)));
        int gems = Me.gem;
        Tap(QuestButton(login));
        Assert.Contains("20", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gems + 20, Me.gem);
        Assert.True(Until(() => QuestButtonText(login) == "Claimed"));
        Assert.False(QuestButton(login).interactable);

        var play = Quest("Finish 3 campaign games");
        Assert.Equal(("0/3", "Go To"), (Text(play, "textProcess"), QuestButtonText(play)));
        Tap(QuestButton(play));
        Shown<ChapterSelectionWindow>();
        Assert.False(window.IsVisible);
        Assert.Equal(gems + 20, Me.gem);
        Refused(() => Run(APIManager.Data.QuestViewModel.ClaimDailyQuest("daily-play")));
    }

    // ---- Q1: the achievement tab claims a reached achievement once ----

    [Fact]
    public void ReachedAchievementIsClaimedOnce()
    {
        var menu = ToMainMenu();
        Me.AddCount("games"); // a campaign game played before: the server's record is the test's input
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonMissions"));
        var window = Shown<QuestWindow>();
        Tap(window.transform.Find("Tabs/Achievement/button").GetComponent<UnityEngine.UI.Button>());
        var achievement = Shown<AchievementItem>();
        Assert.Equal(("Finish a campaign game", "1/1"), (Text(achievement, "txtName"), Text(achievement, "txtProcess")));
        int gems = Me.gem;
        Tap(Field<UnityEngine.UI.Button>(achievement, "btnClaim"));
        Assert.True(Until(() => Field<UnityEngine.UI.Button>(achievement, "btnClaimed").gameObject.activeSelf));
        Assert.False(Field<UnityEngine.UI.Button>(achievement, "btnClaim").gameObject.activeSelf);
        Assert.Equal(gems + 50, Me.gem);
        Refused(() => Run(APIManager.Data.QuestViewModel.ClaimAchievement("ach-first-win")));
    }

    private static QuestRecordItem Quest(string title) => Shown<QuestRecordItem>(q => Text(q, "textTitle") == title);

    private static UnityEngine.UI.Button QuestButton(QuestRecordItem quest) => Field<UltimateButton>(quest, "button").GetComponent<UnityEngine.UI.Button>();

    private static string QuestButtonText(QuestRecordItem quest) => Text(Field<UltimateButton>(quest, "button"), "text");

    // ---- Q2: a new player's daily-login button opens the beginner week; today's reward is claimed, tomorrow's is not ----

    [Fact]
    public void DailyLoginRewardIsClaimedOnceADay()
    {
        var menu = ToMainMenu();
        Assert.True(Field<GameObject>(menu, "notifyDailyLogin").activeSelf);
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonDailyLogin"));
        var days = Field<DailyItem[]>(Shown<DailyLoginPopup>(), "dailyItems");
        EngineLoop.RunFrames(2); // the day cells take taps from their first frame on
        Assert.Equal(Enumerable.Range(1, 7).Select(d => "Day " + d), days.Select(d => Text(d, "textDaily")));
        int gold = Me.gold, gems = Me.gem;

        Tap(Field<UnityEngine.UI.Button>(days[1], "button"));
        Assert.True(Until(() => ToastShows("Receive in next day")));
        Assert.Equal(gems, Me.gem);
        Tap(Field<UnityEngine.UI.Button>(days[0], "button"));
        Assert.Contains("500", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gold + 500, Me.gold);
        Assert.True(Until(() => Field<GameObject>(days[1], "clockHolder").activeSelf));
        Refused(() => Wait(APIManager.Data.DailyRewardViewModel.ClaimDailyRewardData(2)));
    }

    // ---- Q2: after the beginner week the seven days come round again as daily rewards (no daily-login button then) ----

    [Fact]
    public void AfterTheBeginnerWeekTheDaysComeAsDailyRewards()
    {
        ToMainMenu();
        Me.DailyDaysClaimed = 7;
        Me.DailyLastClaim = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd");
        var data = Wait(APIManager.Data.DailyRewardViewModel.GetDailyRewardData());
        Assert.Empty(data.beginner_rewards);
        Assert.Equal(1, data.daily_rewards.Single(d => d.can_claim).day);
    }

    // ---- Q4: the header bar's mail button opens the mailbox; a mail is read, its gift claimed once, then deleted ----

    [Fact]
    public void MailIsReadClaimedAndDeleted()
    {
        ToMainMenu();
        Tap(Field<UnityEngine.UI.Button>(Shown<HeaderBarComponent>(), "buttonMail"));
        var welcome = Shown<MailDrawerItem>(m => Text(m, "textMailTitle") == "Welcome to Petopia!");
        var mail = TestHost.Server.Mails.Values.Single(m => m.owner == Me.id && m.title == "Welcome to Petopia!");
        Tap(Field<UnityEngine.UI.Button>(welcome, "button"));
        var content = Shown<MailContentPart>();
        Assert.True(Until(() => mail.seen));
        int gems = Me.gem;
        Tap(Field<Lean.Gui.LeanButton>(content, "buttonClaimMailReward"));
        Assert.Contains("100", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gems + 100, Me.gem);
        Assert.True(Until(() => !Field<Lean.Gui.LeanButton>(content, "buttonClaimMailReward").gameObject.activeSelf));
        Refused(() => Wait(APIManager.Data.MailBoxViewModel.ClaimMailReward(mail.id)));

        Tap(Field<Lean.Gui.LeanButton>(content, "buttonDeleteMail"));
        Assert.True(Until(() => !TestHost.Server.Mails.ContainsKey(mail.id)));
    }

    // ---- Q5: with a Mirai ID and wallet, the referral window's invite tab takes an inviter's code (a bad code and one's own refused) ----

    [Fact]
    public void ReferralCodeIsEnteredOnTheInviteTab()
    {
        var inviter = LoginWithMirai("inviter@petopia.io");
        string code = Me.ref_code;
        Run(Mirai.MiraiID.Logout());
        PlayerPrefs.DeleteAll();
        APIManager.ClearLogout();
        var menu = ToMainMenu(miraiId: "friend@petopia.io");
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonReferral"));
        Assert.StartsWith("Please connect your Mirai Wallet", Confirm());
        Wait(SdkGuildHelper.LinkAddress()); // the wallet, linked in the Mirai app (the profile panel's connect button is the account screens')
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonReferral"));
        var window = Shown<ReferralProgramWindow>();
        string mine = null;
        Assert.True(Until(() => (mine = Text(Field<ReferralPanel>(window, "panelReferral"), "txtReferralCode")) != ""));
        Tap(window.transform.Find("Tabs/Invite").GetComponent<Lean.Gui.LeanButton>());
        var invite = Shown<InviteReferralPanel>();
        Assert.True(Until(() => Text(invite, "txtInviterName") == "Empty"));

        EnterCode(invite, mine);
        Assert.True(Until(() => ToastShows("Can not enter your own code")));
        EnterCode(invite, "NOT-A-CODE");
        Assert.Contains("Failed to input this code!", Confirm());
        Assert.Null(Me.ref_from_user_id);
        EnterCode(invite, code);
        Assert.Equal($"You have entered the {code} code successfully", Confirm());
        Assert.True(Until(() => Text(invite, "txtInviterName") == inviter.Name));
        Assert.Equal(inviter.id.ToString(), Me.ref_from_user_id);
    }

    private static void EnterCode(InviteReferralPanel panel, string code)
    {
        Field<TMPro.TMP_InputField>(panel, "ipfInviterCode").text = code;
        Tap(Field<Lean.Gui.LeanButton>(panel, "btnEnter"));
    }

    // ---- M1: two spins of the online gift wheel land on the server's gifts; the countdown shows the minutes left, an ad skips it ----

    [Fact]
    public void TwoSpinsGiveTheServersGifts()
    {
        Tap(Field<UnityEngine.UI.Button>(ToMainMenu(), "buttonLuckySpins"));
        var wheel = Shown<SpinOnlineGiftWindow>();
        var picker = Field<EasyUI.PickerWheelUI.PickerWheel>(wheel, "pickerWheel");
        Assert.True(Until(() => picker.wheelPieces.Length == 5)); // the pieces come after their icons load
        Assert.Equal("Remaining spins: <color=#44A816>5/5</color>", Text(wheel, "textRemainSpins"));
        int gold = Me.gold, gems = Me.gem;

        var reward = Spin(wheel);
        Assert.Equal(new[] { "300", "Gold" }, Texts(reward).Where(t => t != ""));
        Assert.Equal(gold + 300, Me.gold);
        var countdown = System.Text.RegularExpressions.Regex.Match(Text(wheel, "textStatus"), @"Next spins refresh in <color=#44A816>(\d\d):(\d\d):\d\d</color>");
        Assert.Equal("00", countdown.Groups[1].Value);
        Assert.InRange(int.Parse(countdown.Groups[2].Value), 9, 10);
        Assert.False(Field<UltimateButton>(wheel, "spinButton").gameObject.activeSelf);
        Tap(Field<UnityEngine.UI.Button>(reward, "btnClose"));

        GoogleAdService.Instance.OnAdLoaded(AdType.Rewarded);
        Tap(Field<UltimateButton>(wheel, "buttonSkipWaiting").GetComponent<UnityEngine.UI.Button>());
        Assert.True(Until(() => Field<UltimateButton>(wheel, "spinButton").gameObject.activeSelf));
        Assert.Equal(new[] { "10", "Diamond" }, Texts(Spin(wheel)).Where(t => t != ""));
        Assert.Equal(gems + 10, Me.gem);
        Assert.Equal("Remaining spins: <color=#44A816>3/5</color>", Text(wheel, "textRemainSpins"));
    }

    private static RewardCollectedPopup Spin(SpinOnlineGiftWindow wheel)
    {
        Tap(Field<UltimateButton>(wheel, "spinButton").GetComponent<UnityEngine.UI.Button>());
        return Shown<RewardCollectedPopup>();
    }

    // ---- M2: the main menu's Lunar check-in opens its day cells; today's day is claimed, the next waits ----

    [Fact]
    public void LunarCheckInDayIsClaimed()
    {
        var panel = Field<PanelLunarDailyCheckIn>(ToMainMenu(), "panelLunarCheckIn");
        Assert.True(Until(() => panel.gameObject.activeInHierarchy)); // it shows once the server's time says the event is on
        Tap(Field<UnityEngine.UI.Button>(panel, "btnClick"));
        var popup = Shown<LunarCheckInPopup>();
        ItemUICheckInLunar[] days = null;
        Assert.True(Until(() => (days = popup.GetComponentsInChildren<ItemUICheckInLunar>()).Length == 7));
        Assert.Equal("Day 7", Text(days[6], "txtDaySpecial"));
        Assert.Equal(new[] { true, false, false, false, false, false, false }, days.Select(d => Field<Lean.Gui.LeanButton>(d, "btnClick").interactable));
        int gold = Me.gold;
        Assert.True(Until(() => Field<bool>(days[0], "isReachClaimTime"))); // the day checks the server's time first
        Tap(Field<Lean.Gui.LeanButton>(days[0], "btnClick"));

        Assert.Contains("200", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gold + 200, Me.gold);
        Assert.True(Until(() => popup.GetComponentsInChildren<ItemUICheckInLunar>().All(d => !Field<Lean.Gui.LeanButton>(d, "btnClick").interactable)));
        Refused(() => Run(APIGame.CheckInLunarEvent(GameServer.PlayRoutes.LunarEventId, 2)));
    }

    // ---- M3: an item is bought in the Mystical shop (gems, up to its limit) and in the Lunar shop (envelopes) ----

    [Fact]
    public void EventShopItemsAreBought()
    {
        var menu = ToMainMenu();
        Me.extra_data.envelope = 10; // the player's envelopes, as the server holds them
        var panel = Field<PanelMysticalShop>(menu, "panelMysticalShop");
        Assert.True(Until(() => Text(panel, "txtTime") != "")); // its countdown shows once the shop's data came
        Tap(panel.transform.Find("button").GetComponent<UnityEngine.UI.Button>());
        var mystical = Shown<MysticalShopPopup>();
        var item = Shown<ItemUISpecialShopEvent>(i => Text(i, "txtLimit").EndsWith("1/1"));
        // U4: the item's icon shows what the server says of it.
        Tap(Field<RewardCell>(item, "itemReward").GetComponent<UnityEngine.UI.Button>());
        var detail = Shown<ItemDetailPopup>();
        Assert.Equal(("Hero Upgrade", "Hero Upgrade used across Petopia."), (Text(detail, "txtName"), Text(detail, "txtDes")));
        int gems = Me.gem;
        Tap(Field<Lean.Gui.LeanButton>(item, "btnBuy"));
        Tap(Field<UnityEngine.UI.Button>(Shown<RewardCollectedPopup>(), "btnClose"));
        Assert.Equal(gems - 100, Me.gem);
        Assert.True(Until(() => !Field<Lean.Gui.LeanButton>(mystical.GetComponentsInChildren<ItemUISpecialShopEvent>().Last(), "btnBuy").interactable));
        Tap(mystical.transform.Find("btnClose").GetComponent<UnityEngine.UI.Button>());

        var lunarPanel = Field<PanelLunarEventShop>(menu, "panelLunarEventShop");
        Assert.True(Until(() => lunarPanel.gameObject.activeInHierarchy));
        Tap(lunarPanel.transform.Find("button").GetComponent<UnityEngine.UI.Button>());
        Tap(Shown<LunarEventTriggerPopup>().transform.Find("btnClose").GetComponent<UnityEngine.UI.Button>());
        var lunar = Shown<LunarEventShopPopup>();
        Assert.Equal("10", Text(lunar, "txtToken"));
        Assert.True(Until(() => lunar.GetComponentsInChildren<ItemUISpecialShopEvent>().Length == 10));
        Tap(Field<Lean.Gui.LeanButton>(lunar.GetComponentsInChildren<ItemUISpecialShopEvent>()[0], "btnBuy"));
        Tap(Field<UnityEngine.UI.Button>(Shown<RewardCollectedPopup>(), "btnClose"));
        Assert.Equal(5, Me.extra_data.envelope);
        Assert.True(Until(() => Text(lunar, "txtToken") == "5"));

        // Its guide closes the shop and brings back the event's intro, whose close goes back to the shop.
        Tap(lunar.transform.Find("btnGuide").GetComponent<UnityEngine.UI.Button>());
        var intro = Shown<LunarEventTriggerPopup>();
        Assert.False(lunar.IsVisible);
        Tap(intro.transform.Find("btnClose").GetComponent<UnityEngine.UI.Button>());
        Assert.True(Until(() => lunar.IsVisible), "the shop did not come back");
    }

    // Whether a toast shows this message.
    private static bool ToastShows(string message)
        => UnityEngine.Object.FindObjectsOfType<Toast>().Any(t => t.GetComponentsInChildren<TMPro.TMP_Text>().Any(x => x.text == message));

    // The texts of all the labels under an object, hidden ones too.
    private static List<string> Texts(Component c) => c.GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text).ToList();

    // ---- E5: the end-of-event ranking popup shows the world-boss rank and reward, and its claim button claims ----

    [Fact]
    public void LeaderboardRewardPopupShowsTheRankAndClaims()
    {
        var me = LoginWithMirai("champion@petopia.io");
        int bossId = FightWorldBoss(8000);
        var vm = APIManager.Data.WorldBossViewModel;
        var reward = Wait(vm.GetPersonalRewardData(bossId));
        Assert.True(reward.show_claim);

        Task claim = null;
        var popup = Open<EventLeaderboardRewardPopup>(new EventLeaderboardRewardPopupProperties
        {
            controller = new WorldBossEventPersonalLeaderboardRewardPopupController(),
            properties = new WorldBossEventPersonalLeaderboardRewardPopupProperties
            {
                Title = "World Boss/ Jack", Subtitle = "Personal Ranking Reward", TableTitle = "Leaderboard", bossId = bossId, remainRewards = 1, rewardModel = reward,
            },
            onRewardClaimed = () => claim = vm.ClaimPersonalReward(bossId), // as MainMenuSceneController's world-boss claim does
        });
        Assert.Equal("1", Text(popup, "textRank"));
        Assert.Equal(me.Name, Text(popup, "textTargetName"));
        Assert.Equal("Claim (1)", Text(popup, "textClaim"));
        Assert.Equal(reward.GetRewards().Count(), Field<Transform>(popup, "rewardContainer").childCount);

        int gems = Me.gem;
        Field<UnityEngine.UI.Button>(popup, "buttonClaim").onClick.Invoke();
        Assert.True(Until(() => claim != null));
        Wait(claim);
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(gems + 300, Me.gem);
        Assert.False(Wait(vm.GetPersonalRewardData(bossId)).show_claim);
    }

    // A window opened the way the game's UI managers open one: made from its prefab where one ships (else a blank object
    // with its class), registered in a deVoid UIFrame, then opened by id.
    private static T Open<T>(deVoid.UIFramework.WindowProperties properties) where T : Component, deVoid.UIFramework.IWindowController
    {
        var frame = new GameObject("UIFrame").AddComponent<deVoid.UIFramework.UIFrame>();
        var prefab = Resources.Load<GameObject>("UI/Popups/" + typeof(T).Name) ?? Resources.Load<GameObject>("UI/Windows/" + typeof(T).Name);
        var window = prefab != null ? UnityEngine.Object.Instantiate(prefab).GetComponent<T>() : new GameObject(typeof(T).Name).AddComponent<T>();
        frame.RegisterScreen(typeof(T).Name, window, window.transform);
        frame.OpenWindow(typeof(T).Name, properties);
        EngineLoop.RunFrames(2);
        return window;
    }
}
