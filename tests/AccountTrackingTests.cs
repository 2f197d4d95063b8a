using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Game.UI;
using ThirdPartyServices.Firebase;
using TMPro;
using Tracking;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestHost;

// The profile panel (rename, avatar, Mirai ID link, gift code, delete, logout, a 401 answer), the
// settings window, Firebase and the environment choice, Airbridge and deep links, the game's own tracking queue, the cheat
// panels, and the main menu's remote-config features, from the start against the server stand-in.
public class AccountTrackingTests
{
    /// <summary>
    /// Every OpenWindow event data posted since this test began; Toasts() and the gift-code reward
    /// check read from it.
    /// </summary>
    private readonly List<OpenWindowEventData> opened = new List<OpenWindowEventData>();

    public AccountTrackingTests()
    {
        TestHost.Begin();
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, o => opened.Add((OpenWindowEventData)o));
    }

    // ---- The profile panel that the main menu's user-info button opens ----

    [Fact]
    public void RenameIsSavedOnTheServerAndAnEmptyNameIsRefused()
    {
        var panel = OpenProfile(ToMainMenu(miraiId: "ann@account.test"));
        var name = Field<TMP_InputField>(panel, "ipfUserName");
        var before = Me.DisplayName;
        Assert.Equal(before, name.text);
        Assert.StartsWith("Mirai ID: ", Text(panel, "txtMiraiId"));
        // A player who signs in with a linked ID gets no connect button; the guest test checks the
        // opposite case.
        Assert.False(Field<Button>(panel, "btnConnectMiraiId").gameObject.activeInHierarchy);

        // A name of only spaces is refused before any request is made: the field falls back to the
        // old name and no nickname is stored.
        Rename(panel, "   ");
        Assert.Contains("Invalid Name", Toasts());
        Assert.Equal(before, name.text);
        Assert.Null(Me.extra_data.nickname);

        Rename(panel, "Kestrel");
        Assert.True(Until(() => Toasts().Contains("Change name success")));
        Assert.Equal("Kestrel", Me.extra_data.nickname);
        Assert.Equal("Kestrel", name.text);
        Assert.True(Until(() => Text(Shown<MainMenuWindow>(), "txtUserName") == "Kestrel"));
        // 200 is the gem count this player starts with, and the gift-code test builds on the same
        // figure (200 + 100 = 300).
        Assert.Equal(200, Me.gem); // the first rename is free

        Rename(panel, "Falcon"); // the next one costs gems: the panel asks first
        // The test stops at the question and never answers it, so the 80 gems stay unspent and the
        // name stays Kestrel.
        Assert.Contains("80", ConfirmText());
    }

    [Fact]
    public void AvatarChosenAmongOwnHeroesIsSaved()
    {
        var panel = OpenProfile(ToMainMenu(miraiId: "ann@account.test"));
        Tap(Field<Button>(panel, "btnAvatar"));
        var picker = Shown<PanelAvatar>();
        Assert.True(Until(() => Me.extra_data.avatar_code == "101001")); // none yet: the first own hero's

        var cells = Field<List<Avatar>>(picker, "avatars");
        // The picker lists only the player's own heroes, in this order; the first cell is marked
        // as selected because the saved avatar code now matches it.
        Assert.Equal(new[] { 101001, 101002 }, cells.Select(c => c.CharacterData.CharID));
        Assert.True(cells[0].GoSelected.activeSelf);
        var second = cells[1];
        // Choose only marks the cell as being chosen; nothing is saved until Ok, after which the
        // selected mark moves from the first cell to the second.
        Tap(Field<Button>(second, "btnChoose"));
        Assert.True(second.GoChoosing.activeSelf);
        Tap(Field<Button>(picker, "btnOk"));
        Assert.True(Until(() => Me.extra_data.avatar_code == "101002"));
        Assert.True(Until(() => second.GoSelected.activeSelf && !cells[0].GoSelected.activeSelf));
    }

    [Fact]
    public void GuestLinksAMiraiIdFromTheProfile()
    {
        // Without a linked ID the player is a guest, so the ID line is hidden and the connect
        // button shows.
        var panel = OpenProfile(ToMainMenu());
        Assert.False(Field<TMP_Text>(panel, "txtMiraiId").gameObject.activeInHierarchy);
        var connect = Field<Button>(panel, "btnConnectMiraiId");
        Tap(connect);
        var link = Shown<PanelLinkMiraiId>();

        var login = Field<LoginMiraiIDPanel>(link, "panelLoginMiraiID");
        Field<TMP_InputField>(login, "ipfLogin").text = "bo@account.test";
        Field<TMP_InputField>(login, "ipfPassword").text = "secret";
        Tap(Field<Button>(login, "btnLogin"));
        Assert.True(Until(() => Text(panel, "txtMiraiId").StartsWith("Mirai ID: ") && Field<TMP_Text>(panel, "txtMiraiId").gameObject.activeInHierarchy));
        Assert.NotNull(Me.mirai_id);
        // The guest id stays this device's id, so the login attached the ID to the same account
        // instead of switching to another one.
        Assert.Equal(Me.guest_id, PetopiaExtentions.DeviceID);
        // Once the link succeeds, the link panel closes while the profile stays open with its ID
        // line shown and its connect button gone.
        Assert.False(connect.gameObject.activeInHierarchy);
        Assert.False(link.gameObject.activeInHierarchy);
        Assert.True(panel.gameObject.activeInHierarchy);
    }

    [Fact]
    public void GiftCodeWelcomeRewardsOnceAndOtherCodesAreRefused()
    {
        var gift = OpenGiftCode(OpenProfile(ToMainMenu(miraiId: "ann@account.test")));

        Redeem(gift, "WELCOME");
        Assert.True(Until(() => opened.Any(o => o.windowType == UINameType.RewardCollectedPopup)));
        // The popup's items are pairs of item id and amount.
        var reward = (RewardCollectedPopupProperties)opened.Last(o => o.windowType == UINameType.RewardCollectedPopup).properties;
        Assert.Contains(new KeyValuePair<int, int>(ScriptableUserInventory.gemId, 100), reward.items);
        Assert.Contains(new KeyValuePair<int, int>(ScriptableUserInventory.coinId, 1000), reward.items);
        // 300 = the 200 starting gems + the code's 100; the client's copy in VmMyInfo shows the
        // same figure.
        Assert.Equal(300, Me.gem);
        Assert.Equal(300, APIManager.Data.VmMyInfo.MyInfo.gem);

        // A reused code and an unknown code each answer only with a confirm message, and the gem
        // count does not move.
        Redeem(gift, "WELCOME");
        Assert.Equal("This gift code has already been used", Confirm());
        Redeem(gift, "NOPE");
        Assert.Equal("Invalid gift code", Confirm());
        Assert.Equal(300, Me.gem);
    }

    [Fact]
    public void LogoutClearsTheTokensAndReturnsToInitResource()
    {
        var panel = OpenProfile(ToMainMenu(miraiId: "ann@account.test"));
        Tap(Field<Button>(panel, "btnLogout"));
        Assert.Equal("Are you sure you want to log out of Petopia?", Confirm());
        AssertBackAtInitResourceLoggedOut();
    }

    [Fact]
    public void DeletingTheAccountOutsideProductionRemovesItAndLogsOut()
    {
        try
        {
            // The console lists this version as an alpha-test build: the delete button shows.
            PublishRemoteConfig("environment", "{\"android\":{\"production\":[],\"alpha_test\":[\"" + Application.version + "\"]}}");
            var panel = OpenProfile(ToMainMenu(miraiId: "ann@account.test"));
            // The id is read before deleting, because afterwards the account no longer exists.
            int id = Me.id;
            Tap(Field<Button>(panel, "btnDeleteAccount"));
            Assert.Equal("Are you sure you want to delete this account?", Confirm());
            AssertBackAtInitResourceLoggedOut();
            Assert.False(TestHost.Server.Players.ContainsKey(id));
        }
        finally
        {
            // Restores the default list, so later tests run this build as production again.
            RestoreRemoteConfig();
        }
    }

    [Fact]
    public void AnUnauthorizedAnswerShowsTheNoticeAndReturnsToInitResource()
    {
        var gift = OpenGiftCode(OpenProfile(ToMainMenu(miraiId: "ann@account.test")));
        // Under the default remote config this build counts as production, so deletion is not
        // offered here.
        Assert.False(Field<Button>(Shown<PanelUserProfiler>(), "btnDeleteAccount").gameObject.activeInHierarchy); // production
        // With no access token left on the server, the next request is answered as unauthorized.
        TestHost.Server.AccessTokens.Clear(); // the session ended on the server (the account logged in elsewhere)
        // Any authenticated request would do; redeeming a code simply triggers one.
        Redeem(gift, "WELCOME");
        Assert.Equal("This account was logged in on another device!", Confirm());
        AssertBackAtInitResourceLoggedOut();
    }

    // ---- Firebase at BeforeSplash, and the remote config's environment list read at InitResource ----

    [Fact]
    public void FirebaseStartsAndRemoteConfigChoosesTheEnvironment()
    {
        try
        {
            Assert.False(APIManager.Config.forceDev);
            // Starting from Dev means a switch to Production can only come from the remote config
            // read at InitResource.
            APIManager.Config.Environment = VersionEnvironment.Env.Dev;
            Boot();
            Assert.True(FirebaseService.IsInited);
            Assert.Equal(Firebase.Messaging.FirebaseMessaging.LocalToken, AirbridgeUnity.PushToken); // the push token goes to Airbridge
            // The defaults list no alpha-test build, so this build runs against production.
            Assert.True(Until(() => APIManager.Config.Environment == VersionEnvironment.Env.Production));

            // The console lists this version as an alpha-test build; InitResource (entered again, as after a logout) follows it.
            PublishRemoteConfig("environment", "{\"android\":{\"production\":[],\"alpha_test\":[\"" + Application.version + "\"]}}");
            // Reloading InitResource makes it read the newly published config, so the environment
            // follows the alpha-test list.
            GameSceneManager.Instance.LoadScene(new SceneLoadParameters { SceneType = SceneNameType.InitResource });
            Assert.True(Until(() => APIManager.Config.Environment == VersionEnvironment.Env.AlphaTest));
        }
        finally
        {
            RestoreRemoteConfig();
        }
    }

    // ---- Airbridge at InitResource: its id, once-only first events, and deep links ----

    [Fact]
    public void AirbridgeTracksFirstOpenOnceAndHandsOnPetopiaDeepLinks()
    {
        var before = Tracked("first_open"); // the SDK's log lives as long as the process
        Boot();
        var airbridge = AirBridgeInstance.Instance;
        Assert.True(Until(() => airbridge.Initialized && airbridge.AirBridgeUUID == AirbridgeUnity.LocalUUID));
        Assert.True(Until(() => Tracked("first_open") == before + 1));
        // Posting first_open again through the tracking dispatcher leaves the count unchanged,
        // because the first-open event is sent only once.
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("first_open"));
        Assert.Equal(before + 1, Tracked("first_open"));

        Dictionary<string, string> link = null;
        APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.OnDeepLinkCallback, o => link = (Dictionary<string, string>)o);
        // A link without the game's scheme is not handed on; the three frames give it time to
        // arrive before the test checks that nothing came.
        AirbridgeUnity.OpenDeeplink("https://example.com/?code=OTHER");
        EngineLoop.RunFrames(3);
        Assert.Null(link);
        // A link with the game's scheme is handed on as a dictionary of its query parameters.
        AirbridgeUnity.OpenDeeplink("petopia://?airbridge_referrer=ads&code=FRIEND42");
        Assert.True(Until(() => link != null));
        Assert.Equal("FRIEND42", link["code"]);
        Assert.Equal("ads", link["airbridge_referrer"]);

        Dictionary<string, string> direct = null;
        DeepLinkInstance.OnAirBridgeDeepLinkCallback = d => direct = d;
        // Asserted at once with no frames run, so this route reaches the callback during the call
        // itself.
        Application.SimulateDeepLink("petopia://?airbridge=1&code=AB");
        Assert.Equal("AB", direct["code"]);
        // The callback is static, so it is cleared so that later tests do not write into this
        // test's variable.
        DeepLinkInstance.OnAirBridgeDeepLinkCallback = null;
    }

    // ---- The tracking queue: events cached on the device, sent in batches of numOfEventsPerRequest ----

    [Fact]
    public void TrackedClicksAreBatchedAndReachTheServer()
    {
        TrackingManager.InitAfterSceneLoad(); // what the engine runs after the first scene load: queues "First Open"
        // The batch size comes from the config. With a batch of 10, for example, 8 clicks plus
        // First Open make 9 queued events, one short of a request.
        var batch = APIManager.Config.tracking.numOfEventsPerRequest;
        var tracker = new GameObject("BtnBuyEnergy").AddComponent<UI_ButtonTracker>();
        var button = Field<Button>(tracker, "button");

        for (int i = 0; i < batch - 2; i++) button.onClick.Invoke();
        EngineLoop.RunFrames(20);
        Assert.Empty(TestHost.Server.TrackingLogs); // not a full batch yet
        // Each queued event is one file under persistentDataPath/Tracking, so the file count
        // equals the queue length.
        Assert.Equal(batch - 1, Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Tracking")).Length);

        // This click fills the batch (with 10: 9 clicks + First Open), and the whole batch is sent
        // in one request.
        button.onClick.Invoke();
        Assert.True(Until(() => TestHost.Server.TrackingLogs.Count == batch));
        var events = TestHost.Server.TrackingLogs.ToList();
        Assert.Equal("First Open", events.Single(e => (string)e["eventType"] == "v2mobile_openAppEvent")["eventName"]);
        Assert.Equal(batch - 1, events.Count(e => (string)e["eventType"] == "v2mobile_buttonClickEvent" && ((string)e["eventName"]).EndsWith("BtnBuyEnergy")));
        // Every event carries its own hash, so no event was sent twice.
        Assert.Equal(batch, events.Select(e => (string)e["hash"]).Distinct().Count());
        // The cached files are deleted once the batch is accepted.
        Assert.True(Until(() => Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Tracking")).Length == 0));
    }

    // ---- The main menu's debug menu (the server cheat, the next game's hero and map) and the gameplay cheats ----

    [Fact]
    public void CheatPanelGrantsTheChosenItemOnTheServer()
    {
        ToMainMenu();
        // The true argument includes inactive objects, which is needed because the panel starts
        // hidden.
        var cheat = UnityEngine.Object.FindObjectOfType<APICheatUI>(true);
        Assert.False(cheat.gameObject.activeInHierarchy); // hidden until the debug menu shows it
        Tap(DebugButton("buttonApiCheat"));
        Assert.True(Until(() => cheat.gameObject.activeInHierarchy && cheat.dropdownItem.options.Count > 0));
        Assert.False(cheat.content.activeSelf);
        Tap(cheat.btnCheatOpen);
        Assert.True(cheat.content.activeSelf);

        int gem = Me.gem;
        // The dropdown's options are labelled with item ids, so the option whose text is the gem
        // id selects gems.
        cheat.dropdownItem.value = cheat.dropdownItem.options.FindIndex(o => o.text == ScriptableUserInventory.gemId.ToString());
        cheat.inputFieldItemAmount.text = "50";
        Tap(cheat.btnCheat);
        Assert.True(Until(() => Toasts().Contains("Cheat success")));
        Assert.Equal(gem + 50, Me.gem);
    }

    [Fact]
    public void DebugMenuChoosesTheNextGamesHeroAndMap()
    {
        ToMainMenu();
        Tap(DebugButton("buttonHeroCheat"));
        // There is one toggle for each character, labelled "Character: " plus the character's
        // name.
        var heroes = Shown<HeroCheatPanel>().GetComponentsInChildren<CheatToggle>().Where(t => t.Label.StartsWith("Character: ")).ToArray();
        Assert.Equal(ContentManager.Instance.Storage.CharacterDatas.Count, heroes.Length);
        // A toggle that is off and whose label is unique can be mapped back to exactly one
        // character key.
        var other = heroes.First(t => !t.Toggle.isOn && heroes.Count(h => h.Label == t.Label) == 1); // a name no other character bears
        Tap(other.Toggle);
        // The choice is stored in the shared IntVariable asset that the next game reads.
        Assert.Equal(ContentManager.Instance.Storage.CharacterDatas.Single(c => "Character: " + c.Value.CharacterName == other.Label).Key,
            Resources.Load<ScriptableObjectArchitecture.IntVariable>("Scriptable/Variables/CharacterId").Value);

        Tap(DebugButton("buttonLevelCheat"));
        var maps = Field<Transform>(Shown<LevelCheatPanel>(), "toggleHolder").GetComponentsInChildren<CheatToggle>();
        var id = ContentManager.Instance.Storage.LevelMapConfigs.Keys.First();
        Assert.Equal("None", maps[0].Label);
        // The map list is "None" followed by one toggle for each map config.
        Assert.Equal(ContentManager.Instance.Storage.LevelMapConfigs.Count + 1, maps.Length);
        Tap(maps.Single(t => t.Label == "Map: " + id).Toggle);
        Assert.Equal(id, CheatData.OverrideLevelID);
        // "None" clears the override.
        Tap(maps[0].Toggle);
        Assert.Null(CheatData.OverrideLevelID);
    }

    [Fact]
    public void GameplayCheatsPutTheHeroInGodMode()
    {
        Tap(ToMainMenu().btnCampaign);
        var chapter = Shown<ChapterSelectionWindow>().FirstItem;
        Assert.True(Until(() => chapter.BtnPlay.gameObject.activeInHierarchy), "no play button");
        Tap(chapter.BtnPlay);
        // This step is given a larger limit (60) because starting a campaign run takes longer than
        // a menu step.
        Assert.True(Until(() => GameController.Instance is CampaignGameController c && c.GameControllerStates.LocalPlayer != null, 60), "the run did not start");
        var hero = GameController.Instance.GameControllerStates.LocalPlayer;
        var mods = Shown<ModConfigPanel>();
        Tap(Field<CheatToggle>(mods, "toggleGodMode").Toggle);
        Assert.True(hero.GodMode);
        Tap(Field<CheatToggle>(mods, "toggleOneShot").Toggle);
        Assert.True(hero.OneShotKill);
    }

    // ---- The settings window of the header bar: volumes, language, legal links ----

    [Fact]
    public void SettingsSaveAChangedVolumeAndTheLanguageChosenInTheList()
    {
        ToMainMenu();
        var music = Field<AudioSource>(BGMManager.Instance, "audioSource");
        Assert.True(Until(() => music.isPlaying && string.Equals(music.clip.name, "MainMenu", StringComparison.OrdinalIgnoreCase)), "the main menu theme does not play");
        // The source's volume is the music slider's value times 0.6: 0.8 gives 0.48 here, and 0.25
        // gives 0.15 below.
        Assert.Equal(0.6f * 0.8f, music.volume, 3);
        Tap(Field<Button>(Shown<HeaderBarComponent>(), "buttonSettings"));
        var settings = Shown<SettingWindow>();
        var bgm = Field<Slider>(settings, "sliderBgm");
        Assert.Equal(0.8f, bgm.value, 3);
        Assert.Equal(1f, Field<Slider>(settings, "sliderSfx").value, 3);
        Assert.Equal("English", Text(settings, "textLanguage"));
        Assert.Equal("Version: " + Application.version, Text(settings, "textVersion"));

        bgm.value = 0.25f; // the player drags the sliders
        Field<Slider>(settings, "sliderSfx").value = 0f;
        Assert.Equal(0.6f * 0.25f, music.volume, 3);
        // With the SFX slider at 0, the SFX icon shows its off sprite.
        Assert.Same(Field<Image>(Field<SettingIconStateHandle>(settings, "sfxIcon"), "icon").sprite, Field<Sprite>(Field<SettingIconStateHandle>(settings, "sfxIcon"), "offSprite"));

        // No field names the language button, so it is found by its path in the layout.
        Tap(Control<Button>(settings, "Language/buttonLanguage"));
        var part = Shown<LanguageSelectionPart>();
        EngineLoop.RunFrames(2);
        var cells = part.GetComponentsInChildren<LanguageCell>(false);
        Assert.Equal(new[] { "English", "Tiếng Việt" }, cells.Select(c => Text(c, "textLanguage")));
        Assert.Equal(new[] { true, false }, cells.Select(c => Field<GameObject>(c, "selectObject").activeSelf));
        // Tapping a cell only moves the selection mark; Confirm applies the language and closes
        // the list.
        Tap(Field<Button>(cells[1], "button"));
        Assert.Equal(new[] { false, true }, cells.Select(c => Field<GameObject>(c, "selectObject").activeSelf));
        Tap(Field<Button>(part, "buttonConfirm"));
        Assert.False(part.gameObject.activeSelf);
        Assert.Equal("Tiếng Việt", Text(settings, "textLanguage"));

        // A fresh settings object loaded from storage shows that the values were saved, not just
        // held by the open window.
        var saved = ScriptableObject.CreateInstance<ScriptableGameSettings>();
        saved.LoadData();
        Assert.Equal(0.25f, saved.MusicVolume, 3);
        Assert.Equal(0f, saved.SfxVolume, 3);
        // 1 is the index of the second language in the list.
        Assert.Equal(1, saved.SelectedLanguage);

        // The legal links open the addresses of the settings data.
        var links = new List<string>();
        // Each log line that starts with the OpenURL prefix counts as an opened link; 21 is the
        // length of "Application.OpenURL: ".
        Application.LogCallback onLog = (message, stack, kind) => { if (message.StartsWith("Application.OpenURL: ")) links.Add(message.Substring(21)); };
        Application.logMessageReceived += onLog;
        Tap(Control<Button>(settings, "Legal/buttonTermOfService"));
        Tap(Control<Button>(settings, "Legal/buttonPrivacyPolicy"));
        // The handler is removed so that log lines from later tests are not collected.
        Application.logMessageReceived -= onLog;
        Assert.Equal(new[] { "https://example.com/terms", "https://example.com/privacy" }, links);

        Tap(Control<Button>(settings, "buttonClose"));
        Assert.True(Until(() => !settings.IsVisible));
    }

    // ---- The main menu's features that the remote config switches on (issue 20), reached without an error ----

    [Fact]
    public void MainMenuShowsTheFeaturesTheRemoteConfigSwitchesOnToAMiraiPlayer()
    {
        var errors = new List<string>();
        // Collects every error or exception logged while the main menu starts and its features
        // switch on.
        Application.LogCallback onLog = (message, trace, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(message + trace); };
        Application.logMessageReceived += onLog;
        var menu = ToMainMenu(miraiId: "ann@account.test");
        // Each of these is turned on by the remote config for a player with a linked ID.
        foreach (var entry in new[] { "buttonOpenGuild", "panelGuildSeason", "buttonReferral", "buttonWorldBoss", "panelLunarCheckIn", "panelMysticalShop", "panelLunarEventShop" })
            Assert.True(Until(() => Field<Component>(menu, entry).gameObject.activeInHierarchy), entry + " does not show");
        Assert.False(Field<GameObject>(menu, "reneverseAd").activeInHierarchy); // an ad: off in the console
        Application.logMessageReceived -= onLog;
        // The game's own informational lines are logged as errors.
        Assert.Empty(errors.Where(e => !e.StartsWith("Airbridge ID: ") && !e.StartsWith("ID AIR: ")));
    }

    // ---- Helpers ----

    // The player taps the main menu's user-info button: the profile panel opens.
    private static PanelUserProfiler OpenProfile(MainMenuWindow menu)
    {
        Tap(Field<Button>(menu, "buttonUserInfo"));
        return Shown<PanelUserProfiler>();
    }

    private static PanelGiftCode OpenGiftCode(PanelUserProfiler profile)
    {
        Tap(Field<Button>(profile, "btnGiftCode"));
        return Shown<PanelGiftCode>();
    }

    // The player taps the name's edit button, types and submits.
    private static void Rename(PanelUserProfiler panel, string name)
    {
        // The edit button is tapped first, and then the typed name is submitted as if the player
        // pressed enter.
        Tap(Field<Button>(panel, "btnChangeName"));
        var field = Field<TMP_InputField>(panel, "ipfUserName");
        field.text = name;
        field.OnSubmit(null);
    }

    private static void Redeem(PanelGiftCode gift, string code)
    {
        Field<TMP_InputField>(gift, "ipfCode").text = code;
        // The exchange control is a Lean GUI button, not a UI Button, so it is fetched as that
        // type.
        Tap(Field<Lean.Gui.LeanButton>(gift, "btnExchange"));
    }

    // A control of a layout that no field names, by its path.
    private static T Control<T>(Component root, string path) where T : Component => root.transform.Find(path).GetComponent<T>();

    /// <summary>
    /// The debug buttons are children of the CheatUI object under Buttons; GameObject.Find only
    /// finds active objects, so CheatUI must be active.
    /// </summary>
    private static Button DebugButton(string name) => Control<Button>(GameObject.Find("CheatUI").transform, "Buttons/" + name);

    /// <summary>
    /// The texts of the toasts shown during this test, in the order they opened.
    /// </summary>
    private List<string> Toasts() =>
        opened.Where(o => o.windowType == UINameType.Toast).Select(o => ((ToastProperties)o.properties).txtContent).ToList();

    private static void AssertBackAtInitResourceLoggedOut()
    {
        // Both the running session's token and the stored login data must be empty, so neither
        // keeps the old session.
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
        // Waits until both InitResource is active and Airbridge has finished starting.
        Assert.True(Until(() => SceneManager.GetActiveScene().name == nameof(SceneNameType.InitResource)
            && AirBridgeInstance.Instance != null && AirBridgeInstance.Instance.Initialized));
    }

    private static int Tracked(string category)
    {
        // The count is taken while holding the list's own lock, so it reads the list at a single
        // moment.
        lock (AirbridgeUnity.TrackedEvents) return AirbridgeUnity.TrackedEvents.Count(e => e.Category == category);
    }
}
