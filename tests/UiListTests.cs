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

// The main menu hub, the UI framework (windows, popups, dialogs, toasts, loading screens),
// widgets, and lists whose cells the list libraries build from the game's data. Each test reaches the main
// menu as the start does (TestHost.ToMainMenu) and taps the controls of the screens the scene table built.
public class UiListTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so Begin runs before each one.
    /// </summary>
    public UiListTests() => TestHost.Begin();

    // ---- The header bar shows the player's currencies from the server and follows them; the red dots show what waits ----

    [Fact]
    public void MainMenuHeaderShowsTheCurrenciesAndTheRedDots()
    {
        // A player whose energy is one refill (5 minutes) short of its next point, due in a few seconds.
        var me = TestHost.Server.NewPlayer(PetopiaExtentions.DeviceID, null);
        me.energy = 40;
        // 295 of the 300 refill seconds have passed, so the point falls due about 5 seconds later.
        // The longer wait given to the energy check below has to cover that.
        me.last_update_energy = (int)GameServer.ServerState.Now - 295;
        var menu = ToMainMenu();
        var header = Shown<HeaderBarComponent>();
        Assert.Equal("40/100", Amount(header, "buttonEnergy"));
        Assert.Equal(Me.gem.ToString(), Amount(header, "buttonDiamond"));
        Assert.Equal(Me.gold.ToString(), Amount(header, "buttonCoin"));
        Assert.Equal(Me.name, Text(menu, "txtUserName"));
        Assert.True(Until(() => Field<GameObject>(header, "mailNotification").activeSelf), "no red dot on the mail button");
        var questDot = Field<GameObject>(menu, "notifyQuest");
        Assert.True(Until(() => questDot.activeSelf), "no red dot on the quest button");
        // The game asks the server again once the point is due, and the header follows.
        Assert.True(Until(() => Amount(header, "buttonEnergy") == "41/100", 15), "the header did not follow the refill");
        Assert.Equal(41, Me.energy);

        // The daily quest claimed (on another device): the dot goes once the hub shows again.
        lock (TestHost.Server) Me.Claimed.Add("daily:daily-login:" + GameServer.ServerState.Today);
        // The quest dot is rechecked only when the hub shows again, so the test leaves for the
        // chapter window and comes back.
        Tap(menu.btnCampaign);
        Shown<ChapterSelectionWindow>();
        Tap(Field<Button>(header, "buttonBack"));
        Assert.True(Until(() => menu.IsVisible && !questDot.activeSelf), "the quest dot stays after the claim");
    }

    [Fact]
    public void HeaderGemButtonOpensTheShopUnderItsNameAndClosingReturnsToTheHub()
    {
        var menu = ToMainMenu();
        var header = Shown<HeaderBarComponent>();
        var windowName = Field<TMP_Text>(header, "textWindowName");
        Assert.False(windowName.gameObject.activeInHierarchy);

        // The add button sits inside the diamond currency button, not on the header itself.
        Tap(Field<Button>(Field<CurrencyButton>(header, "buttonDiamond"), "buttonAdd"));
        var shop = Shown<ShopWindow>();
        Assert.False(menu.IsVisible);
        Assert.True(windowName.gameObject.activeInHierarchy);
        Assert.Equal("Shop", windowName.text);

        Tap(Field<Button>(shop, "buttonClose"));
        Assert.True(Until(() => menu.IsVisible && !shop.IsVisible));
        Assert.False(windowName.gameObject.activeInHierarchy);
    }

    // ---- OSA list: the mailbox lists the mails, claims them into the reward popup, and empties ----

    [Fact]
    public void MailboxListsTheMailsClaimsThemIntoTheRewardPopupAndEmpties()
    {
        ToMainMenu();
        var header = Shown<HeaderBarComponent>();
        Tap(Field<Button>(header, "buttonMail"));
        var mailbox = Shown<MailBoxPopup>();
        var browser = Field<MailBrowserScrollView>(mailbox, "mailBrowserScrollView");
        Assert.True(Until(() => Cells(browser).Count == 2), "mail cells: " + Cells(browser).Count);
        Assert.Equal(new[] { "Patch notes", "Welcome to Petopia!" }, Cells(browser).Select(c => Text(c, "textMailTitle")));
        // Only the second mail carries an item, and its 100 is what the claim-all below adds to
        // the gems.
        Assert.Equal(new[] { false, true }, Cells(browser).Select(c => Field<RewardCell>(c, "item").gameObject.activeSelf));
        Assert.Equal("100", Text(Field<RewardCell>(Cells(browser)[1], "item"), "txtAmount"));
        Assert.Equal("2", Text(mailbox, "textTotalMail"));

        Tap(Field<Button>(Cells(browser)[0], "button"));
        var content = Field<MailContentPart>(mailbox, "mailContentPart");
        Assert.True(Until(() => Text(content, "textMailTitle") == "Patch notes"));

        int gems = Me.gem;
        Tap(Field<Button>(mailbox, "buttonClaimAlls"));
        var reward = Shown<RewardCollectedPopup>();
        Assert.Equal(gems + 100, Me.gem);
        Assert.Contains("100", RewardAmounts(reward));
        Tap(Field<Button>(reward, "btnClose"));
        Assert.False(reward.IsVisible);
        Assert.True(mailbox.IsVisible);

        Tap(Field<Button>(mailbox, "buttonDeleteReadMails"));
        Assert.True(Until(() => Field<GameObject>(mailbox, "emptyContentPart").activeSelf), "the empty mailbox shows no empty notice");
        Assert.Empty(Cells(browser));
        Assert.Equal("0", Text(mailbox, "textTotalMail"));
        // Deleting read mails must remove them on the server too, not only from the list.
        Assert.DoesNotContain(TestHost.Server.Mails.Values, m => m.owner == Me.id);

        Tap(Field<Button>(mailbox, "buttonClose"));
        Assert.True(Until(() => !mailbox.IsVisible && !Field<GameObject>(header, "mailNotification").activeSelf));
    }

    // ---- The server's refusal reaches the player as a notice, which closes on its button ----

    [Fact]
    public void AServerRefusalShowsItsNoticeWhichClosesOnItsButton()
    {
        ToMainMenu();
        // The list still shows both mails after this, so the claim request goes out and the server
        // refuses it.
        lock (TestHost.Server) foreach (var mail in TestHost.Server.Mails.Values.Where(m => m.owner == Me.id)) mail.claimed = true; // claimed on another device
        Tap(Field<Button>(Shown<HeaderBarComponent>(), "buttonMail"));
        var mailbox = Shown<MailBoxPopup>();
        Assert.True(Until(() => Cells(Field<MailBrowserScrollView>(mailbox, "mailBrowserScrollView")).Count == 2));
        Tap(Field<Button>(mailbox, "buttonClaimAlls"));
        var notice = Dialog("No mail to claim");
        Assert.Equal("Notice", Text(notice, "TextTitle"));
        Tap(Field<Doozy.Runtime.UIManager.Components.UIButton>(notice, "ButtonConfirm"));
        // A destroyed Unity object compares as null, so this passes whether the notice was
        // destroyed or only deactivated.
        Assert.True(Until(() => !notice || !notice.gameObject.activeInHierarchy), "the notice stays");
        Assert.True(mailbox.IsVisible);
    }

    [Fact]
    public void ErrorsBecomeTheNoticesTheirKindCallsFor()
    {
        ToMainMenu();
        UIPetopiaExtionsion.ShowException(this, new BestHTTP.AsyncHTTPException(403, "Forbidden", ""));
        var banned = Dialog("permanently banned");
        Assert.Equal("Account Banned", Text(banned, "TextTitle"));
        Assert.Equal("Ban Appeal", Text(banned, "TextCancel"));

        // Cancellation must show no dialog, so the count taken here is compared after two frames,
        // giving any dialog time to appear.
        int dialogs = UnityEngine.Object.FindObjectsOfType<ConfirmPopup>().Length;
        UIPetopiaExtionsion.ShowException(this, new System.Threading.Tasks.TaskCanceledException());
        EngineLoop.RunFrames(2);
        Assert.Equal(dialogs, UnityEngine.Object.FindObjectsOfType<ConfirmPopup>().Length);

        UIPetopiaExtionsion.ShowException(this, new InvalidOperationException("Hero not found"));
        Dialog("An error has occurred!\nHero not found\nPlease try again.");
    }

    // ---- A locked feature's button shows a toast that goes; a fetch shows the loading screen until it is done ----

    [Fact]
    public void ALockedFeatureShowsAToastAndAFetchShowsTheLoadingScreenUntilItIsDone()
    {
        var menu = ToMainMenu();
        Tap(menu.btnHeroes); // a new player has not unlocked the heroes
        var toast = Shown<Toast>();
        var content = Field<RectTransform>(toast, "content");
        Assert.True(Until(() => content.gameObject.activeSelf && Text(toast, "txtContentPrefab") == "Pass jungle dungeon floor to unlock this feature"));
        Assert.True(Until(() => !content.gameObject.activeSelf), "the toast stays");

        // The fetch asks for the loading screen and lets it go once done, then the chapter window opens (heard on the
        // game's event bus: on a fast reply the screen shows and hides within one frame).
        var loading = new List<bool>();
        // Both listeners go on before the tap. On a fast reply the open and close come in one
        // frame, so polling for the screen would miss them. The expected order is exactly one open
        // and then one close.
        Action<object> show = e => { if (((OpenWindowEventData)e).windowType == UINameType.ApiLoadingScreen) loading.Add(true); };
        Action<object> hide = e => { if (((CloseWindowEventData)e).windowType == UINameType.ApiLoadingScreen) loading.Add(false); };
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, show);
        APIEventManager.Dispatcher.RegisterListener(EventID.CloseWindow, hide);
        Tap(menu.btnCampaign);
        Shown<ChapterSelectionWindow>();
        Assert.Equal(new[] { true, false }, loading);
        Assert.False(Start.Player.Covered());
    }

    private static ConfirmPopup Dialog(string message)
    {
        ConfirmPopup found = null;
        // The match is assigned inside the predicate so the dialog found can be returned. Matching
        // is by substring, and inactive popups are skipped because closed dialogs can remain in
        // the scene.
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
