/*
 * Shows the detail panel for one guild chosen in a browser. SetData awaits a data task and fills
 * the basic info, prices, earning shares and sold-fraction count. It then picks which action
 * buttons and covers appear from the viewer's role, the guild's member count and the state of the
 * join request. The fetched data stays in a field that every click handler reads; the clicks
 * either open popups (member list, buy seat, buy fractions) or raise the public callbacks, which
 * the owner hooks to do the actual purchase or request. A rejected request starts a countdown in
 * endRejectTime that Update ticks down each frame, raising onRefeshView when it ends.
 */
#region

using System;
using System.Linq;
using System.Threading.Tasks;
using Core.UI.Window;
using Core.UI.Window.GuildSystem;
using Cysharp.Threading.Tasks;
using sdk.scripts.core.guild;
using Sdk.Scripts.Core.Tracker;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class GuildBrowserDetail : MonoBehaviour {
    /// <summary>
    /// Receives an already pluralised string such as "3 Fractions" as its single argument, built in
    /// SetData.
    /// </summary>
    [SerializeField] private string soldFractionFormat = "Sold <color=#149D42>{0}</color>";

    [SerializeField] private string textBuyGuildShareFormat = "Buy Share ${0}";

    [SerializeField] private GameObject      content;
    [SerializeField] private GameObject      loadingObject;
    [SerializeField] private GuildDetailBasicInfo detailBasicInfo;

    [SerializeField] private TMP_Text        textGuildMasterEarning;
    [SerializeField] private TMP_Text        textSeatOwnerEarning;
    [SerializeField] private TMP_Text        textFractionOwnerEarning;
    [SerializeField] private TMP_Text        textSoldFractions;
    [SerializeField] private Button          buttonViewGuildMember;
    [SerializeField] private Button          buttonBuySlot;
    [SerializeField] private TMP_Text        textBuySlotPrice;
    [SerializeField] private TMP_Text        textRequestJoinSlotPrice;
    [SerializeField] private Button          buttonRequestJoin;
    [SerializeField] private GameObject      waitForApproveCover;
    [SerializeField] private GameObject      requestRejectCovert;
    [SerializeField] private TMP_Text        textRejectEndDate;
    [SerializeField] private GameObject      guildFullCover;
    [SerializeField] private TMP_Text        textCover;
    [SerializeField] private Button          buttonBuyGuildShare;
    [SerializeField] private TMP_Text        textBuySharePrice;
    /// <summary>
    /// Seconds left on the join-rejection cooldown; the countdown in Update runs only while this is
    /// above zero.
    /// </summary>
    private                  float           endRejectTime;

    private GuildBrowserDetailData data;

    /// <summary>
    /// Arguments are guild address, fraction amount, price index and the use-current-price flag,
    /// all passed on from the fraction window's confirm callback.
    /// </summary>
    public Action<string, int, long,bool> onBuyShare;
    /// <summary>
    /// Receives the guild address and is raised only when the buy-seat popup is confirmed.
    /// </summary>
    public Action<string> onBuySlot;
    /// <summary>
    /// Receives the guild id, unlike the buy callbacks, which receive the address.
    /// </summary>
    public Action<string> onRequestJoin;
    public Action            onRefeshView;
    /// <summary>
    /// May be assigned after the panel is live; the member-list click waits until it is set.
    /// </summary>
    public IGuildDatasource Datasource { get; set; }

    /// <summary>
    /// Each listener added here is removed in OnDestroy.
    /// </summary>
    private void Awake() {
        buttonViewGuildMember.onClick.AddListener(OnViewGuildMemberClicked);
        buttonBuySlot.onClick.AddListener(OnBuySlotClicked);
        buttonBuyGuildShare.onClick.AddListener(OnBuyGuildShareClicked);
        buttonRequestJoin.onClick.AddListener(OnRequestJoinClicked);
    }

    private void OnDestroy() {
        buttonViewGuildMember.onClick.RemoveListener(OnViewGuildMemberClicked);
        buttonBuySlot.onClick.RemoveListener(OnBuySlotClicked);
        buttonBuyGuildShare.onClick.RemoveListener(OnBuyGuildShareClicked);
        buttonRequestJoin.onClick.RemoveListener(OnRequestJoinClicked);
    }

    private void Update() {
        // Clamping at zero makes the equality check below hold on exactly one frame. For example,
        // with 0.01 s left and a 0.016 s frame the value becomes 0 and the refresh is raised once;
        // on the next frame the outer check fails.
        if (endRejectTime > 0) {
            endRejectTime = Mathf.Max(endRejectTime - Time.deltaTime, 0);
            SetRejectTimeText(endRejectTime);
            if (endRejectTime == 0)
                RefreshGuildData();
        }
    }

    private void RefreshGuildData() {
        onRefeshView?.Invoke();
    }

    private void SetRejectTimeText(float endRejectTime) {
        var time = TimeSpan.FromSeconds(endRejectTime);

        // Under a day the label shows a clock, for example 3725 s gives 01:02:05. Otherwise it
        // shows whole days only: 90000 s gives "1 day" and 200000 s gives "2 days".
        if (time.Days < 1)
            textRejectEndDate.text = time.ToString(@"hh\:mm\:ss");
        else {
            var days = time.Days;
            textRejectEndDate.text = string.Format("{0} {1}", days, days > 1 ? "days" : "day");
        }
    }

    /// <summary>
    /// Async void, so every failure must be caught here. The loading object stays visible until the
    /// task completes, and a null result hides the content.
    /// </summary>
    public async void SetData(Task<GuildBrowserDetailData> dataTask, bool isAlreadyInGuild, bool hasSeatOnSale) {
        try {
            loadingObject.SetActive(true);

            data = await dataTask;
            content.gameObject.SetActive(data != null);
            if (data == null) {
                loadingObject.SetActive(false);
                return;
            }

            detailBasicInfo.SetData(GetBasicInfoData(data), data.socialViewData);
            // The slot price is shown on both the buy-seat label and the request-join label.
            textBuySharePrice.text        = SdkGuildHelper.FormatSeatPrice(data.guildSharePrice);
            textBuySlotPrice.text         = SdkGuildHelper.FormatSeatPrice(data.guildSlotPrice);
            textRequestJoinSlotPrice.text = SdkGuildHelper.FormatSeatPrice(data.guildSlotPrice);

            // The role sets the share button. The seat button visibility it sets is set again
            // below in the full-guild branch and in each recognised request state.
            ApplyGuildRoleInfo(data.guildRole);
            // A seat on sale elsewhere is handled like a full guild. For example, 30/30 members
            // gives true, and 12/30 with hasSeatOnSale also gives true.
            var isGuildHasFullMember = data.guildCurrentMember >= data.guildMaxMember | hasSeatOnSale;
            guildFullCover.SetActive(isGuildHasFullMember);
            if (!isGuildHasFullMember)
                ApplyApproveStatus(isAlreadyInGuild, hasSeatOnSale);
            else {
                buttonBuySlot.gameObject.SetActive(false);
                buttonRequestJoin.gameObject.SetActive(false);
                waitForApproveCover.gameObject.SetActive(false);
                requestRejectCovert.gameObject.SetActive(false);
            }

            loadingObject.SetActive(false);

            // Earnings arrive as fractions, so 0.15 is shown as "15 %".
            textGuildMasterEarning.text      = string.Format("{0} %", data.guildMasterEarnings     * 100);
            textSeatOwnerEarning.text        = string.Format("{0} %", data.guildSeatOwnerEarnings  * 100);
            textFractionOwnerEarning.text    = string.Format("{0} %", data.guildFractionOwnersEarnings * 100);
            // Zero and one both take the singular, so a value of 1 gives "Sold 1 Fraction" inside
            // the colour tag.
            textSoldFractions.text           = string.Format(soldFractionFormat, string.Format("{0} {1}", data.totalFractionSold, data.totalFractionSold <= 1 ? "Fraction" : "Fractions"));
            // Fullness is passed separately from hasSeatOnSale so that GetTextContent can prefer
            // the full-guild message.
            textCover.text                   = GetTextContent(data.guildCurrentMember >= data.guildMaxMember, hasSeatOnSale);
        }
        catch (Exception exception) {
            Debug.LogError(exception);
            // Any failure, including one from the data task, hides both content and spinner; the
            // buttons keep their previous state.
            content.gameObject.SetActive(false);
            loadingObject.SetActive(false);
        }
    }

    /// <summary>
    /// With no request, or a rejection whose remaining time is zero, the viewer may ask again. The
    /// request button is then shown but made non-interactive if they are already in a guild or have
    /// a seat on sale.
    /// </summary>
    private void ApplyApproveStatus(bool isAlreadyInGuild, bool hasSeatOnSale) {
        if ((data.joinRequestStatus.state == null) || (data.joinRequestStatus.state.status.Equals("rejected") && (data.joinRequestStatus.state.remain_time == 0))) {
            buttonRequestJoin.interactable = !isAlreadyInGuild    && !hasSeatOnSale;
            buttonBuySlot.gameObject.SetActive(false);
            buttonRequestJoin.gameObject.SetActive(true);
            waitForApproveCover.gameObject.SetActive(false);
            requestRejectCovert.gameObject.SetActive(false);

            return;
        }

        // A status other than the three below changes nothing, leaving the visibility set by
        // ApplyGuildRoleInfo.
        switch (data.joinRequestStatus.state.status) {
            case "accepted": {
                buttonBuySlot.interactable = !isAlreadyInGuild        && !hasSeatOnSale;
                buttonBuySlot.gameObject.SetActive(true);
                buttonRequestJoin.gameObject.SetActive(false);
                requestRejectCovert.gameObject.SetActive(false);
                waitForApproveCover.gameObject.SetActive(false);
                break;
            }
            case "pending": {
                buttonBuySlot.gameObject.SetActive(false);
                buttonRequestJoin.gameObject.SetActive(false);
                requestRejectCovert.gameObject.SetActive(false);
                waitForApproveCover.gameObject.SetActive(true);
                break;
            }
            case "rejected": {
                buttonBuySlot.gameObject.SetActive(false);
                buttonRequestJoin.gameObject.SetActive(false);
                waitForApproveCover.gameObject.SetActive(false);
                requestRejectCovert.gameObject.SetActive(true);
                // remain_time is in seconds and starts the Update countdown that later raises
                // onRefeshView.
                SetRejectTime(data.joinRequestStatus.state.remain_time);
                break;
            }
        }
    }

    /// <summary>
    /// The long count of seconds is stored as a float for the per-frame countdown.
    /// </summary>
    private void SetRejectTime(long rejectEndDate) {
        endRejectTime = rejectEndDate;
    }

    /// <summary>
    /// When both conditions hold, the full-guild message wins; with neither, the cover text is
    /// empty.
    /// </summary>
    private string GetTextContent(bool isMaxUserReach, bool hasSeatOnSale) {
        if (isMaxUserReach) return "This guild is full, you cannot buy seats";
        if (hasSeatOnSale) return "You already have a seat in another guild";
        return "";
    }

    /// <summary>
    /// Missing metadata falls back to level 1 and an empty avatar. guildMaxExp is null when the
    /// guild has no next level.
    /// </summary>
    private GuildDetailBasicInfoData GetBasicInfoData(GuildBrowserDetailData data) {
        return new GuildDetailBasicInfoData {
            guildAddress     = data.guildAddress,
            guildName        = data.guildName,
            guildLevel       = data.metadata?.level ?? 1,
            guildAvatar      = data.metadata?.avatar ?? "",
            guildCurrentExp  = data.gameServerGuildInfo.trophy,
            guildMaxExp      = data.gameServerGuildInfo.next_level?.trophies,
            guildRank        = data.guildRank,
            guildMemberCurrent = data.guildCurrentMember,
            guildMemberMax     = data.guildMaxMember,
            guildMaster = data.guildLeader
        };
    }

    /// <summary>
    /// The int is cast to the helper's role enum. Values other than the three listed leave both
    /// buttons as they were.
    /// </summary>
    private void ApplyGuildRoleInfo(int guildRole) {
        switch ((SdkGuildHelper.GuildRole)guildRole) {
            case SdkGuildHelper.GuildRole.Guest:
                buttonBuyGuildShare.gameObject.SetActive(true);
                buttonBuySlot.gameObject.SetActive(true);
                break;
            case SdkGuildHelper.GuildRole.Leader:
                buttonBuyGuildShare.gameObject.SetActive(false);
                buttonBuySlot.gameObject.SetActive(false);
                break;
            case SdkGuildHelper.GuildRole.Member:
                buttonBuyGuildShare.gameObject.SetActive(true);
                buttonBuySlot.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Reads the guild's membership before the fetch so the datasource can be told whether the
    /// viewer belongs to this guild.
    /// </summary>
    private async void OnViewGuildMemberClicked() {
        try {
            if (data == null)
                return;

            this.ShowApiLoadingScreen();
            var isInThisGuild         = SdkGuildHelper.IsInGuild(data.guildAddress);
            if (Datasource == null)
                await UniTask.WaitUntil(() => Datasource != null);
            var guildMembers  = await Datasource.GetGuildMembers(data.guildId, isInThisGuild);
            this.HideApiLoadingScreen();
            // The popup uses the game-server guild id and owner name rather than data.guildId, and
            // it leaves out banned members.
            var properties = new GuildMemberWindowProperties {
                guildId        = data.gameServerGuildInfo.id,
                initGuildMember  = guildMembers.Where(member => !member.is_banned).ToList(),
                guildOwner = data.gameServerGuildInfo.owner.name
            };
            this.ShowPopup(UINameType.GuildMemberWindow, properties);
        }
        catch (Exception exception) {
            // Hides the loading screen before showing the error so that it does not stay over the
            // popup.
            this.HideApiLoadingScreen();
            this.ShowException(exception);
        }
    }

    private async void OnBuySlotClicked() {
        try {
            this.ShowApiLoadingScreen();
            // Fetches the seat price for this guild, passing the cached slot price. The popup
            // shows this value rather than the one shown in SetData.
            var slotPrice = await SdkGuildHelper.GetGuildBuySlotPrice(data.guildId, data.guildSlotPrice);

            var properties = new GuildBuySeatWindowProperties {
                guildName           = data.guildName,
                guildMaster         = data.guildLeader,
                rank                = data.guildRank,
                level               = data.guildLevel,
                avatar              = data.metadata.avatar,
                seatPrice           = slotPrice,
                trophiesMinimum     = data.gameServerGuildInfo.minimum_trophy_config.min_trophy,
                onConfirmAction     = () => { onBuySlot?.Invoke(data.guildAddress); } 
            };

            this.HideApiLoadingScreen();
            this.ShowPopup(UINameType.GuildBuySeatWindow, properties);
        }
        catch (Exception exception) {
            this.HideApiLoadingScreen();
            this.ShowException(exception);
        }
    }

    private void OnRequestJoinClicked() {
        // Sends the guild id; the visible state changes only after the owner refreshes and calls
        // SetData again.
        onRequestJoin?.Invoke(data.guildId);
    }

    /// <summary>
    /// Builds the buy-fraction popup entirely from cached data, including the price index the price
    /// was read at, so the loading screen is hidden again before any popup appears.
    /// </summary>
    private async void OnBuyGuildShareClicked() {
        try {
            this.ShowApiLoadingScreen();

            var properties = new GuildSellBuyFractionWindowProperties {
                title                       = "Buy Fractions",
                guildId                     = data.guildId,
                guildName                   = data.guildName,
                rank                        = data.guildRank,
                guildMaster                 = data.guildLeader,
                avatar                      = data.metadata.avatar,
                fractionPrice               = data.guildSharePrice,
                priceIndex                  = data.guildSharePriceIndex,
                level                       = data.guildLevel,
                isBuyAction                 = true,
                onConfirmAction             = (amount, index, useCurrentPrice) => {
                    // Adds the guild address to the popup's amount, index and price flag before
                    // raising onBuyShare.
                    onBuyShare?.Invoke(data.guildAddress, amount, index, useCurrentPrice);
                }
            };

            this.HideApiLoadingScreen();
            this.ShowPopup(UINameType.SellBuyFractionWindow, properties);
        }
        catch (Exception exception) {
            this.HideApiLoadingScreen();
            this.ShowException(exception);
        }
    }
}
