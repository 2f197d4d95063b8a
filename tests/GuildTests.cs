using System;
using System.Collections.Generic;
using System.Linq;
using Mirai;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CombatTests;
using static TestHost;
using Object = UnityEngine.Object;

// From the start, a player signs in with his Mirai ID, taps the main menu's Guild button and works the guild's
// screens by tapping; the game server and the Mirai stand-ins hold one backend. Other players' doings come in as the
// stand-ins' state, made through the same game calls their own game would make.
public class GuildTests
{
    /// <summary>
    /// Fresh per test, since xUnit builds a new instance for each fact.
    /// </summary>
    private readonly List<string> toasts = new List<string>();
    private readonly List<string> log = new List<string>();

    public GuildTests()
    {
        Begin();
        // Every toast opened through the dispatcher is kept, so a test can check toasts after they
        // close.
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, o => { if (((OpenWindowEventData)o).properties is ToastProperties t) toasts.Add(t.txtContent); });
        // Errors and exceptions are kept for Dump(), so a failed wait shows what went wrong.
        Application.logMessageReceived += (m, s, t) => { if (t == LogType.Error || t == LogType.Exception) log.Add(m + "\n" + s); };
        // A fresh game process: SdkGuildHelper's caches (guilds, users, configs) start empty.
        foreach (var f in typeof(SdkGuildHelper).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
            (f.GetValue(null) as System.Collections.IDictionary)?.Clear();
    }

    // A guild is made in the hub (a nameless one refused) and shows as the player's guild, with its earnings and
    // the history line of its making.
    [Fact]
    public void CreatedGuildShowsInTheHubAndItsHistory()
    {
        var hub = Hub("ann@petopia.io");
        var browser = Field<GuildBrowser>(hub, "guildBrowser");
        Assert.True(Until(() => Field<GameObject>(browser, "goEmptyList").activeInHierarchy), "no empty list"); // no guild yet
        EngineLoop.RunFrames(30); // the player reads it
        Tap(Field<Button>(browser, "buttonCreateGuild"));
        var create = Shown<CreateGuildWindow>();
        // Tapped with the name still empty, to get the refusal first.
        Tap(Button(create, "buttonCreate"));
        // Checked without waiting: the empty-name toast has to be raised by the time the tap
        // returns.
        Assert.Contains("Guild name cannot be empty", toasts);
        Type(Field<TMP_InputField>(create, "inputFieldGuildName"), "Dragon Riders");
        Tap(Button(create, "buttonCreate"));

        var mine = Field<GuildBrowserItem>(browser, "currentGuildItem");
        // Dump() is only the failure message: recent errors and toasts.
        Assert.True(Until(() => mine.gameObject.activeInHierarchy && Text(mine, "textGuildName") == "Dragon Riders"), Dump());
        var detail = Field<GuildBrowserDetail>(browser, "guildBrowserDetail");
        Assert.True(Until(() => Text(detail, "textGuildMasterEarning") != ""), Dump());
        Assert.Equal("10 %", Text(detail, "textGuildMasterEarning"));
        TapTab(hub, "History");
        var history = Field<GuildHistory>(hub, "guildHistory");
        // The guild's name is followed by a closing colour tag in the history line.
        Assert.True(Until(() => Texts(history).Any(t => t.Contains("Dragon Riders</color> has been created by"))), Dump());
    }

    // Another player finds the guild by its name in the hub and asks to join it; the game server sees the request
    // he sent through Mirai, and the hub shows it waiting for the master.
    [Fact]
    public void PlayerFindsGuildByNameAndRequestsToJoin()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        GuildMadeBy("cid@petopia.io", "Sea Wolves");
        var browser = Field<GuildBrowser>(Hub("bob@petopia.io"), "guildBrowser");
        // Both guilds are listed before filtering, so the name filter has one to drop.
        Assert.True(Until(() => Cells<GuildBrowserItem>(browser).Count == 2));
        Type(Field<TMP_InputField>(browser, "inputFilterName"), "Dragon");
        GuildBrowserItem found = null;
        // The single remaining cell is captured inside the condition so that it can be tapped.
        Assert.True(Until(() => Cells<GuildBrowserItem>(browser).Select(c => Text(c, "textGuildName")).SequenceEqual(new[] { "Dragon Riders" })
            && (found = Cells<GuildBrowserItem>(browser).Single()) != null), Dump());
        Tap(Field<Button>(found, "buttonSelect"));
        var detail = Field<GuildBrowserDetail>(browser, "guildBrowserDetail");
        Assert.True(Until(() => Field<Button>(detail, "buttonRequestJoin").gameObject.activeInHierarchy), Dump());
        Tap(Field<Button>(detail, "buttonRequestJoin"));

        Assert.True(Until(() => toasts.Any(t => t.StartsWith("You request has been sent"))), Dump());
        Assert.True(Until(() => Field<GameObject>(detail, "waitForApproveCover").activeInHierarchy), Dump());
        // First page of the join requests, ten per page.
        var requests = Wait(APIManager.Data.GuildViewModel.GetGuildJoinRequest(guild, 1, 10)).users;
        Assert.Equal(Me.id, requests.Single().id);
    }

    // The master finds the request another player sent through Mirai in the office and approves it: the game server
    // and Mirai hold the answer, the guild's history tells it, and the requester may now buy a seat.
    [Fact]
    public void MasterApprovesJoinRequestInTheOffice()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        // The request comes from another player's game before the master signs in.
        As("bob@petopia.io", () => Wait(SdkGuildHelper.RequestJoinGuild(guild)));
        var hub = Hub("ann@petopia.io");
        var office = Office(hub);
        Tap(Field<Button>(Field<List<BaseTabBarItem>>(Field<StaticTabBar>(office, "tabBar"), "items")[1], "button")); // Join requests
        var requests = Field<JoinRequestHolder>(office, "guildJoinRequestHolder");
        JoinRequestMemberItem bob = null;
        // SingleOrDefault stays null while the list loads and throws if more than one request
        // shows.
        Assert.True(Until(() => (bob = Cells<JoinRequestMemberItem>(requests).SingleOrDefault()) != null), Dump());
        string name = Text(bob, "textUsername");
        Tap(Field<Button>(Field<UltimateButton>(bob, "buttonApprove"), "button"));

        Assert.True(Until(() => toasts.Contains("Approved request from " + name)), Dump());
        var request = GuildTechServer.Requests(guild).Single();
        Assert.Equal("approved", request.status);
        // The server's answers are keyed by game player id, found from the request's Mirai user.
        Assert.True(Server.JoinAnswers[(guild, Server.Players.Values.Single(p => p.mirai_id == request.user).id)].accepted);
        TapTab(hub, "History");
        Assert.True(Until(() => Texts(Field<GuildHistory>(hub, "guildHistory")).Any(t => t.Contains("join request has been"))), Dump());
    }

    // The master opens a member's profile in the office and kicks him: he loses his Mirai seat and leaves the guild
    // on the game server, which keeps him out.
    [Fact]
    public void MasterKicksMemberFromTheOffice()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        string bob = null;
        // The member's Mirai user id is read while he is signed in, inside As.
        As("bob@petopia.io", () => { Wait(SdkGuildHelper.BuySlot(guild)); bob = GuildTech.User.userId; });
        var office = Office(Hub("ann@petopia.io"));
        var members = Field<GuildOfficeMemberHolder>(office, "guildOfficeMemberHolder");
        GuildMemberItem member = null;
        // The "Member (Kickable)" role picks out the member, not the master.
        Assert.True(Until(() => (member = Cells<GuildMemberItem>(members).FirstOrDefault(m => Text(m, "textMemberRole") == "Member (Kickable)")) != null), Dump());
        string name = Text(member, "textMemberName");
        Tap(Field<GameObject>(member, "objBtnOption").GetComponent<Button>());
        Tap(Field<Button>(Field<UltimateButton>(Shown<UserInfoPanel>(), "buttonKick"), "button"));
        Tap(Button(Shown<GuildKickMemberPopup>(), "buttonConfirm"));

        Assert.True(Until(() => toasts.Contains(name + " has been kicked")), Dump());
        // The server's kick list holds game ids, so the Mirai id is mapped to a player first.
        Assert.Equal(new[] { Server.Players.Values.Single(p => p.mirai_id == bob).id }, Server.Kicked.Where(k => k.guild == guild).Select(k => k.user));
        Assert.DoesNotContain(bob, GuildTechServer.Seats(guild));
        // Only the master remains in the office's list.
        Assert.True(Until(() => Cells<GuildMemberItem>(members).Count == 1), Dump());
    }

    // A member's profile opens from his card in the office.
    [Fact]
    public void MemberProfileOpensFromTheOffice()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        As("bob@petopia.io", () => Wait(SdkGuildHelper.BuySlot(guild)));
        var members = Field<GuildOfficeMemberHolder>(Office(Hub("ann@petopia.io")), "guildOfficeMemberHolder");
        GuildMemberItem member = null;
        Assert.True(Until(() => (member = Cells<GuildMemberItem>(members).FirstOrDefault(m => Text(m, "textMemberRole") == "Member (Kickable)")) != null), Dump());
        string name = Text(member, "textMemberName");
        Tap(Field<GameObject>(member, "objBtnOption").GetComponent<Button>());
        Tap(Shown<UserInfoPanel>().transform.Find("buttonProfile").GetComponent<Button>());

        Assert.Contains(name, Texts(Shown<OtherUserProfilePopup>()));
    }

    // The master donates gems from the office: the game server takes the gems and raises the guild's trophies, and
    // the donation shows in the guild's history on Mirai.
    [Fact]
    public void DonationRaisesTheGuildsTrophiesAndShowsInItsHistory()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        var hub = Hub("ann@petopia.io");
        var detail = Field<GuildOfficeDetail>(Office(hub), "guildOfficeDetail");
        int gems = Me.gem;
        Tap(Field<Button>(detail, "buttonAddTrophies"));
        var donate = Shown<GuildDonateWindow>();
        // 50 gems give 5 trophies, as 10 give 1 and 100 give 10 elsewhere in this file.
        Type(Field<TMP_InputField>(donate, "textCurrentDonateAmount"), "50");
        Tap(Field<Lean.Gui.LeanButton>(donate, "buttonDonate"));
        Tap(Field<Button>(Shown<TrophyRewardPopup>(), "btnClose"));

        Assert.True(Until(() => Text(detail, "textResourceTrophy") == "5"), Dump());
        Assert.Equal((5, gems - 50), (Server.Guilds[guild].trophy, Me.gem));
        TapTab(hub, "History");
        Assert.True(Until(() => Texts(Field<GuildHistory>(hub, "guildHistory")).Any(t => t.Contains("has donated  <color=#0082FF>50 Diamonds"))), Dump());
    }

    // The master renames the guild from the settings window and, with the trophies of level 2, levels it up: the
    // game server answers with the new name, and Mirai's guild shows the new level in the office.
    [Fact]
    public void MasterRenamesAndLevelsUpTheGuild()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        var basic = Field<GuildDetailBasicInfo>(Field<GuildOfficeDetail>(Office(Hub("ann@petopia.io")), "guildOfficeDetail"), "guildDetailBasicInfo");
        // 500 trophies, as level 2 asks.
        Server.Guilds[guild].trophy = 500; // what level 2 asks for, brought by the members
        Tap(Field<Button>(basic, "buttonViewSettings"));
        var settings = Shown<GuildSettingWindow>();
        Type(Field<TMP_InputField>(settings, "inputFieldGuildName"), "Dragon Lords");
        Tap(Button(settings, "buttonSave"));
        Assert.True(Until(() => Text(basic, "textGuildName") == "Dragon Lords"), Dump());
        // The server's record carries the new name too.
        Assert.Equal("Dragon Lords", Run(APIGame.GetGuildInfo(guild)).name);

        var levelUp = Field<Button>(basic, "buttonLevelUp");
        Assert.True(Until(() => levelUp.interactable), Dump()); // the office, refreshed after the rename, shows the trophies
        Tap(levelUp);
        Tap(Field<Lean.Gui.LeanButton>(Shown<LevelUpGuildWindow>(), "buttonLevelUp"));
        Assert.True(Until(() => Text(basic, "textGuildLevel") == "2"), Dump());
        Assert.Equal(2, Server.Guilds[guild].level);
    }

    // Once the master has approved his request, a player buys a seat and two fractions from the hub, then sells one
    // back from his profile's shares; his seat stays listed there with the guild.
    [Fact]
    public void PlayerBuysSeatAndFractionsAndSellsOne()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        As("bob@petopia.io", () => Wait(SdkGuildHelper.RequestJoinGuild(guild)));
        // The requester's game id, taken from the Mirai user on his request.
        int bob = Server.Players.Values.Single(p => p.mirai_id == GuildTechServer.Requests(guild).Single().user).id;
        // The master approves through the game's call before the requester opens his hub.
        As("ann@petopia.io", () => Wait(APIManager.Data.GuildViewModel.ApproveJoinRequest(guild, bob, true)));
        var hub = Hub("bob@petopia.io");
        var detail = Field<GuildBrowserDetail>(Field<GuildBrowser>(hub, "guildBrowser"), "guildBrowserDetail");
        var buySeat = Field<Button>(detail, "buttonBuySlot");
        Assert.True(Until(() => buySeat.gameObject.activeInHierarchy), Dump());
        Tap(buySeat);
        Tap(Button(Shown<GuildBuySeatWindow>(), "buttonConfirm"));
        // The seat is held on Mirai once bought.
        Assert.True(Until(() => GuildTechServer.Seats(guild).Contains(GuildTech.User.userId)), Dump());

        var buyFractions = Field<Button>(detail, "buttonBuyGuildShare");
        Assert.True(Until(() => buyFractions.gameObject.activeInHierarchy), Dump());
        Tap(buyFractions);
        var fractions = Shown<GuildSellBuyFractionWindow>();
        Type(Field<TMP_InputField>(fractions, "inputFactionCount"), "2");
        Tap(Field<Lean.Gui.LeanButton>(fractions, "buttonConfirm"));
        // Polled on Mirai because the share count changes after the purchase goes through.
        Assert.True(Until(() => Wait(GuildTech.GetMyShareOfGuild(guild)) == 2), Dump());

        TapTab(hub, "Profile");
        var shares = Field<GuildProfileMySharesTab>(Field<GuildUserProfile>(hub, "guildUserProfile"), "mySharesTab");
        GuildShareItem held = null;
        Assert.True(Until(() => (held = Cells<GuildShareItem>(Field<GuildShareBrowserScrollView>(shares, "shareBrowserScrollView")).SingleOrDefault()) != null), Dump());
        Tap(Field<Button>(held, "buttonSell"));
        fractions = Shown<GuildSellBuyFractionWindow>();
        Type(Field<TMP_InputField>(fractions, "inputFactionCount"), "1");
        Tap(Field<Lean.Gui.LeanButton>(fractions, "buttonConfirm"));
        // Selling one of two fractions leaves 1.
        Assert.True(Until(() => Wait(GuildTech.GetMyShareOfGuild(guild)) == 1), Dump());
        var seat = Field<GuildShareItem>(shares, "myGuildItem");
        Assert.True(Until(() => seat.gameObject.activeInHierarchy && Text(seat, "textGuildName") == "Dragon Riders" && Text(held, "textGuildShareQuantity") == "1"), Dump());
    }

    // A member puts his seat on sale from his profile: the seat waits on Mirai at his price, and he has left the
    // guild on the game server.
    [Fact]
    public void MemberListsHisSeatForSaleFromTheProfile()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        As("bob@petopia.io", () => Wait(SdkGuildHelper.BuySlot(guild)));
        var hub = Hub("bob@petopia.io");
        TapTab(hub, "Profile");
        var seat = Field<GuildShareItem>(Field<GuildProfileMySharesTab>(Field<GuildUserProfile>(hub, "guildUserProfile"), "mySharesTab"), "myGuildItem");
        Assert.True(Until(() => seat.gameObject.activeInHierarchy && Text(seat, "textGuildName") == "Dragon Riders"), Dump());
        Tap(Field<Button>(seat, "buttonSell"));
        // The first of two confirmations, before the sell window opens.
        Assert.StartsWith("Selling your Guild seat means losing all your trophies", Confirm());
        var sell = Shown<SellSlotGuildWindow>();
        Type(Field<TMP_InputField>(sell, "inputSlotPrice"), "0.002");
        Tap(Button(sell, "buttonConfirm"));
        // The second confirmation comes after the price is entered.
        Assert.Equal("Selling Seats is considered quitting the Guild, do you agree?", Confirm());

        Assert.True(Until(() => Wait(GuildTech.GetSlotsOnSaleOfGuild(guild)).SingleOrDefault()?.price == 0.002), Dump());
        // Selling the seat takes the member out of the guild on the game server.
        Assert.True(Until(() => Me.GuildId == null), Dump());
    }

    // The master opens the guild chat from the office and sends a message: it is listed after a member's earlier one.
    [Fact]
    public void ChatListsTheMembersMessages()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        // The member's message exists before the master opens the chat.
        As("bob@petopia.io", () => { Wait(SdkGuildHelper.BuySlot(guild)); Wait(SdkGuildHelper.SendChat("Hi all")); });
        var office = Office(Hub("ann@petopia.io"));
        Tap(Field<Button>(office, "buttonChat"));
        var chat = Shown<GuildChatWindow>();
        Assert.True(Until(() => Texts(chat).Contains("Hi all")), Dump());
        Type(Field<TMP_InputField>(chat, "inputChat"), "Hello guild");
        Tap(Field<Button>(chat, "buttonSendChat"));

        // Other texts are filtered out; the two messages must appear in this order.
        Assert.True(Until(() => Texts(chat).Where(t => t == "Hi all" || t == "Hello guild").SequenceEqual(new[] { "Hi all", "Hello guild" })), Dump());
    }

    // After donating today, the master claims the guild's donation quest from the office's quest window: the game
    // server pays its gems and the guild its trophies.
    [Fact]
    public void DonorClaimsTheGuildQuest()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        // A 10-gem donation today gives 1 trophy and completes the donation quest.
        As("ann@petopia.io", () => Wait(APIManager.Data.GuildViewModel.DonateGuild(guild, "402001", 10)));
        var donate = DonateQuest("ann@petopia.io");
        int gems = Me.gem;
        Tap(Field<Button>(Field<UltimateButton>(donate, "button"), "button"));

        // The quest pays 30 gems.
        Assert.True(Until(() => Me.gem == gems + 30), Dump());
        // 1 trophy from the donation plus 5 from the quest.
        Assert.Equal(1 + 5, Server.Guilds[guild].trophy);
    }

    // Before donating today, the donate quest's Go To leads to the guild (not to a shop).
    [Fact]
    public void DonateQuestLeadsToTheGuild()
    {
        GuildMadeBy("ann@petopia.io", "Dragon Riders");
        Tap(Field<Button>(Field<UltimateButton>(DonateQuest("ann@petopia.io"), "button"), "button"));

        // Waits until the quest window has closed and no loading screen covers the game.
        Assert.True(Until(() => !Visible<GuildQuestWindow>() && !Start.Player.Covered()), Dump()); // what it leads to has loaded
        Assert.True(Visible<GuildWindow>() && !Visible<EnergyPurchaseWindow>(), Dump());
    }

    // Once the world boss and guild seasons have ended, a guild master claims his own world boss reward, then his
    // guild's from the guilds' ranking (the game server gives him the gems, and the trophies to him and to his guild,
    // once); then the season window's overview ends the guild season: its popup ranks the guilds by those trophies.
    [Fact]
    public void MasterClaimsTheWorldBossRewardsThenEndsTheGuildSeason()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        GuildMadeBy("cid@petopia.io", "Sea Wolves");
        // Both seasons ended just before the server's current time.
        Server.EventsEnd = Server.SeasonEnd = GameServer.ServerState.Now - 1;
        var menu = ToMainMenu(miraiId: "ann@petopia.io");
        int jack = Server.WorldBosses.Single(b => b.name == "Jack").id;
        // The player's damage on Jack, dealt with his first hero.
        Server.WorldBossDamage[jack] = new Dictionary<int, (int, int)> { [Me.id] = (5000, Server.HeroesOf(Me).First().id) };
        Tap(Field<Button>(Field<WorldBossButton>(menu, "buttonWorldBoss"), "button"));
        var popup = Shown<EventLeaderboardRewardPopup>();
        Assert.Equal("Claim (2)", Text(popup, "textClaim")); // his reward and his guild's
        Tap(Field<Button>(popup, "buttonClaim"));
        Tap(Field<Button>(Shown<RewardCollectedPopup>(), "btnClose"));
        Tap(Field<Button>(Shown<TrophyRewardPopup>(), "btnClose"));

        // The same popup goes on to show the guild's ranking reward.
        Assert.True(Until(() => popup.IsVisible && Text(popup, "textSubtitle") == "Guild Ranking Reward"), Dump());
        Assert.Equal(("Dragon Riders", "1", "Claim (1)"), (Text(popup, "textTargetName"), Text(popup, "textRank"), Text(popup, "textClaim")));
        var rows = Field<Transform>(popup, "contentHolder").GetComponentInChildren<WorldBossGuildLeaderboardScrollView>().Parameters.Content;
        Assert.True(Until(() => Cells<WorldBossLeaderboardBrowserItem>(rows).Select(r => Text(r, "textGuildName")).SequenceEqual(new[] { "Dragon Riders" })), Dump());
        Tap(Field<Button>(popup, "buttonClaim"));
        Tap(Field<Button>(Shown<TrophyRewardPopup>(), "btnClose"));
        Assert.Contains("wb-guild:" + jack, Me.Claimed);
        // 30 + 30: the world boss reward's 30 and the guild ranking's 30.
        Assert.Equal((30 + 30, 30 + 30), (Server.Guilds[guild].trophy, Me.GuildTrophy)); // the first rank's, his and his guild's

        EventsLeaderboardTests.Back(); // from the world boss window under the popups
        var season = Field<ButtonGuildSeason>(Shown<MainMenuWindow>(), "panelGuildSeason");
        Assert.True(Until(() => Field<GameObject>(season, "objHolderEndSeason").activeSelf), "the season does not end");
        Tap(Field<Lean.Gui.LeanButton>(season, "btnClick"));
        Tap(Shown<OverviewGuildSeasonPanel>().transform.Find("btnEndSeason").GetComponent<Lean.Gui.LeanButton>());
        Assert.True(Until(() => popup.IsVisible && Text(popup, "textClaim") == "Close"), Dump());
        rows = Field<Transform>(popup, "contentHolder").GetComponentInChildren<EnhancedUI.EnhancedScroller.EnhancedScroller>().Container;
        // The season's end ranks the guilds by the 60 trophies from the rewards above.
        Assert.True(Until(() => Cells<ItemUIGuildSeasonEndRow>(rows).Select(r => (Text(r, "txtGuildName"), Text(r, "txtGuildTrophy"))).SequenceEqual(new[] { ("Dragon Riders", "60"), ("Sea Wolves", "0") })), Dump());
        Assert.True(Until(() => Text(popup, "textTargetName") == "Dragon Riders"), Dump());
        // The guild holds first place in the first season.
        Assert.Equal(("Guild Season 1", "1"), (Text(popup, "textTitle"), Text(popup, "textRank")));
        Assert.False(Field<GameObject>(popup, "trophiesReward").activeSelf); // no longer the world boss popup's
    }

    // The season window's leaderboard ranks the guilds by the trophies the game server holds, not by their members.
    [Fact]
    public void SeasonLeaderboardRanksGuildsByTrophies()
    {
        string dragons = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        // 100 gems give Dragon Riders 10 trophies; Sea Wolves gets a member but no trophies.
        As("ann@petopia.io", () => Wait(APIManager.Data.GuildViewModel.DonateGuild(dragons, "402001", 100)));
        string wolves = GuildMadeBy("cid@petopia.io", "Sea Wolves");
        As("bob@petopia.io", () => Wait(SdkGuildHelper.BuySlot(wolves)));
        // A viewer who owns no guild.
        var season = Field<ButtonGuildSeason>(ToMainMenu(miraiId: "dan@petopia.io"), "panelGuildSeason");
        var open = Field<Lean.Gui.LeanButton>(season, "btnClick");
        Assert.True(Until(() => season.gameObject.activeInHierarchy && open.interactable), "no open guild season button"); // once the season's dates are checked
        Tap(open);
        var window = Shown<GuildSeasonWindow>();
        Assert.True(Until(() => Field<List<Lean.Gui.LeanToggle>>(window, "listToggleTab")[0].On)); // the overview shows first
        Tap(window.transform.Find("tabs/leaderboard").GetComponent<Lean.Gui.LeanButton>());

        var board = Field<LeaderboardGuildSeasonPanel>(window, "panelLeaderboard");
        Assert.True(Until(() => Cells<ItemUIRowGuildSeason>(board).Count == 2 && Cells<ItemUIRowGuildSeason>(board).All(r => Text(r, "txtTrophies") != "")), Dump());
        Assert.Equal(new[] { ("Dragon Riders", "10"), ("Sea Wolves", "0") }, Cells<ItemUIRowGuildSeason>(board).Select(r => (Text(r, "txtGuildName"), Text(r, "txtTrophies"))));
    }

    // The master fights the guild boss from the office's boss window until the boss fells his hero; the damage he
    // dealt shows in the result and lowers the boss's hp, and ranks him in the guild's boss ranking.
    [Fact]
    public void GuildBossFightEndsWhenTheHeroFallsAndRanksItsDamage()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        var window = BossWindow(Hub("ann@petopia.io"));
        Assert.Equal("3/3", Text(window, "textTicket"));
        Tap(Field<Button>(Field<UltimateButton>(Cells<GuildBossViewItem>(window).Single(), "buttonPlay"), "button"));
        // Waited up to 60 while the fight scene loads.
        Assert.True(Until(() => CombatSystem.GamePlay.GameController.Instance is CombatSystem.GamePlay.GuildBossGameController, 60), "the boss fight did not start");
        var game = (CombatSystem.GamePlay.GuildBossGameController)CombatSystem.GamePlay.GameController.Instance;

        // The boss alone, with the guild's boss hp from the server; three starter buffs.
        BossSurvivalRunTests.PickStarterBuffs(game);
        var golem = Monsters().Single();
        Assert.Equal("Forest Golem", golem.Name);
        // The golem starts with the guild boss hp from the server.
        Assert.Equal(GameServer.GuildRoutes.GuildBossHp, golem.Stats.CurrentHealthPoint);

        // The hero fights on until the golem fells him, then declines the revive.
        Assert.True(Fight(() => Visible<ReviveHeroWindow>()), "the hero did not fall");
        Tap(Field<Button>(Object.FindObjectOfType<ReviveHeroWindow>(), "buttonCancel"));
        Assert.True(Until(() => Visible<BossGuildGameResultWindow>()), "no result window");
        // The damage the game recorded; the result window and the server must show the same
        // number.
        int damage = (int)game.GameRecordController.CharacterDamageDeal;
        Assert.True(damage > 0);
        Assert.Equal(damage.ToString(), Text(Object.FindObjectOfType<BossGuildGameResultWindow>(), "txtDamageDealt"));
        // The server's boss hp, lowered by the damage from the fight.
        Assert.Equal(GameServer.GuildRoutes.GuildBossHp - damage, Server.Guilds[guild].BossHp[1]);
        var ranking = Wait(APIManager.Data.GuildViewModel.GetGuildBossLeaderboard(guild, GameServer.GuildRoutes.GuildBossDungeon)).leaderboard.Single();
        Assert.Equal((Me.id, damage), (ranking.user.id, ranking.total_damage));
    }

    // A kicked member who buys a seat again is kept out by the game server: his hub offers no office.
    [Fact]
    public void KickedMemberIsKeptOut()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        int bob = 0;
        // The member's game id, read while he is signed in.
        As("bob@petopia.io", () => { Wait(SdkGuildHelper.BuySlot(guild)); bob = Run(APIManager.Data.VmMyInfo.FetchMyInfo()).id; });
        As("ann@petopia.io", () => Wait(APIManager.Data.GuildViewModel.PostKickMember(guild, bob, "No trophies")));
        As("bob@petopia.io", () => Wait(SdkGuildHelper.BuySlot(guild)));
        var hub = Hub("bob@petopia.io");

        // The kicked member's hub shows only Leaderboard and Profile, with no Office.
        Assert.True(Until(() => hub.GetComponentsInChildren<TabBarItem>().Select(t => Text(t, "textTitle")).SequenceEqual(new[] { "Leaderboard", "Profile" })), Dump());
        Assert.True(Me.user_guild_profile.Value<bool>("is_banned"));
        Assert.Null(Me.GuildId);
        // The server refuses guild data to the kicked member.
        Refused(() => Wait(APIManager.Data.GuildViewModel.GetGuildQuestData(guild)));
    }

    // A member who has used his three fights of the day finds the boss locked (the server refuses a fourth), and the
    // boss's ranking, opened from its cell, lists the damage he dealt.
    [Fact]
    public void GuildBossIsLockedWhenTheDaysTicketsAreUsed()
    {
        string guild = GuildMadeBy("ann@petopia.io", "Dragon Riders");
        As("ann@petopia.io", () =>
        {
            var vm = APIManager.Data.GuildViewModel;
            Wait(vm.GetGuildBosses(guild)); // what the office's boss button fetches
            // Each fight posts 400 damage, so three give the 1200 in the ranking.
            for (int i = 0; i < GameServer.GuildRoutes.GuildBossPlaysPerDay; i++)
                Wait(vm.PostEndGameBossGuild(Wait(vm.PostNewGuildBossGame(GameServer.GuildRoutes.GuildBossDungeon)).id, 400)); // each fight, played
        });
        // Counted so the refused fourth fight can be shown to create no game.
        int games = Server.Games.Count;

        var window = BossWindow(Hub("ann@petopia.io"));
        Assert.Equal("0/3", Text(window, "textTicket"));
        var boss = Cells<GuildBossViewItem>(window).Single();
        Assert.False(Field<UltimateButton>(boss, "buttonPlay").gameObject.activeInHierarchy);
        Assert.True(Field<UltimateButton>(boss, "buttonLock").gameObject.activeInHierarchy);
        Refused(() => Wait(APIManager.Data.GuildViewModel.PostNewGuildBossGame(GameServer.GuildRoutes.GuildBossDungeon)));
        Assert.Equal(games, Server.Games.Count);

        Tap(Field<Button>(boss, "buttonLeaderboard"));
        var ranking = Shown<GuildBossRankingRewardWindow>();
        GuildBossRankingItem row = null;
        Assert.True(Until(() => (row = Cells<GuildBossRankingItem>(Field<GuildBossRankingScrollView>(ranking, "rankingScrollView")).SingleOrDefault()) != null), Dump());
        Assert.Equal("Boss Damage 1200", Text(row, "textBossDamage"));
    }

    // ---- The way in ----

    // The player signs in with his Mirai ID and taps the main menu's Guild button.
    private static GuildWindow Hub(string miraiId)
    {
        var menu = ToMainMenu(miraiId: miraiId);
        var guild = Field<Button>(menu, "buttonOpenGuild");
        Assert.True(Until(() => guild.gameObject.activeInHierarchy), "no guild button");
        Tap(guild);
        return Shown<GuildWindow>();
    }

    // Another player's game, signed in with his Mirai ID (his game account made the first time): what the action does
    // reaches the stand-ins as his own game's calls would. Ends signed out of Mirai, before the player of the test comes.
    private static void As(string miraiId, Action action)
    {
        // Signs in to Mirai as this player.
        var mirai = Wait(SdkGuildHelper.LoginWithEmailPassword(miraiId, "secret")).access_token;
        // The game account is registered only the first time; later calls log in to the linked
        // one.
        var login = Run(APIGame.CheckLinkedMiraiID(mirai)) ? Run(APIGame.LoginByMiraiID(mirai)) : Run(APIGame.RegisterByMiraiId(mirai));
        // Game calls from here on act as this player.
        APIManager.Data.tokenData.access_token = login.access_token;
        action();
        Run(SdkGuildHelper.Logout());
        // Cleared so that the test's own player signs in without this token.
        APIManager.Data.tokenData.access_token = "";
    }

    // A guild made by another player, as the hub's create window makes it; answers its id.
    private static string GuildMadeBy(string miraiId, string name)
    {
        string id = null;
        As(miraiId, () =>
        {
            Wait(SdkGuildHelper.CreateGuild(name, SdkGuildHelper.GetGuildMinimumSlotPrice(), new GuildInfoMetadata { avatar = "guild_icon_carrot", level = 1 }, 10, 50));
            // The id is read from the creator's guild while he is still signed in.
            id = GuildTech.MyGuild.Data._id;
        });
        return id;
    }

    // The player types into a field (which takes him a moment) and presses enter.
    private static void Type(TMP_InputField field, string text)
    {
        // Fails fast if a loading screen would swallow the typing.
        Assert.True(Until(() => !Start.Player.Covered()), "a loading screen covers " + field.name);
        EngineLoop.RunFrames(30);
        field.Select();
        field.text = text;
        // OnSubmit runs what pressing enter runs.
        field.OnSubmit(null);
    }

    // The shown cells of type T under root (a cell that made its canvas group transparent holds nothing).
    private static List<T> Cells<T>(Component root) where T : Component =>
        root.GetComponentsInChildren<T>().Where(c => c.gameObject.activeInHierarchy && c.GetComponentsInChildren<CanvasGroup>().All(g => g.alpha > 0)).ToList();

    // The hub's Office tab: the office once it shows the player's guild.
    private GuildOffice Office(GuildWindow hub)
    {
        TapTab(hub, "Office");
        var office = Field<GuildOffice>(hub, "guildOffice");
        var detail = Field<GuildOfficeDetail>(office, "guildOfficeDetail");
        // The office counts as ready once its detail shows the signed-in player's guild name.
        Assert.True(Until(() => Texts(detail).Contains(GuildTech.MyGuild.Data.name)), "no office " + Dump());
        return office;
    }

    // The office's quest button: the quest window's donate quest.
    private GuildQuestViewItem DonateQuest(string miraiId)
    {
        Tap(Field<Button>(Field<GuildOfficeDetail>(Office(Hub(miraiId)), "guildOfficeDetail"), "buttonGuildQuest"));
        var quests = Shown<GuildQuestWindow>();
        GuildQuestViewItem donate = null;
        // Waits for the quest list to fill, then picks the donate quest by its title.
        Assert.True(Until(() => (donate = Cells<GuildQuestViewItem>(quests).FirstOrDefault(q => Text(q, "textTitle") == "Donate to your guild")) != null), Dump());
        return donate;
    }

    // The office's boss button: the boss window with the boss's cell.
    private GuildBossWindow BossWindow(GuildWindow hub)
    {
        Tap(Field<Button>(Field<GuildOfficeDetail>(Office(hub), "guildOfficeDetail"), "buttonGuildBoss"));
        var window = Shown<GuildBossWindow>();
        // Exactly one boss cell is expected.
        Assert.True(Until(() => Cells<GuildBossViewItem>(window).Count == 1), "no boss cell");
        return window;
    }

    private static void TapTab(Component tabs, string title)
    {
        TabBarItem tab = null;
        // On failure, lists every tab with whether it is active, and whether the root is.
        Assert.True(Until(() => (tab = tabs.GetComponentsInChildren<TabBarItem>().FirstOrDefault(t => Text(t, "textTitle") == title)) != null), "no tab " + title + ": " + string.Join(",", tabs.GetComponentsInChildren<TabBarItem>(true).Select(t => Text(t, "textTitle") + ":" + t.gameObject.activeInHierarchy)) + " " + tabs.gameObject.activeInHierarchy);
        Tap(Field<Button>(tab, "button"));
    }

    /// <summary>
    /// Transform.Find returns null for a missing child, and GetComponent on it then throws.
    /// </summary>
    private static Button Button(Component screen, string child) => screen.transform.Find(child).GetComponent<Button>();

    // What the player reads under an object: its shown labels.
    private static List<string> Texts(Component c) =>
        c.GetComponentsInChildren<TMP_Text>(false).Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToList();

    /// <summary>
    /// The last six logged errors, each cut to six lines after frames from reflection and the loop
    /// are dropped, then the toasts. With 10 errors, Skip(4) keeps six; with 3, Math.Max keeps all
    /// of them.
    /// </summary>
    private string Dump() => string.Join("\n", log.Skip(Math.Max(0, log.Count - 6)).Select(l => string.Join("\n", l.Split('\n').Where(x => !x.Contains("System.Reflection") && !x.Contains("Loop.cs") && !x.Contains("InvokeStub")).Take(6)))) + "\ntoasts: " + string.Join(" | ", toasts);
}
