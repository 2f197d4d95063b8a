using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Content.CSV;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using deVoid.UIFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestHost;

// S1-S4 and L1: the start's scene table drives the game from BeforeSplash through loading, login and the main menu
// into a gameplay scene, as the start runs it.
public class StartTests
{
    public StartTests()
    {
        Begin();
        Start.Scenes.Install();
    }

    // ---- S1: the splash sets up the app and loads InitResource behind the scene loading screen ----

    [Fact]
    public void SplashSetsUpTheAppAndLoadsInitResourceBehindTheLoadingScreen()
    {
        SceneManager.LoadScene(nameof(SceneNameType.BeforeSplash));
        EngineLoop.RunFrames(2);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BeforeSpashSceneController>());
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);

        Assert.True(Until(() => GameSceneManager.Instance.CurrentActiveScene == SceneNameType.InitResource), "InitResource was not loaded");
        Assert.Equal(nameof(SceneNameType.InitResource), SceneManager.GetActiveScene().name);
        Assert.True(Time.time >= 3.5f, "the splash did not wait its 3.5 s");
        Assert.Null(UnityEngine.Object.FindObjectOfType<BeforeSpashSceneController>());
        Shown<SceneLoadingScreen>();
        Assert.NotNull(OverlayUI.Instance);
    }

    // ---- S2: InitResource loads content and SDKs, hides the loading screens and opens the login window ----

    [Fact]
    public void InitResourceLoadsContentAndOpensTheLoginWindow()
    {
        SceneManager.LoadScene(nameof(SceneNameType.BeforeSplash));
        Shown<LoginWindow>();
        Assert.Equal(SceneNameType.InitResource, GameSceneManager.Instance.CurrentActiveScene);
        Assert.True(ContentManager.Instance.Initialized);
        Assert.NotNull(BGMManager.Instance);
        Assert.True(AirBridgeInstance.Instance.Initialized);
        Assert.NotNull(InAppPurchaseInstance.Instance);
        Assert.False(Visible<SceneLoadingScreen>(), "the scene loading screen still shows");
        Assert.False(Visible<LoadingProcessPanel>(), "the loading panel still shows");
        var window = UnityEngine.Object.FindObjectOfType<LoginWindow>();
        Assert.True(Field<LoginPanel>(window, "loginPanel").gameObject.activeSelf, "no saved tokens: the login panel shows");
        Assert.False(Field<TapToPlayPanel>(window, "tapToPlayPanel").gameObject.activeSelf);
    }

    // ---- L1: a guest signs in by device id, the player data is fetched, tap to play shows ----

    [Fact]
    public void GuestSignsInByDeviceIdAndReachesTapToPlay()
    {
        var window = ToLoginWindow();
        var login = Field<LoginPanel>(window, "loginPanel");
        Tap(Field<Button>(login, "btnLoginAsGuest"));
        var notice = Field<GuestNoticePanel>(login, "panelGuestNotice");
        Assert.True(notice.gameObject.activeSelf, "the guest notice did not open");
        Tap(Field<Button>(notice, "btnAccept"));

        var tapToPlay = Field<TapToPlayPanel>(window, "tapToPlayPanel");
        Assert.True(Until(() => tapToPlay.gameObject.activeSelf), "tap to play did not show");
        Assert.False(login.gameObject.activeSelf);
        var player = Server.Players.Values.Single(p => p.guest_id == PetopiaExtentions.DeviceID);
        Assert.Equal(player.id, APIManager.Data.VmMyInfo.MyInfo.id);
        Assert.Contains(player.name, Field<TMPro.TMP_Text>(tapToPlay, "txtAccountId").text);
        var saved = LoginSavedDataHerlper.GetSavedData();
        Assert.True(saved.isLoginGuest);
        Assert.Equal(APIManager.Data.tokenData.access_token, saved.accessToken);
        Assert.False(string.IsNullOrEmpty(saved.accessToken));
        Assert.NotEmpty(APIManager.Data.GameViewModel.allDungeons);
    }

    // ---- L1: a social sign-in on the login window's Mirai panel registers the game account for that Mirai user ----

    [Fact]
    public void SocialSignInRegistersTheGameAccountAndReachesTapToPlay()
    {
        var window = ToLoginWindow();
        var google = Shown<LoginMiraiIDPanel>().GetComponentsInChildren<Button>().Single(b => b.name == "buttonGoogle");
        Tap(google);
        Assert.True(Until(() => Field<TapToPlayPanel>(window, "tapToPlayPanel").gameObject.activeSelf), "tap to play did not show");
        var me = Server.Players[APIManager.Data.VmMyInfo.MyInfo.id];
        Assert.Equal(Mirai.MiraiID.UserProfile.userId, me.mirai_id);
        Assert.Null(me.guest_id);
        Assert.False(LoginSavedDataHerlper.GetSavedData().isLoginGuest);
    }

    // ---- S3: tap to play (tutorials done) opens the main menu: its start window and header bar ----

    [Fact]
    public void TapToPlayOpensTheMainMenuWithItsStartWindowAndHeaderBar()
    {
        ToMainMenu();
        Assert.Equal(SceneNameType.MainMenu, GameSceneManager.Instance.CurrentActiveScene);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<MainMenuSceneController>());
        Shown<HeaderBarPanel>();
        Assert.False(Visible<SceneLoadingScreen>(), "the scene loading screen still shows");
        Assert.Null(UnityEngine.Object.FindObjectOfType<LoginWindow>());
        Assert.NotNull(ContentManager.Instance);
    }

    // ---- S4: PlayGame loads the gameplay scene, whose controller starts the run once its singletons stand ----

    [Fact]
    public void PlayGameLoadsTheGameplaySceneWhichStartsTheRun()
    {
        var game = ToGameplay();
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameplaySceneController>());
        Assert.Equal(1, game.DungeonSession.DungeonConfig.ID);
        Assert.Equal(1, game.DungeonSessionState.DungeonID);
    }

    [Fact]
    public void BuffSelectingWindowHandsThePickedBuffToTheGameAndCloses()
    {
        ToGameplay();
        IDungeonBuffConfig picked = null;
        var buffs = new IDungeonBuffConfig[]
        {
            new DungeonBuffConfig { BuffID = 1, Name = "Swift", Description = "Move faster", Level = 1 },
            new DungeonBuffConfig { BuffID = 2, Name = "Tough", Description = "More health", Level = 2 },
        };
        var properties = new BuffSelectingWindowProperties(buffs, new IDungeonBuffConfig[0], 2, 5f, 10f, true, b => picked = b);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.BuffSelectingWindow, properties));

        var window = UnityEngine.Object.FindObjectOfType<BuffSelectingWindow>();
        Assert.True(window.IsVisible);
        var cards = Field<List<BuffSelector>>(window, "cards").Where(c => c.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { "Swift", "Tough" }, cards.Select(c => Field<TMPro.TMP_Text>(c, "textName").text));
        Assert.Equal("Lv.2", Field<TMPro.TMP_Text>(cards[1], "textLevel").text);
        cards[1].GetComponent<Button>().onClick.Invoke();
        Assert.Same(buffs[1], picked);
        Assert.False(window.IsVisible);
    }

    // ---- the way there ----

    private static LoginWindow ToLoginWindow()
    {
        SceneManager.LoadScene(nameof(SceneNameType.BeforeSplash));
        return Shown<LoginWindow>();
    }

    private static CampaignGameController ToGameplay()
    {
        ToMainMenu();
        var gameView = APIManager.Data.GameViewModel;
        gameView.SelectedDungeon = gameView.GetDungeonConfigById(1);
        APIEventManager.Dispatcher.PostEvent(EventID.PlayGame, new PlayGameEventData(GameplayModes.Campaign, SceneNameType.GamePlay_Campaign));
        Assert.True(Until(() => GameSceneManager.Instance.CurrentActiveScene == SceneNameType.GamePlay_Campaign), "the gameplay scene was not loaded");
        Assert.True(Until(() => GameController.Instance is CampaignGameController c && c.DungeonSession.DungeonConfig != null),
            "BeforeInitial did not run");
        return (CampaignGameController)GameController.Instance;
    }

    private static bool Visible<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Any(c => c.gameObject.activeInHierarchy && (!(c is IUIScreenController s) || s.IsVisible));
    }
}
