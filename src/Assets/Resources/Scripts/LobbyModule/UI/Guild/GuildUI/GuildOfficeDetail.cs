/*
 * Drives the guild office panel: it shows the guild summary held in the data passed to SetData,
 * and routes each button press to a popup or window that is filled from fresh server calls.
 * SetMemberData has to be called before SetData, because the member count shown by SetData reads
 * that list. Before most actions, CheckAndShowKickedUser asks the server whether the user was
 * removed from the guild, and it aborts the action if so. The trophy-donation flow loads
 * per-trophy prices from the guild config into gemPerTrophy and goldPerTrophy. The donate
 * callbacks later use those same fields to turn the donated amount into trophies. Results go back
 * to the owner through onClaimTrophySuccess, onLevelUpSuccess or an OnUpdateGuild event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class GuildOfficeDetail : MonoBehaviour
{
    /// <summary>
    /// Item ids matched as strings against each donate_config entry's item_id to pick out the gem
    /// and gold prices.
    /// </summary>
    private const int TROPHY_ITEM_ID = 402002;
    private const int GOLD_ITEM_ID = 401002;
    private const int GEM_ITEM_ID = 402001;
    [SerializeField] private GuildDetailBasicInfo guildDetailBasicInfo;
    [SerializeField] private TMPro.TMP_Text textResourceTrophy;
    [SerializeField] private Button buttonAddTrophies;
    [SerializeField] private Button buttonGuildBoss;
    [SerializeField] private Button buttonGuildQuest;
    [SerializeField] private Button buttonRentNft;
    [SerializeField] private GameObject loadingObject;
    /// <summary>
    /// Raised when the trophy reward popup closes after a donation; the owner uses it to react to
    /// the new trophy total.
    /// </summary>
    public System.Action onClaimTrophySuccess;
    public System.Action onLevelUpSuccess;

    /// <summary>
    /// Snapshot stored by SetData; every handler reads guild ids, levels and limits from it, so
    /// SetData must run before any button is used.
    /// </summary>
    private GuildOfficeDetailData data;

    /// <summary>
    /// Defaults that stay in effect until OnAddTrophies reads the guild config; the loaded values
    /// remain in these fields for later conversions.
    /// </summary>
    private int gemPerTrophy = 10;
    private int goldPerTrophy = 100;

    /// <summary>
    /// The three basic-info callbacks are assigned, replacing any earlier ones, while the four
    /// buttons get listeners added that OnDestroy removes.
    /// </summary>
    private void Awake()
    {
        guildDetailBasicInfo.onViewSetting = OnGuildSettingsClicked;
        guildDetailBasicInfo.onViewInfo = OnGuildInfoClicked;
        guildDetailBasicInfo.onLevelUp = OnLevelUpGuild;
        buttonAddTrophies.onClick.AddListener(OnAddTrophies);
        buttonGuildBoss.onClick.AddListener(OnGuildBossClicked);
        buttonGuildQuest.onClick.AddListener(OnGuildQuestClicked);
        buttonRentNft.onClick.AddListener(OnRentNftClicked);
    }

    private void OnDestroy()
    {
        buttonAddTrophies.onClick.RemoveListener(OnAddTrophies);
        buttonGuildBoss.onClick.RemoveListener(OnGuildBossClicked);
        buttonGuildQuest.onClick.RemoveListener(OnGuildQuestClicked);
        buttonRentNft.onClick.RemoveListener(OnRentNftClicked);
    }

    public void ShowLoadingObject(bool action)
    {
        loadingObject.SetActive(action);
    }
    
    /// <summary>
    /// Check if the user has been kicked from the guild
    /// If they have been kicked, show a confirmation dialog
    /// and reopen the guild window
    /// </summary>
    public async Task<bool> CheckAndShowKickedUser()
    {
        try
        {
            // Returns true only when the server reports a kick; any exception is shown to the user
            // and counts as not kicked.
            var isKicked = await APIManager.Data.VmMyInfo.CheckIfGotGuildKicked();
            if (isKicked)
            {
                UIPetopiaExtionsion.ShowConfirm(this,
                    "You have been kicked from this guild", "Notice",
                    () =>
                    {
                        // The guild window is rebuilt only after the user presses Ok.
                        DoShowKickedGuildUI();
                        return;
                    }, isShowCancel: false, textConfirm: "Ok");
                // Returns true while the dialog is still open, so callers stop their own action at
                // once.
                return true;
            }

            return false;
        }
        catch (Exception ex)
        {
            UIPetopiaExtionsion.ShowException(this, ex);
            return false;
        }
    }

    private async void DoShowKickedGuildUI()
    {
        APIEventManager.Dispatcher.PostEvent(
            EventID.CloseWindow, new CloseWindowEventData(UINameType.GuildWindow));

        // Reopening waits until the last stage of the player loop, so it runs after the close
        // request above has been posted.
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

        UIPetopiaExtionsion.ShowWindow(this, UINameType.GuildWindow);
    }

    private async void OnAddTrophies()
    {
        if (await CheckAndShowKickedUser()) return;
        
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            // Refreshes the profile, whose guild data supplies today's donated trophy count
            // further down.
            var myInfo = await APIManager.Data.VmMyInfo.FetchMyInfo();
            var gem = APIManager.Data.VmMyInfo.MyInfo.gem;

            var guildConfig =
                await SdkGuildHelper.GetGuildGameConfigData(data.guildId);

            // These defaults apply when the config has no entry for that item; if an item appears
            // twice, the last entry wins.
            int defaultMinimumGemRequired = 10;
            int defaultMinimumCoinRequired = 100;

            foreach (var donateConfig in guildConfig.donate_config)
            {
                if (donateConfig.item_id.Equals(
                        GEM_ITEM_ID.ToString()))
                {
                    gemPerTrophy = donateConfig.quantity;
                    defaultMinimumGemRequired = gemPerTrophy;
                }
                else if (donateConfig.item_id.Equals(
                             GOLD_ITEM_ID.ToString()))
                {
                    goldPerTrophy = donateConfig.quantity;
                    defaultMinimumCoinRequired = goldPerTrophy;
                }
            }
            // Hidden before the popup opens; the catch block hides it as well, in case a call
            // above throws.
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            var maxUserTrophiesDonate = data.currentGuildLevelConfig.max_trophies_user_donate;
            var todayDonatedTrophies = myInfo.user_guild_profile.extra_data.donate.trophy_amount;

            // Ratios are trophies per unit; with gemPerTrophy = 10, donateGemRatioConvert is 0.1.
            var guildDonateWindowProperties = new GuildDonateWindowProperties
            {
                minimumCoinRequired = defaultMinimumCoinRequired,
                minimumGemRequired = defaultMinimumGemRequired,
                donateGemRatioConvert = 1f / gemPerTrophy,
                donateCoinRatioConvert = 1f / goldPerTrophy,
                onGemDonate = (amount) =>
                {
                    // The lambdas capture today's count and the limit as they were when the popup
                    // opened, not at the time of donation.
                    OnGemTrophiesDonate(amount, todayDonatedTrophies,
                        maxUserTrophiesDonate);
                },
                onGoldDonate = amount =>
                {
                    OnCoinTrophiesDonate(amount, todayDonatedTrophies,
                        maxUserTrophiesDonate);
                },
                maximumTrophies = maxUserTrophiesDonate,
                donatedTrophies = todayDonatedTrophies,
                canDonate = data.todayDonatedTrophies <
                            data.currentGuildLevelConfig.max_trophies_user_donate
            };
            UIPetopiaExtionsion.ShowPopup(this, UINameType.GuildDonateWindow, guildDonateWindowProperties);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            Debug.LogError(e);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    /// <summary>
    /// Integer division drops the remainder: 25 gems at 10 per trophy give 2 trophies, and 9 gems
    /// give 0.
    /// </summary>
    private int ConvertGemRatio(int input)
    {
        return input / gemPerTrophy;
    }

    private int ConvertGoldRatio(int input)
    {
        return input / goldPerTrophy;
    }

    /// <summary>
    /// The donation is sent, then the profile is refreshed, before the trophy gain is worked out on
    /// the client.
    /// </summary>
    private async void OnGemTrophiesDonate(int amount, int todayDonated, int maxUserTrophiesDonate)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            // Same id as GEM_ITEM_ID, the one used to read the gem price.
            var itemId = "402001"; //gem
            await APIManager.Data.GuildViewModel.DonateGuild(
                SdkGuildHelper.GetMyGuildId(), itemId, amount);
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            var receiveValue = ConvertGemRatio(amount);
            // An amount below one trophy's price shows no popup, even though the donation was
            // already sent.
            if (receiveValue == 0) return;
            // The popup shows the running daily total, for example 30 already donated + 2 new =
            // 32, against the user's daily limit.
            var popup = new TrophyRewardPopupProperties
            {
                trophy = todayDonated + receiveValue,
                limit = maxUserTrophiesDonate,
                OnClose = OnCloseReceiveTrophyWindow
            };
            var openTrophyRewardPopupEvent =
                new OpenWindowEventData(UINameType.TrophyRewardPopup, popup);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, openTrophyRewardPopupEvent);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    /// <summary>
    /// Same flow as the gem donation, using the gold price and id.
    /// </summary>
    private async void OnCoinTrophiesDonate(int amount, int todayDonated, int maxUserTrophiesDonate)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            var itemId = "401002"; //gold

            await APIManager.Data.GuildViewModel.DonateGuild(
                SdkGuildHelper.GetMyGuildId(), itemId, amount);
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            var receiveValue = ConvertGoldRatio(amount);
            if (receiveValue == 0) return;
            var popup = new TrophyRewardPopupProperties
            {
                trophy = todayDonated + receiveValue,
                limit = maxUserTrophiesDonate,
                OnClose = OnCloseReceiveTrophyWindow
            };
            var openTrophyRewardPopupEvent =
                new OpenWindowEventData(UINameType.TrophyRewardPopup, popup);

            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, openTrophyRewardPopupEvent);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            Debug.LogError(e);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    /// <summary>
    /// Only closing the reward popup raises onClaimTrophySuccess, so the owner refreshes after the
    /// user dismisses it.
    /// </summary>
    private void OnCloseReceiveTrophyWindow()
    {
        onClaimTrophySuccess?.Invoke();
    }

    /// <summary>
    /// The profile is fetched first so the popup shows the current gem balance; without a
    /// next_level entry, no popup is shown.
    /// </summary>
    private async void OnLevelUpGuild()
    {
        try
        {
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            var nextLevel = data.gameServerGuildInfo.next_level;
            if (nextLevel == null)
            {
                return;
            }

            var userData = APIManager.Data.VmMyInfo.MyInfo;
            var levelUpGuildWindowProperties = new LevelUpGuildWindowProperties()
            {
                currentGem = userData.gem,
                currentTrophies = GetCurrentTrophies(),
                requireTrophies = nextLevel.trophies,
                requireGems = nextLevel.gem,
                levelUpAction = OnLevelUpAction
            };
            UIPetopiaExtionsion.ShowPopup(this, UINameType.LevelUpGuildWindow, levelUpGuildWindowProperties);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    /// <summary>
    /// The popup passes valid = false when resources are short; only a toast is shown then and no
    /// request is sent.
    /// </summary>
    private async void OnLevelUpAction(bool valid)
    {
        if(!valid)
        {
            ToastNew.Show("You don't have enough resources to upgrade your guild", 1.5f);
            return;
        }

        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            await APIManager.Data.GuildViewModel.UpgradeGuildLevel(data.guildId);
            // After the upgrade call, the loading screen stays up one more second before the owner
            // is notified through onLevelUpSuccess.
            await UniTask.Delay(1000);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            onLevelUpSuccess?.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    private int GetCurrentTrophies()
    {
        return data.gameServerGuildInfo.trophy;
    }

    private async void OnGuildInfoClicked()
    {
        if (await CheckAndShowKickedUser()) return;
        
        // Earnings are scaled by 100 for display, so 0.05 is passed as 5; a missing avatar becomes
        // an empty string before the icon lookup.
        var guildInformationWindowProperties = new GuildInformationWindowProperties
        {
            guildId = data.guildId,
            guildSeatPrice = data.defaultGuildPrice,
            guildName = data.guildName,
            guildDescription = data.metadata?.description,
            guildMasterEarning = data.guildMasterEarnings * 100,
            guildFractionOwnerEarnings = data.guildFractionOwnersEarnings * 100,
            avatarCode = SdkGuildHelper.GetGuildIconPath(data.metadata?.avatar ?? "")
        };
        UIPetopiaExtionsion.ShowPopup(this, UINameType.GuildInformationPopup,
            guildInformationWindowProperties);
    }

    /// <summary>
    /// Unlike the info view, this opens without the kick check and adds two submit callbacks, one
    /// per update path, plus the update-window limits.
    /// </summary>
    private void OnGuildSettingsClicked()
    {
        var guildSettingWindowProperties = new GuildSettingWindowProperties
        {
            guildId = data.guildId,
            guildSeatPrice = data.defaultGuildPrice,
            guildName = data.guildName,
            guildDescription = data.metadata?.description,
            guildMasterEarning = data.guildMasterEarnings * 100,
            guildFractionOwnerEarnings = data.guildFractionOwnersEarnings * 100,
            onSubmitUpdateGuildOnChain = OnSubmitUpdateOnChainGuildInfo,
            onSubmitUpdateGuildOffChain = OnSubmitUpdateOffChainGuildInfo,
            avatarCode = SdkGuildHelper.GetGuildIconPath(data.metadata?.avatar ?? ""),
            numberAllowUpdate = data.numberAllowUpdate,
            startAllowUpdateTimestamp = data.startAllowUpdateTimestamp,
            endAllowUpdateTimestamp = data.endAllowUpdateTimestamp
        };
        UIPetopiaExtionsion.ShowPopup(this, UINameType.GuildSettingWindow, guildSettingWindowProperties);
    }

    /// <summary>
    /// The description and avatar go through the game API, followed by a one-second wait, and then
    /// an OnUpdateGuild event is posted.
    /// </summary>
    private async void OnSubmitUpdateOffChainGuildInfo(UpdateGuildForm form)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            await APIManager.Data.GuildViewModel.UpdateGuildInfo(form.guildId,
                    form.guildDescription , form.avatar);
            await UniTask.Delay(1000);
            
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            APIEventManager.Dispatcher.PostEvent(EventID.OnUpdateGuild,
                new UpdateGuildEventData("update_guild_info"));
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    /// <summary>
    /// The name, seat price and earnings split go through SdkGuildHelper, without a loading screen,
    /// and then the same OnUpdateGuild event is posted.
    /// </summary>
    private async void OnSubmitUpdateOnChainGuildInfo(UpdateGuildForm form)
    {
        try
        {
            await SdkGuildHelper.UpdateGuildInfo(form.guildName, form.seatPrice,
                form.masterEarning, form.fractionEarning);
            APIEventManager.Dispatcher.PostEvent(EventID.OnUpdateGuild,
                new UpdateGuildEventData("update_guild_info"));
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    private async void OnGuildBossClicked()
    {
        try
        {
            if (await CheckAndShowKickedUser()) return;
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            
            // Boss data is keyed by a freshly fetched game-server guild id for the user's own
            // guild, not by the stored snapshot.
            var gameServerGuildInfo =
                await SdkGuildHelper.GetGameServerGuildInfo(SdkGuildHelper.GetMyGuildId());
            var bossData = await APIManager.Data.GuildViewModel.GetGuildBosses(gameServerGuildInfo.id);

            var guildBossWindowProperties = new GuildBossWindowProperties
            {
                guildBossDatas = bossData,
                guildId = gameServerGuildInfo.id,
                guildLevel = gameServerGuildInfo.level,
                maxTicket = gameServerGuildInfo.boss_ticket.total,
                currentTicket = gameServerGuildInfo.boss_ticket.total - gameServerGuildInfo.boss_ticket.used
            };
            
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowWindow(this, UINameType.GuildBossWindow, guildBossWindowProperties);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    private async void OnGuildQuestClicked()
    {
        try
        {
            if (await CheckAndShowKickedUser()) return;
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            
            // The quest list uses the game-server guild id from the snapshot stored by SetData.
            var questDatas =
                await APIManager.Data.GuildViewModel.GetGuildQuestData(data.gameServerGuildInfo.id);
            var guildQuestWindowProperties = new GuildQuestWindowProperties
            {
                guildId = data.gameServerGuildInfo.id,
                questDatas = questDatas
            };
            
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowWindow(this, UINameType.GuildQuestWindow, guildQuestWindowProperties);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }
    
    private async void OnRentNftClicked()
    {
        if (await CheckAndShowKickedUser()) return;
        var guildRentNftWindowProperties = new GuildRentNftWindowProperties
        {
            guildId = data.gameServerGuildInfo.id,
        };
        // Opens through an OpenWindow event rather than a direct ShowWindow call.
        var showEvent = new OpenWindowEventData(UINameType.GuildRentNftWindow, guildRentNftWindowProperties);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, showEvent);
    }
    
    public void SetData(GuildOfficeDetailData data)
    {
        this.data = data;
        // The member count used here comes from the list given to SetMemberData, which must
        // already be set.
        guildDetailBasicInfo.SetData(GetGuildDetailBasicInfo(data), data.verifySocialData);
        textResourceTrophy.text = data.gameServerGuildInfo.trophy.ToString();
        // The add-trophies button is hidden once today's donations reach the per-user limit of the
        // current guild level.
        buttonAddTrophies.gameObject.SetActive(data.todayDonatedTrophies <
                                               data.currentGuildLevelConfig
                                                   .max_trophies_user_donate);

        var guildCurrentExp = data.gameServerGuildInfo.trophy;
        var guildMaxExp = data.gameServerGuildInfo.next_level?.trophies;
        // The level-up button appears only when a next level exists and its trophy need is met;
        // for example, 1200 trophies against 1000 shows it.
        guildDetailBasicInfo.ShowButtonLevelUp(guildMaxExp != null 
                                               && guildCurrentExp >= guildMaxExp);

        ApplyGuildRoleInfo(data.guildRole);
    }

    /// <summary>
    /// Set by SetMemberData and read only when the basic info is built.
    /// </summary>
    private List<GuildMemberViewData> guildMember;

    public void SetMemberData(List<GuildMemberViewData> members)
    {
        guildMember = members;
    }

    private GuildDetailBasicInfoData GetGuildDetailBasicInfo(GuildOfficeDetailData data)
    {
        // An ExtendedGuildDetailBasicInfoData is returned through its base type; without metadata,
        // the level falls back to 1, the avatar to an empty string and the rank to its default.
        return new ExtendedGuildDetailBasicInfoData
        {
            guildName = data.guildName,
            guildLevel = data.metadata?.level ?? 1,
            guildAvatar = data.metadata?.avatar ?? "",
            guildCurrentExp = data.gameServerGuildInfo.trophy,
            guildMaxExp = data.gameServerGuildInfo.next_level?.trophies,
            guildRank = data.metadata != null ? data.metadata.rank : default,
            guildMaster = data.guildMaster,
            guildMemberCurrent = guildMember
                .Where(member => !member.is_banned && member.role != "GUILD_MASTER").Count(),
            guildMemberMax = data.maxMember,
        };
    }

    /// <summary>
    /// Passes the role on to the basic info panel, which decides which role actions are available.
    /// </summary>
    private void ApplyGuildRoleInfo(SdkGuildHelper.GuildRole guildRole)
    {
        guildDetailBasicInfo.SetRoleFunction(guildRole);
    }
}
