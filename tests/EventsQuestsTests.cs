using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static TestHost;

// Quests, rewards, mail, referral and mini games, played against the server stand-in from the
// start's main menu by tapping.
public class EventsQuestsTests
{
    /// <summary>
    /// xUnit builds a new instance for every fact, so each test starts from its own Begin() and
    /// nothing carries over from another test.
    /// </summary>
    public EventsQuestsTests() => TestHost.Begin();

    // ---- From the main menu's quest button, a done daily quest is claimed once; an unfinished one can only go to its feature ----

    [Fact]
    public void DoneDailyQuestIsClaimedAndAnUnfinishedOneGoesToItsFeature()
    {
        Tap(Field<UnityEngine.UI.Button>(ToMainMenu(), "buttonMissions"));
        var window = Shown<QuestWindow>();
        // Polled because the countdown fills in after the window opens. The hour group admits only
        // 00 to 23, so a countdown of a full day or more fails.
        Assert.True(Until(() => System.Text.RegularExpressions.Regex.IsMatch(Text(Field<DailyQuestHolder>(window, "dailyQuestHolder"), "txtTimeLeft"),
            @"^Time left <color=#44A816>(2[0-3]|[01]\d):[0-5]\d:[0-5]\d</color>$")));
        var login = Quest("Log in today");
        // Count and label are compared as one tuple, so a failure shows both.
        Assert.Equal(("1/1", "Claim"), (Text(login, "textProcess"), QuestButtonText(login)));
        // The reward is checked as a difference from this count, so gems the player started with
        // do not matter.
        int gems = Me.gem;
        Tap(QuestButton(login));
        Assert.Contains("20", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gems + 20, Me.gem);
        // The label changes only after the server answers the claim, hence the wait.
        Assert.True(Until(() => QuestButtonText(login) == "Claimed"));
        Assert.False(QuestButton(login).interactable);

        var play = Quest("Finish 3 campaign games");
        Assert.Equal(("0/3", "Go To"), (Text(play, "textProcess"), QuestButtonText(play)));
        Tap(QuestButton(play));
        Shown<ChapterSelectionWindow>();
        // Go To closes the quest window on its way to the chapter selection.
        Assert.False(window.IsVisible);
        // Taking the quest's path pays nothing; the gems are still the sum after the login claim.
        Assert.Equal(gems + 20, Me.gem);
        // The server itself refuses a claim of the unfinished quest, not only the button.
        Refused(() => Run(APIManager.Data.QuestViewModel.ClaimDailyQuest("daily-play")));
    }

    // ---- The achievement tab claims a reached achievement once ----

    [Fact]
    public void ReachedAchievementIsClaimedOnce()
    {
        var menu = ToMainMenu();
        // Set before the quest button is tapped, so the window opens with the achievement already
        // at 1/1.
        Me.AddCount("games"); // a campaign game played before: the server's record is the test's input
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonMissions"));
        var window = Shown<QuestWindow>();
        // Transform.Find returns null for a renamed path, and GetComponent on it then throws.
        Tap(window.transform.Find("Tabs/Achievement/button").GetComponent<UnityEngine.UI.Button>());
        var achievement = Shown<AchievementItem>();
        Assert.Equal(("Finish a campaign game", "1/1"), (Text(achievement, "txtName"), Text(achievement, "txtProcess")));
        int gems = Me.gem;
        Tap(Field<UnityEngine.UI.Button>(achievement, "btnClaim"));
        // Claim and Claimed are two separate buttons; the claim shows as one hiding and the other
        // showing.
        Assert.True(Until(() => Field<UnityEngine.UI.Button>(achievement, "btnClaimed").gameObject.activeSelf));
        Assert.False(Field<UnityEngine.UI.Button>(achievement, "btnClaim").gameObject.activeSelf);
        Assert.Equal(gems + 50, Me.gem);
        // A second claim of the same achievement is refused by the server.
        Refused(() => Run(APIManager.Data.QuestViewModel.ClaimAchievement("ach-first-win")));
    }

    /// <summary>
    /// The first shown cell whose title matches, so quest titles on the window must differ.
    /// </summary>
    private static QuestRecordItem Quest(string title) => Shown<QuestRecordItem>(q => Text(q, "textTitle") == title);

    /// <summary>
    /// The UI Button sits on the same object as the quest's UltimateButton.
    /// </summary>
    private static UnityEngine.UI.Button QuestButton(QuestRecordItem quest) => Field<UltimateButton>(quest, "button").GetComponent<UnityEngine.UI.Button>();

    private static string QuestButtonText(QuestRecordItem quest) => Text(Field<UltimateButton>(quest, "button"), "text");

    // ---- A new player's daily-login button opens the beginner week; today's reward is claimed, tomorrow's is not ----

    [Fact]
    public void DailyLoginRewardIsClaimedOnceADay()
    {
        var menu = ToMainMenu();
        // A new player starts with an unclaimed day, which lights the daily-login dot.
        Assert.True(Field<GameObject>(menu, "notifyDailyLogin").activeSelf);
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonDailyLogin"));
        var days = Field<DailyItem[]>(Shown<DailyLoginPopup>(), "dailyItems");
        EngineLoop.RunFrames(2); // the day cells take taps from their first frame on
        // Range(1, 7) gives 1 to 7, so the cells must read Day 1 to Day 7 in this order.
        Assert.Equal(Enumerable.Range(1, 7).Select(d => "Day " + d), days.Select(d => Text(d, "textDaily")));
        int gold = Me.gold, gems = Me.gem;

        // Day 2 is tapped first. It only toasts, and the unchanged gems show nothing was paid.
        Tap(Field<UnityEngine.UI.Button>(days[1], "button"));
        Assert.True(Until(() => ToastShows("Receive in next day")));
        Assert.Equal(gems, Me.gem);
        Tap(Field<UnityEngine.UI.Button>(days[0], "button"));
        // Day 1 pays 500 gold.
        Assert.Contains("500", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gold + 500, Me.gold);
        // With day 1 claimed, day 2 shows its clock.
        Assert.True(Until(() => Field<GameObject>(days[1], "clockHolder").activeSelf));
        // The server refuses day 2 as well, not only the cell.
        Refused(() => Wait(APIManager.Data.DailyRewardViewModel.ClaimDailyRewardData(2)));
    }

    // ---- After the beginner week the seven days come round again as daily rewards (no daily-login button then) ----

    [Fact]
    public void AfterTheBeginnerWeekTheDaysComeAsDailyRewards()
    {
        ToMainMenu();
        // Seven claimed days end the beginner week. The last claim was yesterday in UTC, in the
        // yyyy-MM-dd form, so today is claimable.
        Me.DailyDaysClaimed = 7;
        Me.DailyLastClaim = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd");
        var data = Wait(APIManager.Data.DailyRewardViewModel.GetDailyRewardData());
        Assert.Empty(data.beginner_rewards);
        // Single throws unless exactly one day is claimable, and that day must be day 1 again.
        Assert.Equal(1, data.daily_rewards.Single(d => d.can_claim).day);
    }

    // ---- The header bar's mail button opens the mailbox; a mail is read, its gift claimed once, then deleted ----

    [Fact]
    public void MailIsReadClaimedAndDeleted()
    {
        ToMainMenu();
        Tap(Field<UnityEngine.UI.Button>(Shown<HeaderBarComponent>(), "buttonMail"));
        var welcome = Shown<MailDrawerItem>(m => Text(m, "textMailTitle") == "Welcome to Petopia!");
        // The server's record of this mail. Single demands that the player owns exactly one with
        // this title.
        var mail = TestHost.Server.Mails.Values.Single(m => m.owner == Me.id && m.title == "Welcome to Petopia!");
        Tap(Field<UnityEngine.UI.Button>(welcome, "button"));
        var content = Shown<MailContentPart>();
        // Opening the mail marks it seen on the server.
        Assert.True(Until(() => mail.seen));
        int gems = Me.gem;
        Tap(Field<Lean.Gui.LeanButton>(content, "buttonClaimMailReward"));
        Assert.Contains("100", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gems + 100, Me.gem);
        Assert.True(Until(() => !Field<Lean.Gui.LeanButton>(content, "buttonClaimMailReward").gameObject.activeSelf));
        // A second claim of the same mail is refused by the server.
        Refused(() => Wait(APIManager.Data.MailBoxViewModel.ClaimMailReward(mail.id)));

        Tap(Field<Lean.Gui.LeanButton>(content, "buttonDeleteMail"));
        // Deleting removes the mail from the server's table, not only from the drawer.
        Assert.True(Until(() => !TestHost.Server.Mails.ContainsKey(mail.id)));
    }

    // ---- With a Mirai ID and wallet, the referral window's Referral tab shows the invite milestones, a reached one claimed once
    // by a tap; the Invite tab takes an inviter's code (a bad code and one's own refused) and lists the player's own quests ----

    [Fact]
    public void ReferralMilestoneIsClaimedAndAnInvitersCodeIsEnteredOnTheInviteTab()
    {
        // The inviter signs in first so that his code can be read while he is Me.
        var inviter = LoginWithMirai("inviter@petopia.io");
        string code = Me.ref_code;
        Run(Mirai.MiraiID.Logout());
        // Clears what the first sign-in left in PlayerPrefs before the second player signs in.
        PlayerPrefs.DeleteAll();
        APIManager.ClearLogout();
        var menu = ToMainMenu(miraiId: "friend@petopia.io");
        // One player now counts as invited by this one. That single invitee reaches the first
        // milestone only.
        TestHost.Server.NewPlayer(null, null).ref_from_user_id = Me.id.ToString(); // a player this one invited: the server's record is the test's input
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonReferral"));
        // Without a linked wallet, the referral button only asks for one.
        Assert.StartsWith("Please connect your Mirai Wallet", Confirm());
        // The wallet is linked from the profile panel's connect button.
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonUserInfo"));
        var profile = Shown<PanelUserProfiler>();
        var connect = Field<UnityEngine.UI.Button>(profile, "btnConnectWallet");
        Tap(connect);
        // The connect button hides once the wallet is linked.
        Assert.True(Until(() => !connect.gameObject.activeSelf), "the wallet was not linked");
        Tap(Field<UnityEngine.UI.Button>(profile, "btnClose"));
        Tap(Field<UnityEngine.UI.Button>(menu, "buttonReferral"));
        var window = Shown<ReferralProgramWindow>();
        string mine = null;
        // The player's own code is captured once it shows; it is entered later to be refused.
        Assert.True(Until(() => (mine = Text(Field<ReferralPanel>(window, "panelReferral"), "txtReferralCode")) != ""));
        var milestone = Field<ItemUIReferralMilestone>(Field<ReferralPanel>(window, "panelReferral"), "itemMilestoneReward");
        var rewards = Field<ItemUIReferralReward[]>(milestone, "arrMilestoneReward");
        Assert.True(Until(() => Field<Lean.Gui.LeanButton>(rewards[0], "btnClaim").interactable));
        Assert.Equal("Invite 10 friends", Text(rewards[3], "txtMilestoneReward"));
        // The amounts are shown with a thousands separator, hence "1,000".
        Assert.Equal(new[] { "50", "200", "400", "1,000" }, rewards.Select(r => Text(Field<RewardItem>(r, "itemReward"), "txtAmount")));
        // 0.25 is one of the four milestone steps reached, not 1/10 of the last milestone's count.
        Assert.Equal(0.25f, Field<UnityEngine.UI.Image>(milestone, "sliderProgress").fillAmount);
        Assert.False(Field<Lean.Gui.LeanButton>(rewards[1], "btnClaim").interactable);
        int gems = Me.gem;
        Tap(Field<Lean.Gui.LeanButton>(rewards[0], "btnClaim"));
        var reward = Shown<RewardCollectedPopup>();
        Assert.Contains("50", Texts(reward));
        Tap(Field<UnityEngine.UI.Button>(reward, "btnClose"));
        Assert.Equal(gems + 50, Me.gem);
        Assert.True(Field<GameObject>(Field<RewardItem>(rewards[0], "itemReward"), "objClaimed").activeSelf);
        Assert.False(Field<Lean.Gui.LeanButton>(rewards[0], "btnClaim").interactable);
        // The reached milestone cannot be claimed twice on the server.
        Refused(() => Run(APIGame.ClaimReferralQuest("ref-1")));

        Tap(window.transform.Find("Tabs/Invite").GetComponent<Lean.Gui.LeanButton>());
        var invite = Shown<InviteReferralPanel>();
        // "Empty" stands for no inviter entered yet.
        Assert.True(Until(() => Text(invite, "txtInviterName") == "Empty"));

        // Own code first, then a bad one, then the inviter's, so that the two refusals happen
        // while no inviter is set.
        EnterCode(invite, mine);
        Assert.True(Until(() => ToastShows("Can not enter your own code")));
        EnterCode(invite, "NOT-A-CODE");
        Assert.Contains("Failed to input this code!", Confirm());
        // The refused code left no inviter on the server's record.
        Assert.Null(Me.ref_from_user_id);
        EnterCode(invite, code);
        Assert.Equal($"You have entered the {code} code successfully", Confirm());
        Assert.True(Until(() => Text(invite, "txtInviterName") == inviter.Name));
        Assert.Equal(inviter.id.ToString(), Me.ref_from_user_id);

        // Opened again with an inviter and 3 campaign games played (the server's record is the test's input), the tab lists
        // the player's own quest, claimed once by its labelled button.
        Me.AddCount("games", 3);
        // Switching to Referral and back makes the Invite tab read the new game count.
        Tap(window.transform.Find("Tabs/Referral").GetComponent<Lean.Gui.LeanButton>());
        Tap(window.transform.Find("Tabs/Invite").GetComponent<Lean.Gui.LeanButton>());
        var quest = Shown<ItemUIReferralQuest>(q => QuestLabelShows(q, "Claim"));
        // FindObjectsOfType skips inactive objects, so only shown quests are listed, and there
        // must be exactly one.
        Assert.Equal(new[] { "Finish 3 campaign games" }, UnityEngine.Object.FindObjectsOfType<ItemUIReferralQuest>().Select(q => Text(q, "txtTaskName")));
        int gold = Me.gold;
        Tap(Field<UltimateButton>(quest, "button").GetComponent<UnityEngine.UI.Button>());
        Assert.Contains("500", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gold + 500, Me.gold);
        // The quest cell is matched afresh by its Claimed label after the claim.
        quest = Shown<ItemUIReferralQuest>(q => QuestLabelShows(q, "Claimed"));
        Assert.False(Field<UltimateButton>(quest, "button").GetComponent<UnityEngine.UI.Button>().interactable);
    }

    /// <summary>
    /// The label's text must match and its text object must be shown; a hidden label with the right
    /// text does not count.
    /// </summary>
    private static bool QuestLabelShows(ItemUIReferralQuest quest, string label)
        => Field<UltimateButton>(quest, "button") is var button && Text(button, "text") == label && Field<TMPro.TMP_Text>(button, "text").gameObject.activeInHierarchy;

    private static void EnterCode(InviteReferralPanel panel, string code)
    {
        // The text is set directly; only the enter button is tapped.
        Field<TMPro.TMP_InputField>(panel, "ipfInviterCode").text = code;
        Tap(Field<Lean.Gui.LeanButton>(panel, "btnEnter"));
    }

    // ---- Two spins of the online gift wheel land on the server's gifts; the countdown shows the minutes left, an ad skips it ----

    [Fact]
    public void TwoSpinsGiveTheServersGifts()
    {
        Tap(Field<UnityEngine.UI.Button>(ToMainMenu(), "buttonLuckySpins"));
        var wheel = Shown<SpinOnlineGiftWindow>();
        var picker = Field<EasyUI.PickerWheelUI.PickerWheel>(wheel, "pickerWheel");
        Assert.True(Until(() => picker.wheelPieces.Length == 5)); // the pieces come after their icons load
        // Five spins are left before the first spin.
        Assert.Equal("Remaining spins: <color=#44A816>5/5</color>", Text(wheel, "textRemainSpins"));
        int gold = Me.gold, gems = Me.gem;

        var reward = Spin(wheel);
        // Empty labels in the popup are dropped before comparing.
        Assert.Equal(new[] { "300", "Gold" }, Texts(reward).Where(t => t != ""));
        Assert.Equal(gold + 300, Me.gold);
        var countdown = System.Text.RegularExpressions.Regex.Match(Text(wheel, "textStatus"), @"Next spins refresh in <color=#44A816>(\d\d):(\d\d):\d\d</color>");
        Assert.Equal("00", countdown.Groups[1].Value);
        // About ten minutes to wait; 9 is allowed too because seconds pass between the server's
        // stamp and this read, e.g. 00:09:59.
        Assert.InRange(int.Parse(countdown.Groups[2].Value), 9, 10);
        // The spin button hides while the countdown runs.
        Assert.False(Field<UltimateButton>(wheel, "spinButton").gameObject.activeSelf);
        Tap(Field<UnityEngine.UI.Button>(reward, "btnClose"));

        // A rewarded ad has to count as loaded for the skip button to play it.
        GoogleAdService.Instance.OnAdLoaded(AdType.Rewarded);
        Tap(Field<UltimateButton>(wheel, "buttonSkipWaiting").GetComponent<UnityEngine.UI.Button>());
        Assert.True(Until(() => Field<UltimateButton>(wheel, "spinButton").gameObject.activeSelf));
        Assert.Equal(new[] { "10", "Diamond" }, Texts(Spin(wheel)).Where(t => t != ""));
        Assert.Equal(gems + 10, Me.gem);
        // Two spins used of five leaves 3.
        Assert.Equal("Remaining spins: <color=#44A816>3/5</color>", Text(wheel, "textRemainSpins"));
    }

    private static RewardCollectedPopup Spin(SpinOnlineGiftWindow wheel)
    {
        Tap(Field<UltimateButton>(wheel, "spinButton").GetComponent<UnityEngine.UI.Button>());
        return Shown<RewardCollectedPopup>();
    }

    // ---- The main menu's Lunar check-in opens its day cells; today's day is claimed, the next counts down ----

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
        // Only day 1 can be tapped on the first visit.
        Assert.Equal(new[] { true, false, false, false, false, false, false }, days.Select(d => Field<Lean.Gui.LeanButton>(d, "btnClick").interactable));
        int gold = Me.gold;
        Assert.True(Until(() => Field<bool>(days[0], "isReachClaimTime"))); // the day checks the server's time first
        Tap(Field<Lean.Gui.LeanButton>(days[0], "btnClick"));

        Assert.Contains("200", Texts(Shown<RewardCollectedPopup>()));
        Assert.Equal(gold + 200, Me.gold);
        // The reward popup is closed before the next day's cell is read.
        Tap(Field<UnityEngine.UI.Button>(Shown<RewardCollectedPopup>(), "btnClose"));
        // The next day counts down to tomorrow; a tap on it says it is not time yet, and the server refuses it too.
        Assert.True(Until(() => (days = popup.GetComponentsInChildren<ItemUICheckInLunar>()).Length == 7 && Field<GameObject>(days[1], "objBarTime").activeSelf));
        Assert.Equal(new[] { false, true, false, false, false, false, false }, days.Select(d => Field<Lean.Gui.LeanButton>(d, "btnClick").interactable));
        // The countdown to tomorrow is under a day, so its hours run from 00 to 23.
        Assert.True(Until(() => System.Text.RegularExpressions.Regex.IsMatch(Text(days[1], "txtTime"), @"^(2[0-3]|[01]\d):[0-5]\d:[0-5]\d$")));
        Tap(Field<Lean.Gui.LeanButton>(days[1], "btnClick"));
        Assert.True(Until(() => ToastShows("It's not time to check-in yet!")));
        // Day 2 is refused by the server too.
        Refused(() => Run(APIGame.CheckInLunarEvent(GameServer.PlayRoutes.LunarEventId, 2)));
    }

    // ---- An item is bought in the Mystical shop (gems, up to its limit) and in the Lunar shop (envelopes) ----

    [Fact]
    public void EventShopItemsAreBought()
    {
        var menu = ToMainMenu();
        // 25 envelopes. The lunar buys below take 5 and then 15, leaving 20 and then 5.
        Me.extra_data.envelope = 25; // the player's envelopes, as the server holds them
        var panel = Field<PanelMysticalShop>(menu, "panelMysticalShop");
        Assert.True(Until(() => Text(panel, "txtTime") != "")); // its countdown shows once the shop's data came
        Tap(panel.transform.Find("button").GetComponent<UnityEngine.UI.Button>());
        var mystical = Shown<MysticalShopPopup>();
        // The Mystical item that can be bought once.
        var item = Shown<ItemUISpecialShopEvent>(i => Text(i, "txtLimit").EndsWith("1/1"));
        // The item's icon shows what the server says of it.
        Tap(Field<RewardCell>(item, "itemReward").GetComponent<UnityEngine.UI.Button>());
        var detail = Shown<ItemDetailPopup>();
        Assert.Equal(("Hero Upgrade", "Hero Upgrade used across Petopia."), (Text(detail, "txtName"), Text(detail, "txtDes")));
        int gems = Me.gem;
        Tap(Field<Lean.Gui.LeanButton>(item, "btnBuy"));
        Tap(Field<UnityEngine.UI.Button>(Shown<RewardCollectedPopup>(), "btnClose"));
        // The Hero Upgrade costs 100 gems.
        Assert.Equal(gems - 100, Me.gem);
        Assert.True(Until(() => !Field<Lean.Gui.LeanButton>(mystical.GetComponentsInChildren<ItemUISpecialShopEvent>().Last(), "btnBuy").interactable));
        Tap(mystical.transform.Find("btnClose").GetComponent<UnityEngine.UI.Button>());

        var lunarPanel = Field<PanelLunarEventShop>(menu, "panelLunarEventShop");
        Assert.True(Until(() => lunarPanel.gameObject.activeInHierarchy));
        Tap(lunarPanel.transform.Find("button").GetComponent<UnityEngine.UI.Button>());
        // Opening the Lunar shop shows the event's intro first; closing it opens the shop.
        Tap(Shown<LunarEventTriggerPopup>().transform.Find("btnClose").GetComponent<UnityEngine.UI.Button>());
        var lunar = Shown<LunarEventShopPopup>();
        Assert.Equal("25", Text(lunar, "txtToken"));
        // A page holds ten items.
        Assert.True(Until(() => lunar.GetComponentsInChildren<ItemUISpecialShopEvent>().Length == 10));
        Tap(Field<Lean.Gui.LeanButton>(lunar.GetComponentsInChildren<ItemUISpecialShopEvent>()[0], "btnBuy"));
        Tap(Field<UnityEngine.UI.Button>(Shown<RewardCollectedPopup>(), "btnClose"));
        Assert.Equal(20, Me.extra_data.envelope);
        Assert.True(Until(() => Text(lunar, "txtToken") == "20"));
        // Its pager's next page holds the last two of the twelve items.
        var pager = Field<PageUIComponent>(lunar, "pageComponent");
        Tap(Field<Lean.Gui.LeanButton>(pager, "btnNext"));
        // The twelve items cost 5 × 1 up to 5 × 12, so page 2 holds 55 and 60.
        Assert.True(Until(() => lunar.GetComponentsInChildren<ItemUISpecialShopEvent>().Select(i => Text(i, "txtPrice")).SequenceEqual(new[] { "55", "60" })));
        // Its back goes to page 1 again, whose index is the one lit, and l3 is bought there.
        Tap(Field<Lean.Gui.LeanButton>(pager, "btnBack"));
        // Page 1's prices: 5, 10, …, 50.
        var firstPage = Enumerable.Range(1, 10).Select(i => (5 * i).ToString());
        Assert.True(Until(() => lunar.GetComponentsInChildren<ItemUISpecialShopEvent>().Select(i => Text(i, "txtPrice")).SequenceEqual(firstPage)));
        // Back from page 2 lights the first page index only.
        Assert.Equal(new[] { true, false }, pager.GetComponentsInChildren<ItemUIPageIndex>().Select(p => p.myToggle.On));
        // The third item costs 15: 20 − 15 = 5.
        Tap(Field<Lean.Gui.LeanButton>(lunar.GetComponentsInChildren<ItemUISpecialShopEvent>()[2], "btnBuy"));
        Tap(Field<UnityEngine.UI.Button>(Shown<RewardCollectedPopup>(), "btnClose"));
        Assert.Equal(5, Me.extra_data.envelope);
        // A tap on index 2 opens page 2, and next counts on from there, back to page 1.
        var second = pager.GetComponentsInChildren<ItemUIPageIndex>(true)[1];
        Assert.True(Until(() => second.gameObject.activeInHierarchy));
        Tap(second.GetComponent<Lean.Gui.LeanButton>());
        Assert.True(Until(() => lunar.GetComponentsInChildren<ItemUISpecialShopEvent>().Length == 2), "page 2 did not open");
        Tap(Field<Lean.Gui.LeanButton>(pager, "btnNext"));
        // Next on the last page wraps round to page 1.
        Assert.True(Until(() => lunar.GetComponentsInChildren<ItemUISpecialShopEvent>().Length == 10), "next did not go on to page 1");
        Assert.Equal(new[] { true, false }, pager.GetComponentsInChildren<ItemUIPageIndex>().Select(p => p.myToggle.On));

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
}
