using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static TestHost;

// Q1, Q2, Q4, Q5, M1-M3: quests, rewards, mail, referral and mini games, played against the
// server stand-in through the game's view models (and its windows where they stand without a prefab).
public class EventsQuestsTests
{
    public EventsQuestsTests() => TestHost.Begin();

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
