using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using deVoid.UIFramework;
using Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestHost;

// U1-U4 and the lists: the main menu hub, the UI framework (windows, popups, dialogs, toasts, loading screens), settings,
// widgets, and lists whose cells the list libraries build from the game's data. The game runs from BeforeSplash as the
// start runs it, for a returning guest (tutorials done), up to the main menu.
public class UiListTests
{
    public UiListTests() => TestHost.Begin();

    // ---- U1: the header bar shows the player's currencies and follows them; the red dots show what waits ----

    [Fact]
    public void MainMenuHeaderShowsTheCurrenciesAndTheRedDots()
    {
        Boot();
        var header = Shown<HeaderBarComponent>();
        Assert.Equal($"{Me.energy}/100", Amount(header, "buttonEnergy"));
        Assert.Equal(Me.gem.ToString(), Amount(header, "buttonDiamond"));
        Assert.Equal(Me.gold.ToString(), Amount(header, "buttonCoin"));
        Assert.True(Until(() => Field<GameObject>(header, "mailNotification").activeSelf), "no red dot on the mail button");
        var menu = Shown<MainMenuWindow>();
        Assert.Equal(Me.name, Text(menu, "txtUserName"));
        var questDot = Field<GameObject>(menu, "notifyQuest");
        Assert.True(Until(() => questDot.activeSelf), "no red dot on the quest button");

        Me.gold += 250;
        Run(APIManager.Data.VmMyInfo.FetchMyInfo());
        Assert.True(Until(() => Amount(header, "buttonCoin") == Me.gold.ToString()));

        Run(APIManager.Data.QuestViewModel.ClaimDailyQuest("daily-login"));
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.MainMenuWindow));
        Assert.True(Until(() => !questDot.activeSelf), "the quest dot stays after the claim");
    }

    [Fact]
    public void HeaderGemButtonOpensTheShopUnderItsNameAndClosingReturnsToTheHub()
    {
        Boot();
        var header = Shown<HeaderBarComponent>();
        var menu = Shown<MainMenuWindow>();
        var windowName = Field<TMP_Text>(header, "textWindowName");
        Assert.False(windowName.gameObject.activeInHierarchy);

        Field<CurrencyButton>(header, "buttonDiamond").onAddClicked.Invoke();
        var shop = Shown<ShopWindow>();
        Assert.False(menu.IsVisible);
        Assert.True(windowName.gameObject.activeInHierarchy);
        Assert.Equal("Shop", windowName.text);

        Field<Button>(shop, "buttonClose").onClick.Invoke();
        Assert.True(Until(() => menu.IsVisible && !shop.IsVisible));
        Assert.False(windowName.gameObject.activeInHierarchy);
    }

    // ---- OSA list + U2: the mailbox lists the mails, claims them into the reward popup, and empties ----

    [Fact]
    public void MailboxListsTheMailsClaimsThemIntoTheRewardPopupAndEmpties()
    {
        Boot();
        var header = Shown<HeaderBarComponent>();
        Field<Button>(header, "buttonMail").onClick.Invoke();
        var mailbox = Shown<MailBoxPopup>();
        var browser = Field<MailBrowserScrollView>(mailbox, "mailBrowserScrollView");
        Assert.True(Until(() => Cells(browser).Count == 2), "mail cells: " + Cells(browser).Count);
        Assert.Equal(new[] { "Patch notes", "Welcome to Petopia!" }, Cells(browser).Select(c => Text(c, "textMailTitle")));
        Assert.Equal(new[] { false, true }, Cells(browser).Select(c => Field<RewardCell>(c, "item").gameObject.activeSelf));
        Assert.Equal("100", Text(Field<RewardCell>(Cells(browser)[1], "item"), "txtAmount"));
        Assert.Equal("2", Text(mailbox, "textTotalMail"));

        Field<Button>(Cells(browser)[0], "button").onClick.Invoke();
        var content = Field<MailContentPart>(mailbox, "mailContentPart");
        Assert.True(Until(() => Text(content, "textMailTitle") == "Patch notes"));

        int gems = Me.gem;
        Field<Button>(mailbox, "buttonClaimAlls").onClick.Invoke();
        var reward = Shown<RewardCollectedPopup>();
        Assert.Equal(gems + 100, Me.gem);
        Assert.Contains("100", RewardAmounts(reward));
        Field<Button>(reward, "btnClose").onClick.Invoke();
        Assert.False(reward.IsVisible);
        Assert.True(mailbox.IsVisible);

        Field<Button>(mailbox, "buttonDeleteReadMails").onClick.Invoke();
        Assert.True(Until(() => Field<GameObject>(mailbox, "emptyContentPart").activeSelf), "the empty mailbox shows no empty notice");
        Assert.Empty(Cells(browser));
        Assert.Equal("0", Text(mailbox, "textTotalMail"));
        Assert.DoesNotContain(TestHost.Server.Mails.Values, m => m.owner == Me.id);

        Field<Button>(mailbox, "buttonClose").onClick.Invoke();
        Assert.True(Until(() => !mailbox.IsVisible && !Field<GameObject>(header, "mailNotification").activeSelf));
    }

    // ---- U2: a dialog with its callback, an error turned into a message, the toast and the loading screen ----

    [Fact]
    public void ConfirmDialogRunsItsCallbackAndServerErrorsShowTheirMessage()
    {
        Boot();
        bool confirmed = false, cancelled = false;
        UIPetopiaExtionsion.ShowConfirm(this, "Leave the guild?", "Guild", () => confirmed = true, isShowCancel: true, cancelCallback: () => cancelled = true, textConfirm: "Leave");
        var dialog = Dialog("Leave the guild?");
        Assert.Equal("Guild", Text(dialog, "TextTitle"));
        Assert.Equal("Leave", Text(dialog, "TextConfirm"));
        Field<Doozy.Runtime.UIManager.Components.UIButton>(dialog, "ButtonConfirm").onClickEvent.Invoke();
        Assert.True(confirmed);
        Assert.False(cancelled);
        EngineLoop.RunFrames(2);
        Assert.False(dialog != null && dialog.gameObject.activeInHierarchy);

        // The claim-all button on a mailbox with nothing to claim: the server's refusal reaches the player as a notice.
        Wait(APIManager.Data.MailBoxViewModel.ClaimAllMail());
        Field<Button>(Shown<HeaderBarComponent>(), "buttonMail").onClick.Invoke();
        var mailbox = Shown<MailBoxPopup>();
        EngineLoop.RunFrames(10);
        Field<Button>(mailbox, "buttonClaimAlls").onClick.Invoke();
        var notice = Dialog("No mail to claim");
        Assert.Equal("Notice", Text(notice, "TextTitle"));
    }

    [Fact]
    public void ErrorsBecomeTheNoticesTheirKindCallsFor()
    {
        Boot();
        UIPetopiaExtionsion.ShowException(this, new BestHTTP.AsyncHTTPException(0, "Connection refused", ""));
        Assert.Equal("Notice", Text(Dialog("Internet connection lost"), "TextTitle"));

        UIPetopiaExtionsion.ShowException(this, new BestHTTP.AsyncHTTPException(403, "Forbidden", ""));
        var banned = Dialog("permanently banned");
        Assert.Equal("Account Banned", Text(banned, "TextTitle"));
        Assert.Equal("Ban Appeal", Text(banned, "TextCancel"));

        int dialogs = UnityEngine.Object.FindObjectsOfType<ConfirmPopup>().Length;
        UIPetopiaExtionsion.ShowException(this, new System.Threading.Tasks.TaskCanceledException());
        EngineLoop.RunFrames(2);
        Assert.Equal(dialogs, UnityEngine.Object.FindObjectsOfType<ConfirmPopup>().Length);

        UIPetopiaExtionsion.ShowException(this, new InvalidOperationException("Hero not found"));
        Dialog("An error has occurred!\nHero not found\nPlease try again.");
    }

    [Fact]
    public void ToastShowsItsTextThenGoesAndTheLoadingScreenFollowsItsCalls()
    {
        Boot();
        ToastNew.Show("Coming soon!");
        var toast = Shown<Toast>();
        var content = Field<RectTransform>(toast, "content");
        Assert.True(Until(() => content.gameObject.activeSelf && Text(toast, "txtContentPrefab") == "Coming soon!"));
        Assert.True(Until(() => !content.gameObject.activeSelf), "the toast stays");

        UIPetopiaExtionsion.ShowApiLoadingScreen(this);
        var loading = Shown<LoadingScreen>(s => s.ScreenId == nameof(UINameType.ApiLoadingScreen));
        UIPetopiaExtionsion.HideApiLoadingScreen(this);
        Assert.True(Until(() => !loading.IsVisible));
    }

    // ---- U4: the item-detail popup shows what the server says of an item ----

    [Fact]
    public void ItemDetailPopupShowsTheItemFromTheServer()
    {
        Boot();
        var anchor = new GameObject("RewardIcon").AddComponent<RectTransform>();
        UIPetopiaExtionsion.ShowItemDetail(this, "402001", anchor);
        var popup = Shown<ItemDetailPopup>();
        var detail = Run(APIGame.GetItemDetailData("402001"));
        Assert.True(Until(() => Text(popup, "txtName") == detail.Name && popup.gameObject.activeSelf));
        Assert.Equal(detail.Description, Text(popup, "txtDes"));
        Assert.Equal(detail.Type, Text(popup, "txtType"));
    }

    // ---- the start, as a returning guest whose tutorials are done ----

    private static void Boot()
    {
        var tutorials = new UserTutorialSavedData();
        tutorials.SaveAllTut(15);
        LocalSaveManager.GetInstance().Save(tutorials);
        Start.Scenes.Install();
        SceneManager.LoadScene(nameof(SceneNameType.BeforeSplash));
        var player = new Start.Player();
        Assert.True(Until(() => { player.Tap(); return Start.Program.MainMenuOpen(); }, 60), "the main menu did not open");
        EngineLoop.RunFrames(20);
    }

    // The screen or widget of this type once it shows (screens: once their controller says so).
    private static T Shown<T>(Func<T, bool> which = null) where T : Component
    {
        T found = null;
        Assert.True(Until(() => (found = UnityEngine.Object.FindObjectsOfType<T>(true).FirstOrDefault(c => (which == null || which(c))
            && c.gameObject.activeInHierarchy && (!(c is IUIScreenController s) || s.IsVisible))) != null), typeof(T).Name + " did not show");
        return found;
    }

    private static ConfirmPopup Dialog(string message)
    {
        ConfirmPopup found = null;
        Assert.True(Until(() => (found = UnityEngine.Object.FindObjectsOfType<ConfirmPopup>().FirstOrDefault(p => p.gameObject.activeInHierarchy
            && Text(p, "TextContent").Contains(message))) != null), "no dialog says " + message);
        return found;
    }

    // The mail cells the list shows, in order.
    private static List<MailDrawerItem> Cells(MailBrowserScrollView browser) =>
        browser.Parameters.Content.GetComponentsInChildren<MailDrawerItem>(false).ToList();

    private static List<string> RewardAmounts(RewardCollectedPopup popup) =>
        Field<Transform>(popup, "container").GetComponentsInChildren<RewardCell>(false).Select(c => Text(c, "txtAmount")).ToList();

    private static string Amount(HeaderBarComponent header, string button) => Text(Field<CurrencyButton>(header, button), "textAmount");
}
