using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using deVoid.UIFramework;
using Mirai;
using TMPro;
using UnityEngine;
using Xunit;
using static TestHost;

// G1-G10: the guild hub and its windows, opened through the main menu's own window events, on the Mirai and server stand-ins.
public class GuildTests
{
    private static readonly UINameType[] Screens =
    {
        UINameType.GuildWindow, UINameType.CreateGuildWindow, UINameType.GuildDonateWindow, UINameType.GuildSettingWindow,
        UINameType.LevelUpGuildWindow, UINameType.GuildBuySeatWindow, UINameType.SellBuyFractionWindow, UINameType.SellSlotGuildWindow,
        UINameType.GuildChatWindow, UINameType.GuildQuestWindow, UINameType.GuildBossWindow, UINameType.GuildBossRankingRewardWindow,
        UINameType.GuildSeasonWindow, UINameType.GuildKickMemberConfirmPopup, UINameType.GuildMemberWindow, UINameType.TrophyRewardPopup,
    };

    private static readonly Dictionary<UINameType, string> ScreenClass = new Dictionary<UINameType, string>
    {
        [UINameType.SellBuyFractionWindow] = "GuildSellBuyFractionWindow",
        [UINameType.GuildKickMemberConfirmPopup] = "GuildKickMemberPopup",
    };

    private readonly Dictionary<string, string> serverTokens = new Dictionary<string, string>();
    private readonly List<OpenWindowEventData> opened = new List<OpenWindowEventData>();
    private MainMenuUiManager ui;

    public GuildTests()
    {
        TestHost.Begin();
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, o => opened.Add((OpenWindowEventData)o));
        // A fresh game process: SdkGuildHelper's caches (guilds, users, configs) start empty.
        foreach (var f in typeof(SdkGuildHelper).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            (f.GetValue(null) as System.Collections.IDictionary)?.Clear();
    }

    // G1: a guild made in the hub shows as the player's guild, and its history feed tells who made it.
    [Fact]
    public void CreatedGuildShowsInTheHubAndItsHistory()
    {
        Login("ann@guild.test");
        var window = OpenHub();
        CreateGuild("Dragon Riders");

        Assert.True(Field<GuildBrowserItem>(Browser, "currentGuildItem").gameObject.activeInHierarchy);
        Assert.Contains("Dragon Riders", Texts(Field<GuildBrowserItem>(Browser, "currentGuildItem")));
        Field<TabBar>(window, "tabBar").SelectTab(3, true);
        var history = Field<GuildHistory>(window, "guildHistory");
        Assert.True(Until(() => Texts(history).Any(t => t.Contains("has been created by") && t.Contains(MyName()))), string.Join(" | ", Texts(history)));
    }

    // G2: another player finds the guild by name in the hub and asks to join it.
    [Fact]
    public void PlayerFindsGuildByNameAndRequestsToJoin()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        GuildMadeBy("cid@guild.test", "Sea Wolves");
        Restart("bob@guild.test");
        OpenHub();
        Assert.True(Until(() => Cells<GuildBrowserItem>(Browser).Count(c => c.Contains("Dragon Riders") || c.Contains("Sea Wolves")) == 2));

        Field<TMP_InputField>(Browser, "inputFilterName").onEndEdit.Invoke("Dragon");
        Assert.True(Until(() => Cells<GuildBrowserItem>(Browser).Any(c => c.Contains("Dragon Riders")) && !Cells<GuildBrowserItem>(Browser).Any(c => c.Contains("Sea Wolves"))), string.Join(" / ", Cells<GuildBrowserItem>(Browser).Select(c => string.Join(",", c))));
        var detail = Field<GuildBrowserDetail>(Browser, "guildBrowserDetail");
        Assert.True(Until(() => Texts(detail).Contains("Dragon Riders")));
        Field<UnityEngine.UI.Button>(detail, "buttonRequestJoin").onClick.Invoke();

        Assert.True(Until(() => Toasts().Any(m => m.StartsWith("You request has been sent"))));
        Assert.Equal(guildId, Wait(SdkGuildHelper.GetJoinGuildRequested()).Single().guild);
    }

    // G3: the master sees the join request in the office and accepts it; the requester may then buy a seat.
    [Fact]
    public void MasterAcceptsJoinRequestInTheOffice()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        var office = OpenOffice();
        Field<StaticTabBar>(office, "tabBar").SelectTab(1, true);
        var requests = Field<JoinRequestHolder>(office, "guildJoinRequestHolder");
        var petopia = TestHost.Server.Players.Values.Single(p => p.extra_data.nickname == "Petopia"); // the server's requester
        string requester = petopia.name;
        Assert.True(Until(() => Cells<JoinRequestMemberItem>(requests).Any(c => c.Contains(requester))));

        Field<UltimateButton>(requests.GetComponentInChildren<JoinRequestMemberItem>(), "buttonApprove").onClick.Invoke();

        Assert.True(Until(() => Toasts().Contains("Approved request from " + requester)));
        Assert.True(Until(() => Field<GameObject>(requests, "noJoinRequestNotification").activeSelf));
        Assert.Empty(TestHost.Server.Guilds[guildId].JoinRequests);
        Assert.True(TestHost.Server.JoinAnswers[(guildId, petopia.id)].accepted);
    }

    // G3: the master kicks a member from the office; the member then finds himself kicked.
    [Fact]
    public void MasterKicksMemberWhoIsThenToldSo()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        Restart("bob@guild.test");
        Wait(SdkGuildHelper.BuySlot(guildId));
        OpenOffice();
        int bob = APIManager.Data.VmMyInfo.MyInfo.id;
        Restart("ann@guild.test");
        var office = OpenOffice();
        var members = Field<GuildOfficeMemberHolder>(office, "guildOfficeMemberHolder");
        Assert.True(Until(() => Cells<GuildMemberItem>(members).Any(c => c.Contains($"User {bob}"))));

        var item = members.GetComponentsInChildren<GuildMemberItem>().First(i => Texts(i).Contains($"User {bob}"));
        Assert.True(Until(() => Texts(item).Any(t => t.Contains("(Kickable)"))));
        item.OnKickUser(item.Index, Field<GuildMemberModel>(item, "_data")); // the member's profile panel's kick button
        Screen<GuildKickMemberPopup>(UINameType.GuildKickMemberConfirmPopup).OnClickConfirm();

        Assert.True(Until(() => Toasts().Contains($"User {bob} has been kicked")));
        Assert.True(Until(() => !Cells<GuildMemberItem>(members).Any(c => c.Contains($"User {bob}"))));
        Restart("bob@guild.test");
        var hub = OpenHub();
        Field<TabBar>(hub, "tabBar").SelectTab(2, true);
        Assert.True(Until(() => Confirms().Contains("You have been kicked from this guild")));
    }

    // G4: donating gems raises the guild's trophies and takes the gems; a donation of nothing is refused.
    [Fact]
    public void DonationRaisesGuildTrophiesAndSpendsGems()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        var office = OpenOffice();
        int gems = APIManager.Data.VmMyInfo.MyInfo.gem;
        var detail = Field<GuildOfficeDetail>(office, "guildOfficeDetail");
        Field<UnityEngine.UI.Button>(detail, "buttonAddTrophies").onClick.Invoke();
        var donate = Screen<GuildDonateWindow>(UINameType.GuildDonateWindow);
        Field<TMP_InputField>(donate, "textCurrentDonateAmount").onEndEdit.Invoke("50");
        Field<Lean.Gui.LeanButton>(donate, "buttonDonate").OnClick.Invoke();

        var trophies = Screen<TrophyRewardPopup>(UINameType.TrophyRewardPopup);
        Assert.Equal("5/100", Field<TMP_Text>(trophies, "textTrophy").text);
        Assert.Equal(5, TestHost.Server.Guilds[guildId].trophy);
        Assert.Equal(gems - 50, APIManager.Data.VmMyInfo.MyInfo.gem);
        Field<UnityEngine.UI.Button>(trophies, "btnClose").onClick.Invoke();
        Assert.True(Until(() => Field<TMP_Text>(detail, "textResourceTrophy").text == "5"));

        Field<UnityEngine.UI.Button>(detail, "buttonAddTrophies").onClick.Invoke();
        Until(() => donate.IsVisible);
        Field<TMP_InputField>(donate, "textCurrentDonateAmount").onEndEdit.Invoke("0");
        Field<Lean.Gui.LeanButton>(donate, "buttonDonate").OnClick.Invoke();
        Assert.True(Until(() => Confirms().Contains("A donation must be more than 0")));
        Assert.Equal(5, TestHost.Server.Guilds[guildId].trophy);
    }

    // G5: the master renames the guild on-chain from the settings window and levels it up once it has the trophies.
    [Fact]
    public void MasterChangesSettingsAndLevelsUpTheGuild()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        TestHost.Server.Guilds[guildId].trophy = 500; // what level 2 asks for, brought by the members before
        var office = OpenOffice();
        var detail = Field<GuildOfficeDetail>(office, "guildOfficeDetail");
        var basic = Field<GuildDetailBasicInfo>(detail, "guildDetailBasicInfo");
        Field<UnityEngine.UI.Button>(basic, "buttonViewSettings").onClick.Invoke();
        var settings = Screen<GuildSettingWindow>(UINameType.GuildSettingWindow);
        Field<TMP_InputField>(settings, "inputFieldGuildName").text = "Dragon Lords";
        settings.OnClickConfirmGuildOnChain();
        Assert.True(Until(() => GuildTech.MyGuild.Data.name == "Dragon Lords"));
        Assert.True(Until(() => Texts(basic).Contains("Dragon Lords")));

        Field<UnityEngine.UI.Button>(basic, "buttonLevelUp").onClick.Invoke();
        var levelUp = Screen<LevelUpGuildWindow>(UINameType.LevelUpGuildWindow);
        Field<Lean.Gui.LeanButton>(levelUp, "buttonLevelUp").OnClick.Invoke();
        Assert.True(Until(() => TestHost.Server.Guilds[guildId].level == 2));
        Assert.True(Until(() => Toasts().Any(m => m.Contains("level"))), string.Join(" | ", Toasts()));
    }

    // G6: a player buys a seat and fractions from the hub at the prices the SDK quotes.
    [Fact]
    public void PlayerBuysSeatAndFractionsAtTheQuotedPrices()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        Restart("bob@guild.test");
        TestHost.Server.JoinAnswers[(guildId, APIManager.Data.VmMyInfo.MyInfo.id)] = (true, 0); // the master accepted his request
        OpenHub();
        var detail = Field<GuildBrowserDetail>(Browser, "guildBrowserDetail");
        Assert.True(Until(() => Texts(detail).Contains("Dragon Riders")));
        Assert.Equal("0.0005 ETH", Field<TMP_Text>(detail, "textBuySlotPrice").text);
        Assert.Equal("0.00001 ETH", Field<TMP_Text>(detail, "textBuySharePrice").text);
        var buySeat = Field<UnityEngine.UI.Button>(detail, "buttonBuySlot");
        Assert.True(buySeat.gameObject.activeSelf && buySeat.interactable);

        buySeat.onClick.Invoke();
        Screen<GuildBuySeatWindow>(UINameType.GuildBuySeatWindow).OnClickConfirmBuy();
        Assert.True(Until(() => SdkGuildHelper.IsInGuild(GuildTech.MyGuild.Data?.address)));
        Assert.Equal(guildId, GuildTech.MyGuild.Data._id);

        Field<UnityEngine.UI.Button>(detail, "buttonBuyGuildShare").onClick.Invoke();
        var fractions = Screen<GuildSellBuyFractionWindow>(UINameType.SellBuyFractionWindow);
        Field<TMP_InputField>(fractions, "inputFactionCount").text = "2";
        Assert.True(Until(() => Field<TMP_Text>(fractions, "textFractionPrice").text == "0.00003"));
        Field<Lean.Gui.LeanButton>(fractions, "buttonConfirm").OnClick.Invoke();
        Assert.True(Until(() => Wait(GuildTech.GetMyShareOfGuild(guildId)) == 2));
    }

    // G6: from the profile a member sells a fraction back down the curve and puts his seat on sale.
    [Fact]
    public void MemberSellsFractionAndListsSeatFromTheProfile()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        Restart("bob@guild.test");
        Wait(SdkGuildHelper.BuySlot(guildId));
        Wait(SdkGuildHelper.BuyShares(guildId, 2));
        OpenOffice(); // the new member looks at his guild's office first
        var window = (GuildWindow)ui.GetWindow(nameof(UINameType.GuildWindow));
        Field<TabBar>(window, "tabBar").SelectTab(1, true);
        var shares = Field<GuildProfileMySharesTab>(Field<GuildUserProfile>(window, "guildUserProfile"), "mySharesTab");
        Assert.True(Until(() => shares.GetDataCount() == 1));

        shares.OnItemSellSharesClicked(0);
        var fractions = Screen<GuildSellBuyFractionWindow>(UINameType.SellBuyFractionWindow);
        Assert.Equal("0.00002", Field<TMP_Text>(fractions, "textFractionPrice").text);
        Field<Lean.Gui.LeanButton>(fractions, "buttonConfirm").OnClick.Invoke();
        Assert.True(Until(() => Wait(GuildTech.GetMyShareOfGuild(guildId)) == 1));

        var seat = Field<GuildShareItem>(shares, "myGuildItem");
        Assert.True(Until(() => seat.gameObject.activeInHierarchy && Texts(seat).Contains("Dragon Riders")));
        seat.onSellClicked.Invoke(-1);
        PressConfirm("Sell");
        var sell = Screen<SellSlotGuildWindow>(UINameType.SellSlotGuildWindow);
        var price = Field<TMP_InputField>(sell, "inputSlotPrice");
        price.text = "0.002";
        price.onEndEdit.Invoke(price.text);
        sell.OnClickConfirm();
        PressConfirm("Ok");
        Assert.True(Until(() => Wait(SdkGuildHelper.GetSellSlotData())?.price == 0.002));
        Assert.False(SdkGuildHelper.HasGuild());
    }

    // G7: a chat message sent from the guild chat shows to the sender and, with his name, to another member.
    [Fact]
    public void ChatMessageReachesAnotherMember()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        var chat = OpenChat();
        Field<TMP_InputField>(chat, "inputChat").text = "Hello guild";
        Field<UnityEngine.UI.Button>(chat, "buttonSendChat").onClick.Invoke();
        Assert.True(Until(() => Texts(chat).Contains("Hello guild")));
        string ann = MyName();

        Restart("bob@guild.test");
        Wait(SdkGuildHelper.BuySlot(guildId));
        chat = OpenChat();
        Assert.True(Until(() => Texts(chat).Contains("Hello guild") && Texts(chat).Contains(ann)), string.Join(" | ", Texts(chat)));
    }

    // G8: after donating, the guild quest for it is claimed from the quest window.
    [Fact]
    public void DonorClaimsTheGuildQuest()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        var office = OpenOffice();
        Wait(APIManager.Data.GuildViewModel.DonateGuild(guildId, "402001", 10));
        int gems = Run(APIManager.Data.VmMyInfo.FetchMyInfo()).gem;
        Field<UnityEngine.UI.Button>(Field<GuildOfficeDetail>(office, "guildOfficeDetail"), "buttonGuildQuest").onClick.Invoke();
        var quests = Screen<GuildQuestWindow>(UINameType.GuildQuestWindow);
        Assert.True(Until(() => Cells<GuildQuestViewItem>(quests).Any(c => c.Contains("Donate to your guild"))));

        var item = quests.GetComponentsInChildren<GuildQuestViewItem>().First(i => Texts(i).Contains("Donate to your guild"));
        Field<UltimateButton>(item, "button").onClick.Invoke();
        Assert.True(Until(() => Opened(UINameType.RewardCollectedPopup)));
        Assert.Equal(gems + 30, APIManager.Data.VmMyInfo.MyInfo.gem);
        Assert.Equal(1 + 5, TestHost.Server.Guilds[guildId].trophy);
    }

    // G9: the master starts a guild boss fight, his damage is submitted, and the ranking shows him first.
    [Fact]
    public void BossFightDamageShowsInTheRanking()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        var office = OpenOffice();
        Field<UnityEngine.UI.Button>(Field<GuildOfficeDetail>(office, "guildOfficeDetail"), "buttonGuildBoss").onClick.Invoke();
        var boss = Screen<GuildBossWindow>(UINameType.GuildBossWindow);
        Assert.True(Until(() => boss.GetDataCount() == 1));

        var played = new List<PlayGameEventData>();
        APIEventManager.Dispatcher.RegisterListener(EventID.PlayGame, o => played.Add((PlayGameEventData)o));
        boss.OnPlayAsync(0);
        Assert.True(Until(() => played.Count == 1));
        Assert.Equal(GameplayModes.GuildBoss, played[0].mode);
        Wait(APIManager.Data.GuildViewModel.PostEndGameBossGuild(APIManager.Data.GuildViewModel.SelectedGuildBossItemModel.id, 1234));

        boss.OnViewLeaderboard(0);
        var ranking = Screen<GuildBossRankingRewardWindow>(UINameType.GuildBossRankingRewardWindow);
        Assert.True(Until(() => ranking.GetDataCount() == 1)); // the ranking's rows (its cells need the prefab's cup sprites)
        Assert.Equal((1, MyName(), 1234), (ranking.GetDataAt(0).userRank, ranking.GetDataAt(0).userName, ranking.GetDataAt(0).bossDamageCaused));
        Assert.Equal(50000 - 1234, TestHost.Server.Guilds[guildId].BossHp[1]);
    }

    // G10: the season window's leaderboard ranks the guilds.
    [Fact]
    public void SeasonLeaderboardRanksTheGuilds()
    {
        string first = GuildMadeBy("ann@guild.test", "Dragon Riders");
        Restart("bob@guild.test");
        Wait(SdkGuildHelper.BuySlot(first));
        GuildMadeBy("cid@guild.test", "Sea Wolves");
        OpenHub();
        Run(APIManager.Data.VmListGuildSeason.Fetch());
        var button = new GameObject("ButtonGuildSeason").AddComponent<ButtonGuildSeason>();
        Field<Lean.Gui.LeanButton>(button, "btnClick").OnClick.Invoke();
        var season = Screen<GuildSeasonWindow>(UINameType.GuildSeasonWindow);
        var board = Field<LeaderboardGuildSeasonPanel>(season, "panelLeaderboard");
        board.Open(); // what the Leaderboard tab's toggle does (the toggles are the prefab's)
        // The rows the panel hands its scroller (the row cells are the prefab's).
        Assert.True(Until(() => board.GetNumberOfCells(null) == 2));
        Assert.Equal(new[] { "Dragon Riders", "Sea Wolves" }, Field<List<GuildScoreData>>(board, "ListData").Select(r => r.guild.name));
    }

    // ---- rules the jobs rest on ----

    // G2: a guild name outside 6-25 characters is refused before anything reaches the chain.
    [Fact]
    public void CreateWindowRefusesAShortName()
    {
        Login("ann@guild.test");
        OpenHub();
        Field<UnityEngine.UI.Button>(Browser, "buttonCreateGuild").onClick.Invoke();
        var create = Screen<CreateGuildWindow>(UINameType.CreateGuildWindow);
        Field<TMP_InputField>(create, "inputFieldGuildName").text = "Drag";
        create.OnClickCreateGuild();

        Assert.Contains("Guild name must have 6 to 25 characters", Toasts());
        Assert.True(create.IsVisible);
        Assert.Empty(Wait(SdkGuildHelper.GetLeaderboard("members")).data);
    }

    // G5: level up is refused while the guild lacks the trophies the next level asks for.
    [Fact]
    public void LevelUpIsRefusedWithoutTheTrophies()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        var office = OpenOffice();
        var basic = Field<GuildDetailBasicInfo>(Field<GuildOfficeDetail>(office, "guildOfficeDetail"), "guildDetailBasicInfo");
        Assert.False(Field<UnityEngine.UI.Button>(basic, "buttonLevelUp").interactable);
        Field<UnityEngine.UI.Button>(basic, "buttonLevelUp").onClick.Invoke();
        Field<Lean.Gui.LeanButton>(Screen<LevelUpGuildWindow>(UINameType.LevelUpGuildWindow), "buttonLevelUp").OnClick.Invoke();

        Assert.True(Until(() => Toasts().Contains("You don't have enough resources to upgrade your guild")));
        Assert.Equal(1, TestHost.Server.Guilds[guildId].level);
    }

    // G6: the guild's owner may not sell all of his fractions.
    [Fact]
    public void OwnerCannotSellAllHisFractions()
    {
        string guildId = GuildMadeBy("ann@guild.test", "Dragon Riders");
        Wait(SdkGuildHelper.BuyShares(guildId, 1));
        var window = (GuildWindow)ui.GetWindow(nameof(UINameType.GuildWindow));
        Field<TabBar>(window, "tabBar").SelectTab(1, true);
        var shares = Field<GuildProfileMySharesTab>(Field<GuildUserProfile>(window, "guildUserProfile"), "mySharesTab");
        Assert.True(Until(() => shares.GetDataCount() == 1));
        shares.OnItemSellSharesClicked(0);
        var fractions = Screen<GuildSellBuyFractionWindow>(UINameType.SellBuyFractionWindow);
        Field<Lean.Gui.LeanButton>(fractions, "buttonConfirm").OnClick.Invoke();

        Assert.True(Until(() => Confirms().Contains("You cannot sell all of your Fractions if you are owner of this guild.")));
        Assert.Equal(1, Wait(GuildTech.GetMyShareOfGuild(guildId)));
    }

    // ---- helpers ----

    private GuildBrowser Browser => Field<GuildBrowser>(ui.GetWindow(nameof(UINameType.GuildWindow)), "guildBrowser");

    private static string MyName() => SdkGuildHelper.GetUserName(APIManager.Data.VmMyInfo.MyInfo);

    // A guild made by the given player through the hub's create window; answers its id.
    private string GuildMadeBy(string email, string name)
    {
        Restart(email);
        OpenHub();
        CreateGuild(name);
        return GuildTech.MyGuild.Data._id;
    }

    // The player opens the game on his own device: a fresh main menu, logged in as him.
    private void Restart(string email)
    {
        if (ui != null)
        {
            UnityEngine.Object.Destroy(ui.gameObject);
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<MainMenuSceneController>().gameObject);
            ui = null;
            EngineLoop.RunFrames(2);
        }
        Login(email);
    }

    private GuildOffice OpenOffice()
    {
        var window = OpenHub();
        Field<TabBar>(window, "tabBar").SelectTab(2, true);
        var office = Field<GuildOffice>(window, "guildOffice");
        Assert.True(Until(() => Texts(Field<GuildOfficeDetail>(office, "guildOfficeDetail")).Contains(GuildTech.MyGuild.Data.name)));
        EngineLoop.RunFrames(20);
        return office;
    }

    private GuildChatWindow OpenChat()
    {
        var office = OpenOffice();
        Field<UnityEngine.UI.Button>(office, "buttonChat").onClick.Invoke();
        return Screen<GuildChatWindow>(UINameType.GuildChatWindow);
    }

    // The texts of each shown cell of type T under root (a cell that made its canvas group transparent is hidden).
    private static List<List<string>> Cells<T>(Component root) where T : Component =>
        root.GetComponentsInChildren<T>(false).Where(c => c.gameObject.activeInHierarchy && c.GetComponentsInChildren<CanvasGroup>(true).All(g => g.alpha > 0))
            .Select(c => Texts(c)).ToList();

    private List<string> Toasts() =>
        opened.Where(o => o.windowType == UINameType.Toast).Select(o => ((ToastProperties)o.properties).txtContent).ToList();

    private bool Opened(UINameType id) => opened.Any(o => o.windowType == id);

    // The messages of the confirm popups on screen.
    private static List<string> Confirms() =>
        UnityEngine.Object.FindObjectsOfType<Game.UI.ConfirmPopup>().Where(c => c.gameObject.activeInHierarchy).Select(c => Field<TMP_Text>(c, "TextContent").text).ToList();

    private static void PressConfirm(string label)
    {
        Game.UI.ConfirmPopup popup = null;
        Assert.True(Until(() => (popup = UnityEngine.Object.FindObjectsOfType<Game.UI.ConfirmPopup>().FirstOrDefault(c => c.gameObject.activeInHierarchy && Field<TMP_Text>(c, "TextConfirm").text == label)) != null));
        Field<Doozy.Runtime.UIManager.Components.UIButton>(popup, "ButtonConfirm").onClickEvent.Invoke();
    }

    // Logs in as the game does: the Mirai ID, then the game server with its token (registering the account the first time).
    private void Login(string email)
    {
        var token = Wait(SdkGuildHelper.LoginWithEmailPassword(email, "secret"));
        if (!serverTokens.TryGetValue(email, out var access))
        {
            var data = Run(APIGame.CheckLinkedMiraiID(token.access_token)) ? Run(APIGame.LoginByMiraiID(token.access_token))
                : Run(APIGame.RegisterByMiraiId(token.access_token));
            serverTokens[email] = access = data.access_token;
        }
        APIManager.Data.tokenData.access_token = access;
        Run(APIManager.Data.VmMyInfo.FetchMyInfo());
    }

    // The main menu scene's UI: a MainMenuUiManager over a UIFrame holding the guild screens, and its scene controller.
    private GuildWindow OpenHub()
    {
        if (ui == null)
        {
            if (CombatSystem.Content.ContentManager.Instance == null) LoadContent(); // else kept from the InitResource scene
            var root = new GameObject("MainMenuUiManager");
            root.SetActive(false);
            root.AddComponent<UIFrame>();
            ui = root.AddComponent<MainMenuUiManager>();
            var layouts = (System.Collections.IList)typeof(BaseUIManager).GetField("layoutDefinition", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui);
            foreach (var id in Screens)
            {
                var name = ScreenClass.TryGetValue(id, out var n) ? n : id.ToString();
                var type = typeof(GuildWindow).Assembly.GetTypes().First(t => t.Name == name && typeof(IUIScreenController).IsAssignableFrom(t));
                var child = new GameObject(id.ToString());
                child.transform.SetParent(root.transform, false);
                child.AddComponent(type);
                layouts.Add(new BaseUIManager.UIDefineData { layoutName = id, layoutGameObject = child });
            }
            var scene = new GameObject("MainMenuSceneController");
            scene.SetActive(false);
            var controller = scene.AddComponent<MainMenuSceneController>();
            typeof(MainMenuSceneController).GetField("mainMenuUiManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, ui);
            root.SetActive(true);
            scene.SetActive(true);
            EngineLoop.RunFrames(3);
        }
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.GuildWindow));
        var window = (GuildWindow)ui.GetWindow(nameof(UINameType.GuildWindow));
        Assert.True(Until(() => window.IsVisible));
        EngineLoop.RunFrames(20);
        return window;
    }

    private void CreateGuild(string name)
    {
        Field<UnityEngine.UI.Button>(Field<GuildBrowser>(ui.GetWindow(nameof(UINameType.GuildWindow)), "guildBrowser"), "buttonCreateGuild").onClick.Invoke();
        var create = Screen<CreateGuildWindow>(UINameType.CreateGuildWindow);
        Field<TMP_InputField>(create, "inputFieldGuildName").text = name;
        Field<TMP_InputField>(create, "inputFieldGuildDescription").text = "We fly.";
        create.OnClickCreateGuild();
        Assert.True(Until(() => SdkGuildHelper.HasGuild()));
        Assert.True(Until(() => Texts(Field<GuildBrowserItem>(Browser, "currentGuildItem")).Contains(name))); // the hub shows it as mine
    }

    private T Screen<T>(UINameType id) where T : Component
    {
        var screen = (T)ui.GetWindow(id.ToString());
        Assert.True(Until(() => ((IUIScreenController)screen).IsVisible), id + " did not open");
        return screen;
    }

    // What the player reads under an object: the texts of its active labels.
    private static List<string> Texts(Component c) =>
        c.GetComponentsInChildren<TMP_Text>(false).Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToList();
}
