using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static TestHost;

// E1-E6, Q1, Q2, Q4, Q5, M1-M3: events, leaderboards, quests, rewards, mail, referral and mini games, played against the
// server stand-in through the game's view models (and its windows where they stand without a prefab).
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

    // ---- Q1: a finished daily quest and a reached achievement are claimed once ----

    [Fact]
    public void DailyQuestAndAchievementAreClaimedOnce()
    {
        LoginAsGuest();
        var quests = APIManager.Data.QuestViewModel;
        Run(quests.GetDailyQuestData());
        var login = Run(quests.GetDailyQuestUserData()).Single(q => q.processed >= quests.DicDailyQuestDatas[q.id].quantity && !q.claimed);
        int gems = Me.gem;
        Run(quests.ClaimDailyQuest(login.id));
        Assert.True(Run(quests.GetDailyQuestUserData()).Single(q => q.id == login.id).claimed);
        Refused(() => Run(quests.ClaimDailyQuest(login.id)));

        var achievement = Run(quests.GetAchievement()).Single();
        Assert.False(achievement.can_claim);
        Refused(() => Run(quests.ClaimAchievement(achievement.QuestID)));
        PlayCampaign(2);
        Assert.True(Run(quests.GetAchievement()).Single().can_claim);
        Run(quests.ClaimAchievement(achievement.QuestID));
        Assert.True(quests.DicAchievementData.Count == 1 && Run(quests.GetAchievement()).Single().claimed);
        Assert.True(Me.gem > gems);
    }

    // ---- Q2: the daily login reward is claimed once a day ----

    [Fact]
    public void DailyLoginRewardIsClaimedOnceADay()
    {
        LoginAsGuest();
        var vm = APIManager.Data.DailyRewardViewModel;
        var today = Wait(vm.GetDailyRewardData()).daily_rewards.Single(d => d.can_claim);
        int gold = Me.gold;
        var claimed = Wait(vm.ClaimDailyRewardData(today.day));
        Assert.Equal(today.item_values[0], claimed.data.rewards.Single().amount);
        Assert.Equal(gold + today.item_values[0], Me.gold);
        Assert.DoesNotContain(Wait(vm.GetDailyRewardData()).daily_rewards, d => d.can_claim);
        Refused(() => Wait(vm.ClaimDailyRewardData(today.day + 1)));
    }

    // ---- Q4: the mailbox is read, claimed, deleted and paged ----

    [Fact]
    public void MailIsReadClaimedDeletedAndPaged()
    {
        LoginAsGuest();
        for (int i = 0; i < 33; i++) TestHost.Server.AddMail(Me, $"News {i}", "Nothing to claim");
        var vm = APIManager.Data.MailBoxViewModel;
        var first = Wait(vm.GetListMailBox(1, 30));
        Assert.Equal(35, first.total);
        Assert.Equal(30, first.data.Count);
        var second = Wait(vm.GetListMailBox(2, 30));
        Assert.Equal(5, second.data.Count);
        Assert.Empty(first.data.Select(m => m.id).Intersect(second.data.Select(m => m.id)));

        var welcome = second.data.Single(m => m.extra_data.items.Count > 0);
        var detail = Wait(vm.ViewMail(welcome.id));
        Assert.True(detail.seen);
        Refused(() => Wait(vm.DeleteMail(welcome.id)));
        int gems = Me.gem;
        Wait(vm.ClaimMailReward(welcome.id));
        Assert.Equal(gems + 100, Me.gem);
        Refused(() => Wait(vm.ClaimMailReward(welcome.id)));
        Wait(vm.DeleteMail(welcome.id));
        Assert.Equal(34, Wait(vm.GetListMailBox(1, 30)).total);
    }

    // ---- Q5: an inviter's referral code entered on the invite page (a bad code refused); the inviter claims the quest ----

    [Fact]
    public void ReferralCodeIsEnteredAndTheInviterClaimsTheQuest()
    {
        var inviter = LoginWithMirai("inviter@petopia.io");
        string code = Wait(SdkGuildHelper.GetReferralCode()).referralCode;
        Assert.Equal(code, Me.ref_code);
        var inviterToken = APIManager.Data.tokenData.access_token;

        LoginWithMirai("friend@petopia.io");
        var panel = new GameObject("InviteReferralPanel").AddComponent<InviteReferralPanel>();
        EnterCode(panel, "NOT-A-CODE");
        Assert.True(Until(() => Shown("Failed to input this code!")));
        Assert.Null(Me.ref_from_user_id);
        EnterCode(panel, code);
        Assert.True(Until(() => Shown($"You have entered the {code} code successfully")));
        Assert.True(Until(() => Text(panel, "txtInviterName") == inviter.Name));
        Assert.Equal(inviter.id.ToString(), Me.ref_from_user_id);
        Assert.Equal(inviter.id.ToString(), APIManager.Data.VmMyInfo.MyInfo.ref_from_user_id);

        APIManager.Data.tokenData.access_token = inviterToken;
        var quests = APIManager.Data.VmListReferralQuest;
        Run(quests.Fetch());
        var done = quests.Value.Single(q => q.can_claim);
        var gift = Run(APIGame.ClaimReferralQuest(done.id));
        Assert.Equal(done.data.items[0].value, gift.Single().amount);
        Refused(() => Run(APIGame.ClaimReferralQuest(done.id)));
    }

    private static void EnterCode(InviteReferralPanel panel, string code)
    {
        Field<TMPro.TMP_InputField>(panel, "ipfInviterCode").text = code;
        Field<Lean.Gui.LeanButton>(panel, "btnEnter").OnClick.Invoke();
    }

    // Whether a notice (the game's confirm popup) shows this message.
    private static bool Shown(string message)
        => UnityEngine.Object.FindObjectsOfType<Game.UI.ConfirmPopup>().Any(p => p.gameObject.activeInHierarchy && Text(p, "TextContent").Contains(message));

    // ---- M1: Spin on the online gift wheel lands on the rolled reward and shows it; the next spin waits (an ad skips) ----

    [Fact]
    public void SpinLandsOnTheRolledReward()
    {
        LoginAsGuest();
        LoadContent();
        var vm = APIManager.Data.OnlineGiftViewModel;
        var wheel = Open<SpinOnlineGiftWindow>(new SpinOnlineGiftWindowProperties { onlineGiftData = Wait(vm.GetOnlineGiftData()) });
        var picker = Field<EasyUI.PickerWheelUI.PickerWheel>(wheel, "pickerWheel");
        Assert.True(Until(() => picker.wheelPieces != null && picker.wheelPieces.Length == 5)); // the pieces come after their icons load
        Assert.Equal("Gold", picker.wheelPieces[0].Label);

        RewardCollectedPopupProperties shown = null;
        Action<object> listener = data => shown = (data as OpenWindowEventData)?.properties as RewardCollectedPopupProperties ?? shown;
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, listener);
        int gold = Me.gold;
        Field<UltimateButton>(wheel, "spinButton").onClick.Invoke();
        Assert.True(Until(() => shown != null));
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenWindow, listener);

        var landed = picker.wheelPieces[Mathf.RoundToInt(picker.transform.localEulerAngles.z / 72f) % 5];
        Assert.Equal(gold + landed.Amount, Me.gold);
        Assert.Equal("Gold", landed.Label);
        Assert.Equal(new[] { new KeyValuePair<int, int>(GameServer.Items.Gold, landed.Amount) }, shown.items);
        Assert.False(vm.onlineGiftData.can_roll);
        Refused(() => Wait(vm.Roll()));
        Assert.True(Wait(vm.ForceEnableRoll()));
        Assert.True(Wait(vm.GetOnlineGiftData()).can_roll);
    }

    // ---- M2: a lunar check-in day is claimed, in order and once a day ----

    [Fact]
    public void LunarCheckInDayIsClaimed()
    {
        LoginAsGuest();
        var checkIn = APIManager.Data.VmListLunarCheckIn;
        Run(checkIn.Fetch());
        var ev = checkIn.Value.Single();
        var day = ev.Rewards.Single(r => r.CanClaim);
        Refused(() => Run(APIGame.CheckInLunarEvent(ev.EventId, day.Day + 1)));
        int gold = Me.gold;
        Assert.True(Run(APIGame.CheckInLunarEvent(ev.EventId, day.Day)));
        Assert.Equal(gold + day.ItemRewards[0].ItemValue, Me.gold);
        Run(checkIn.Fetch());
        Assert.True(checkIn.Value.Single().Rewards.Single(r => r.Day == day.Day).IsClaimed);
        Assert.DoesNotContain(checkIn.Value.Single().Rewards, r => r.CanClaim);
    }

    // ---- M3: an event-shop item is bought with gems, up to its limit ----

    [Fact]
    public void EventShopItemIsBoughtUpToItsLimit()
    {
        LoginAsGuest();
        var shop = APIManager.Data.VmListMysticalShop;
        Run(shop.Fetch());
        var ev = shop.Value.Single();
        var item = ev.Data.Single(i => i.Limit == 1);
        int gems = Me.gem;
        Assert.True(Run(APIGame.BuyMysticalItem(ev.EventID, item.MysticalItemID)));
        Assert.Equal(gems - item.ItemPriceValue, Me.gem);
        Run(shop.Fetch());
        Assert.False(shop.Value.Single().Data.Single(i => i.MysticalItemID == item.MysticalItemID).CanBuy);
        Refused(() => Run(APIGame.BuyMysticalItem(ev.EventID, item.MysticalItemID)));

        var lunar = APIManager.Data.VmListLunarEvent;
        Run(lunar.Fetch());
        var envelope = lunar.Value.Single();
        Assert.True(Run(APIGame.BuyLunarEventItem(envelope.EventID, envelope.Data[0].ValentineLunarItemId)));
    }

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
