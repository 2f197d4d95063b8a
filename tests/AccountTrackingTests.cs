using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CombatSystem.Content;
using Game.UI;
using ThirdPartyServices.Firebase;
using TMPro;
using Tracking;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestHost;

// L2, TR1-TR3, X1: the profile panel (rename, avatar, Mirai ID and wallet links, gift code, delete, logout, a 401
// answer), Firebase and the environment choice, Airbridge and deep links, the game's own tracking queue, and the cheat
// panels, against the server stand-in.
public class AccountTrackingTests
{
    private readonly List<OpenWindowEventData> opened = new List<OpenWindowEventData>();
    private int playerId;

    public AccountTrackingTests()
    {
        TestHost.Begin();
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, o => opened.Add((OpenWindowEventData)o));
    }

    // ---- L2: the profile panel that MainMenuWindow.OnUserInfoClicked opens ----

    [Fact]
    public void RenameIsSavedOnTheServerAndAnEmptyNameIsRefused()
    {
        var me = Login();
        var panel = OpenProfile();
        var name = Field<TMP_InputField>(panel, "ipfUserName");
        Assert.Equal(me.Name, name.text);

        Rename(panel, "   ");
        Assert.Contains("Invalid Name", Toasts());
        Assert.Equal(me.Name, name.text);
        Assert.Null(Player().extra_data.nickname);

        Rename(panel, "Kestrel");
        Assert.True(Until(() => Toasts().Contains("Change name success")));
        Assert.Equal("Kestrel", Player().extra_data.nickname);
        Assert.Equal("Kestrel", name.text);
        Assert.Equal("Kestrel", APIManager.Data.VmMyInfo.MyInfo.Name);
        Assert.Equal(200, Player().gem); // the first rename is free

        Rename(panel, "Falcon"); // the next one costs gems: the panel asks first
        Assert.Contains("80", ConfirmText());
    }

    [Fact]
    public void AvatarChosenAmongOwnHeroesIsSaved()
    {
        Login();
        LoadContent();
        Run(APIManager.Data.VmListHero.ReloadHeroList());
        var panel = OpenProfile();
        Field<Button>(panel, "btnAvatar").onClick.Invoke();
        var picker = Field<PanelAvatar>(panel, "panelAvatar");
        Assert.True(picker.gameObject.activeInHierarchy);
        Assert.True(Until(() => Player().extra_data.avatar_code == "101001")); // none yet: the first own hero's

        var cells = Field<List<Avatar>>(picker, "avatars");
        Assert.Equal(new[] { 101001, 101002 }, cells.Select(c => c.CharacterData.CharID));
        var second = cells[1];
        Field<Button>(second, "btnChoose").onClick.Invoke();
        Assert.True(second.GoChoosing.activeSelf);
        Field<Button>(picker, "btnOk").onClick.Invoke();
        Assert.True(Until(() => Player().extra_data.avatar_code == "101002"));
        Assert.True(Until(() => second.GoSelected.activeSelf && !cells[0].GoSelected.activeSelf));
    }

    [Fact]
    public void GuestLinksAMiraiIdFromTheProfile()
    {
        Remember(LoginAsGuest());
        var panel = new GameObject("PanelUserProfiler").AddComponent<PanelUserProfiler>();
        panel.Open();
        var connect = Field<Button>(panel, "btnConnectMiraiId");
        Assert.True(connect.gameObject.activeSelf);
        connect.onClick.Invoke();
        var link = Field<PanelLinkMiraiId>(panel, "panelLinkMiraiId");
        Assert.True(link.gameObject.activeSelf);

        var login = Field<LoginMiraiIDPanel>(link, "panelLoginMiraiID");
        Field<TMP_InputField>(login, "ipfLogin").text = "bo@account.test";
        Field<TMP_InputField>(login, "ipfPassword").text = "secret";
        Field<Button>(login, "btnLogin").onClick.Invoke();
        Assert.True(Until(() => Field<TMP_Text>(panel, "txtMiraiId").text.StartsWith("Mirai ID: ")));
        Assert.NotNull(Player().mirai_id);
        Assert.Equal(Player().guest_id, PetopiaExtentions.DeviceID);
        Assert.False(connect.gameObject.activeSelf);
        Assert.False(link.gameObject.activeSelf);
    }

    [Fact]
    public void GiftCodeWelcomeRewardsOnceAndOtherCodesAreRefused()
    {
        Login();
        var gift = OpenGiftCode(OpenProfile());

        Redeem(gift, "WELCOME");
        Assert.True(Until(() => opened.Any(o => o.windowType == UINameType.RewardCollectedPopup)));
        var reward = (RewardCollectedPopupProperties)opened.Last(o => o.windowType == UINameType.RewardCollectedPopup).properties;
        Assert.Contains(new KeyValuePair<int, int>(ScriptableUserInventory.gemId, 100), reward.items);
        Assert.Contains(new KeyValuePair<int, int>(ScriptableUserInventory.coinId, 1000), reward.items);
        Assert.Equal(300, Player().gem);
        Assert.Equal(300, APIManager.Data.VmMyInfo.MyInfo.gem);

        Redeem(gift, "WELCOME");
        Assert.Equal("This gift code has already been used", Confirm());
        Redeem(gift, "NOPE");
        Assert.Equal("Invalid gift code", Confirm());
        Assert.Equal(300, Player().gem);
    }

    [Fact]
    public void LogoutClearsTheTokensAndReturnsToInitResource()
    {
        Login();
        Start.Scenes.Install();
        var panel = OpenProfile();
        Field<Button>(panel, "btnLogout").onClick.Invoke();
        Assert.Equal("Are you sure you want to log out of Petopia?", Confirm());
        AssertBackAtInitResourceLoggedOut();
    }

    [Fact]
    public void DeletingTheAccountOutsideProductionRemovesItAndLogsOut()
    {
        APIManager.Config.Environment = VersionEnvironment.Env.Dev;
        Login();
        Start.Scenes.Install();
        var delete = Field<Button>(OpenProfile(), "btnDeleteAccount");
        Assert.True(delete.gameObject.activeSelf);
        delete.onClick.Invoke();
        Assert.Equal("Are you sure you want to delete this account?", Confirm());
        AssertBackAtInitResourceLoggedOut();
        Assert.False(TestHost.Server.Players.ContainsKey(playerId));
    }

    [Fact]
    public void AnUnauthorizedAnswerShowsTheNoticeAndReturnsToInitResource()
    {
        Login();
        Start.Scenes.Install();
        var gift = OpenGiftCode(OpenProfile());
        TestHost.Server.AccessTokens.Clear(); // the session ended on the server (the account logged in elsewhere)
        Redeem(gift, "WELCOME");
        Assert.Equal("This account was logged in on another device!", Confirm());
        AssertBackAtInitResourceLoggedOut();
    }

    // ---- TR1: Firebase at BeforeSplash, and the remote config's environment list read at InitResource ----

    [Fact]
    public void FirebaseStartsAndRemoteConfigChoosesTheEnvironment()
    {
        try
        {
            Assert.False(APIManager.Config.forceDev);
            APIManager.Config.Environment = VersionEnvironment.Env.Dev;
            Boot();
            Assert.True(FirebaseService.IsInited);
            Assert.Equal(Firebase.Messaging.FirebaseMessaging.LocalToken, AirbridgeUnity.PushToken); // the push token goes to Airbridge
            // The defaults list no alpha-test build, so this build runs against production.
            Assert.True(Until(() => APIManager.Config.Environment == VersionEnvironment.Env.Production));

            // The console lists this version as an alpha-test build; InitResource (entered again, as after a logout) follows it.
            PublishRemoteConfig("environment", "{\"android\":{\"production\":[],\"alpha_test\":[\"" + Application.version + "\"]}}");
            GameSceneManager.Instance.LoadScene(new SceneLoadParameters { SceneType = SceneNameType.InitResource });
            Assert.True(Until(() => APIManager.Config.Environment == VersionEnvironment.Env.AlphaTest));
        }
        finally
        {
            RestoreRemoteConfig();
        }
    }

    // ---- TR2: Airbridge at InitResource: its id, once-only first events, and deep links ----

    [Fact]
    public void AirbridgeTracksFirstOpenOnceAndHandsOnPetopiaDeepLinks()
    {
        var before = Tracked("first_open"); // the SDK's log lives as long as the process
        Boot();
        var airbridge = AirBridgeInstance.Instance;
        Assert.True(Until(() => airbridge.Initialized && airbridge.AirBridgeUUID == AirbridgeUnity.LocalUUID));
        Assert.True(Until(() => Tracked("first_open") == before + 1));
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("first_open"));
        Assert.Equal(before + 1, Tracked("first_open"));

        Dictionary<string, string> link = null;
        APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.OnDeepLinkCallback, o => link = (Dictionary<string, string>)o);
        AirbridgeUnity.OpenDeeplink("https://example.com/?code=OTHER");
        EngineLoop.RunFrames(3);
        Assert.Null(link);
        AirbridgeUnity.OpenDeeplink("petopia://?airbridge_referrer=ads&code=FRIEND42");
        Assert.True(Until(() => link != null));
        Assert.Equal("FRIEND42", link["code"]);
        Assert.Equal("ads", link["airbridge_referrer"]);

        Dictionary<string, string> direct = null;
        DeepLinkInstance.OnAirBridgeDeepLinkCallback = d => direct = d;
        Application.SimulateDeepLink("petopia://?airbridge=1&code=AB");
        Assert.Equal("AB", direct["code"]);
        DeepLinkInstance.OnAirBridgeDeepLinkCallback = null;
    }

    // ---- TR3: the tracking queue: events cached on the device, sent in batches of numOfEventsPerRequest ----

    [Fact]
    public void TrackedClicksAreBatchedAndReachTheServer()
    {
        TrackingManager.InitAfterSceneLoad(); // what the engine runs after the first scene load: queues "First Open"
        var batch = APIManager.Config.tracking.numOfEventsPerRequest;
        var tracker = new GameObject("BtnBuyEnergy").AddComponent<UI_ButtonTracker>();
        var button = Field<Button>(tracker, "button");

        for (int i = 0; i < batch - 2; i++) button.onClick.Invoke();
        EngineLoop.RunFrames(20);
        Assert.Empty(TestHost.Server.TrackingLogs); // not a full batch yet
        Assert.Equal(batch - 1, Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Tracking")).Length);

        button.onClick.Invoke();
        Assert.True(Until(() => TestHost.Server.TrackingLogs.Count == batch));
        var events = TestHost.Server.TrackingLogs.ToList();
        Assert.Equal("First Open", events.Single(e => (string)e["eventType"] == "v2mobile_openAppEvent")["eventName"]);
        Assert.Equal(batch - 1, events.Count(e => (string)e["eventType"] == "v2mobile_buttonClickEvent" && ((string)e["eventName"]).EndsWith("BtnBuyEnergy")));
        Assert.Equal(batch, events.Select(e => (string)e["hash"]).Distinct().Count());
        Assert.True(Until(() => Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Tracking")).Length == 0));
    }

    // ---- X1: the server cheat panel of development builds ----

    [Fact]
    public void CheatPanelGrantsTheChosenItemOnTheServer()
    {
        Login();
        LoadContent();
        var cheat = new GameObject("APICheatUI").AddComponent<APICheatUI>();
        Assert.False(cheat.gameObject.activeSelf); // hidden until the debug menu shows it
        cheat.gameObject.SetActive(true);
        EngineLoop.RunFrames(2);
        Assert.False(cheat.content.activeSelf);
        cheat.btnCheatOpen.onClick.Invoke();
        Assert.True(cheat.content.activeSelf);

        cheat.dropdownItem.value = cheat.dropdownItem.options.FindIndex(o => o.text == ScriptableUserInventory.gemId.ToString());
        cheat.inputFieldItemAmount.text = "50";
        cheat.btnCheat.onClick.Invoke();
        Assert.True(Until(() => Toasts().Contains("Cheat success")));
        Assert.Equal(250, Player().gem);
    }

    [Fact]
    public void LevelCheatPanelOverridesTheNextMapUntilNoneIsChosen()
    {
        LoadContent();
        var panel = new GameObject("LevelCheatPanel").AddComponent<LevelCheatPanel>();
        var maps = Field<Transform>(panel, "toggleHolder").GetComponentsInChildren<CheatToggle>(true);
        var id = ContentManager.Instance.Storage.LevelMapConfigs.Keys.First();
        Assert.Equal("None", maps[0].Label);
        Assert.Equal(ContentManager.Instance.Storage.LevelMapConfigs.Count + 1, maps.Length);

        maps.Single(t => t.Label == "Map: " + id).Toggle.isOn = true;
        Assert.Equal(id, CheatData.OverrideLevelID);
        maps[0].Toggle.isOn = true;
        Assert.Null(CheatData.OverrideLevelID);
    }

    // ---- helpers ----

    // Logs in with a Mirai ID, as LoginWindowController does.
    private DataMyInfo Login(string email = "ann@account.test") => Remember(LoginWithMirai(email));

    // The player is kept by id: the server's record is read after a logout, or once the account is deleted.
    private DataMyInfo Remember(DataMyInfo me)
    {
        playerId = me.id;
        return me;
    }

    private GameServer.Player Player() => TestHost.Server.Players[playerId];

    // The panel is a serialized child of MainMenuWindow, whose user-info button calls Open(). The player links the
    // account's wallet there first (the panel then shows the Mirai ID and wallet rows).
    private static PanelUserProfiler OpenProfile()
    {
        var panel = new GameObject("PanelUserProfiler").AddComponent<PanelUserProfiler>();
        panel.Open();
        Field<Button>(panel, "btnConnectWallet").onClick.Invoke();
        Assert.True(Until(() => Field<TMP_Text>(panel, "txtWalletAddress").text.StartsWith("Mirai Wallet: 0x")));
        Assert.StartsWith("Mirai ID: ", Field<TMP_Text>(panel, "txtMiraiId").text);
        Assert.True(panel.gameObject.activeInHierarchy);
        return panel;
    }

    private static PanelGiftCode OpenGiftCode(PanelUserProfiler profile)
    {
        Field<Button>(profile, "btnGiftCode").onClick.Invoke();
        var gift = Field<PanelGiftCode>(profile, "panelGiftCode");
        Assert.True(gift.gameObject.activeInHierarchy);
        return gift;
    }

    // The player taps the name, types and submits.
    private static void Rename(PanelUserProfiler panel, string name)
    {
        Field<Button>(panel, "btnChangeName").onClick.Invoke();
        var field = Field<TMP_InputField>(panel, "ipfUserName");
        field.text = name;
        field.OnSubmit(null);
    }

    private static void Redeem(PanelGiftCode gift, string code)
    {
        Field<TMP_InputField>(gift, "ipfCode").text = code;
        var exchange = Field<Lean.Gui.LeanButton>(gift, "btnExchange");
        Assert.True(exchange.interactable);
        exchange.OnClick.Invoke();
    }

    private List<string> Toasts() =>
        opened.Where(o => o.windowType == UINameType.Toast).Select(o => ((ToastProperties)o.properties).txtContent).ToList();

    private static void AssertBackAtInitResourceLoggedOut()
    {
        Assert.True(Until(() => SceneManager.GetActiveScene().name == nameof(SceneNameType.InitResource)));
        Assert.True(string.IsNullOrEmpty(APIManager.Data.tokenData.access_token));
        Assert.True(string.IsNullOrEmpty(LoginSavedDataHerlper.GetSavedData().accessToken));
        Assert.True(string.IsNullOrEmpty(LoginSavedDataHerlper.GetSavedData().refreshToken));
    }

    // Unity loads the first scene: BeforeSplash starts Firebase and goes on to InitResource, which starts Airbridge.
    private static void Boot()
    {
        Start.Scenes.Install();
        SceneManager.LoadScene(nameof(SceneNameType.BeforeSplash));
        Assert.True(Until(() => SceneManager.GetActiveScene().name == nameof(SceneNameType.InitResource)
            && AirBridgeInstance.Instance != null && AirBridgeInstance.Instance.Initialized));
    }

    private static int Tracked(string category)
    {
        lock (AirbridgeUnity.TrackedEvents) return AirbridgeUnity.TrackedEvents.Count(e => e.Category == category);
    }
}
