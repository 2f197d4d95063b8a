/*
 * Runs the mailbox window. It loads pages of mail through the shared mailbox view model and feeds
 * them to the scrolling list, acting as the list's data source and its click delegate. The picked
 * mail is shown in the content pane. Mail data lives in the view model's list, which the list view
 * and the handlers here both read and edit in place, so the rows must be refreshed after any
 * change to it. Refreshes and page loads share one busy flag. Each button handler wraps its server
 * call in the loading screen and hides it on both success and error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.TheFallenGames.OSA.Util.PullToRefresh;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Wheels.Domain;
using Debug = UnityEngine.Debug;
using Doozy.Runtime.UIManager;

public class MailBoxPopup : AWindowController<MailBoxPopupProperties>, IMailBrowserDatasource, IMailBrowserDelegate
{
    /// <summary>
    /// Page number last requested. A pull-up load asks for currentPage + 1, and a full refresh
    /// resets it to 1.
    /// </summary>
    private int currentPage = 1;
    /// <summary>
    /// Mails requested per page; pageCount is derived from it.
    /// </summary>
    private int pageSize = 100;

    [SerializeField] private Button buttonClose;
    [SerializeField] private Button buttonDeleteReadMails;
    [SerializeField] private Button buttonClaimAlls;
    [SerializeField] private TMP_Text textTotalMail;

    [SerializeField] private MailContentPart mailContentPart;
    [SerializeField] private GameObject mailDrawerPart;
    [SerializeField] private MailBrowserScrollView mailBrowserScrollView;
    [SerializeField] private PullToRefreshBehaviour pullToRefreshBehaviour;
    [SerializeField] private GameObject emptyContentPart;

    /// <summary>
    /// Both properties read through to the shared view model on every access, so they reflect
    /// whatever it holds at that moment.
    /// </summary>
    private MailBoxViewModel MailBoxViewModel => APIManager.Data.MailBoxViewModel;
    private List<MailDataModel> mails => MailBoxViewModel.ListMailBoxModel.data;

    /// <summary>
    /// Index of the highlighted row, handed to each row through GetDataAt. It is set to -1 after a
    /// delete so that no row matches.
    /// </summary>
    private int selectedMailIndex = 0;
    /// <summary>
    /// Total page count, recomputed after each load. It starts at 0, so LoadData does nothing until
    /// a load has set it.
    /// </summary>
    private int pageCount;

    /// <summary>
    /// Detail of the last opened or claimed mail; ShowReward builds its popup from it.
    /// </summary>
    private MailDataModel selectMailDataModel = null;

    /// <summary>
    /// Busy flag shared by RefreshData and LoadData. A call made while it is set returns at once
    /// and is not queued.
    /// </summary>
    private bool isLoadingData = false;

    /// <summary>
    /// Hides any previous detail before the first load, so a stale mail isn't shown while data
    /// arrives.
    /// </summary>
    protected override async void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        mailContentPart.HideContent();
        await RefreshData();
    }

    /// <summary>
    /// Fetches one page into the view model, then updates the page count and the total label from
    /// the result. Errors are shown here and rethrown, so the caller's remaining steps are skipped.
    /// </summary>
    private async Task LoadMails(int page, int pageSize)
    {
        try
        {
            await APIManager.Data.MailBoxViewModel.GetListMailBox(page, pageSize);

            var total = MailBoxViewModel.ListMailBoxModel.total;
            // Ceiling division: a total of 250 with a page size of 100 gives 2 + 1 = 3 pages, 200
            // gives exactly 2, and 0 gives 0.
            pageCount = (total / pageSize) + ((total % pageSize) == 0 ? 0 : 1);

            // The label shows the number of mails held in the local list, not the server total.
            textTotalMail.text = mails.Count.ToString();
        }
        catch (Exception ex)
        {
            this.ShowException(ex);
            throw ex;
        }
    }

    /// <summary>
    /// Loads a further page for the pull-up gesture and adds rows for it. Pages past pageCount, or
    /// calls made while busy, are ignored.
    /// </summary>
    private async Task LoadData(int page)
    {
        if (page > pageCount || isLoadingData)
        {
            return;
        }

        try
        {
            currentPage = page;
            isLoadingData = true;
            await LoadMails(currentPage, pageSize);
            // New rows are inserted after the rows the view already holds.
            mailBrowserScrollView.InsertItemsView(mailBrowserScrollView.GetItemsCount(), mails.Count);
        }
        catch (Exception ex)
        {
            this.ShowException(ex);
        }
        finally
        {
            isLoadingData = false;
        }
    }

    /// <summary>
    /// Reloads from page one and rebuilds the whole list. It also binds the view's data source and
    /// delegate, which the view's row callbacks read.
    /// </summary>
    private async Task RefreshData()
    {
        if (isLoadingData)
        {
            return;
        }

        try
        {
            mailBrowserScrollView.Datasource = this;
            mailBrowserScrollView.Delegate = this;
            currentPage = 1;
            isLoadingData = true;
            await LoadMails(currentPage, pageSize);
            // The view is only initialized and refreshed once its object is active in the
            // hierarchy, so this may wait across frames while the window is still being shown.
            await UniTask.WaitUntil(() => mailBrowserScrollView.gameObject.activeInHierarchy);
            // Init runs once; later refreshes reuse the initialized view.
            if (!mailBrowserScrollView.IsInitialized)
            {
                mailBrowserScrollView.Init();
            }

            GetDataCount();
            mailBrowserScrollView.RefreshView();
            // Switches between the empty-mailbox panel and the content and drawer panels.
            UpdateMailContentPart(mails);
        }
        catch (Exception ex)
        {
            this.ShowException(ex);
        }
        finally
        {
            isLoadingData = false;
        }
    }

    protected override void AddListeners()
    {
        // The content pane actions are assigned as delegates rather than added as listeners, so
        // each call replaces them instead of stacking them, and RemoveListeners leaves them in
        // place.
        base.AddListeners();
        buttonClose.onClick.AddListener(OnCloseClicked);
        buttonDeleteReadMails.onClick.AddListener(OnDeleteReadMailsClicked);
        buttonClaimAlls.onClick.AddListener(OnClaimAllMailsClicked);
        pullToRefreshBehaviour.OnRefreshWithSign.AddListener(OnRefreshWithSign);

        mailContentPart.onClaimMailItem = OnClaimMailItem;
        mailContentPart.onDeleteMail = OnDeleteMail;
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonClose.onClick.RemoveListener(OnCloseClicked);
        buttonDeleteReadMails.onClick.RemoveListener(OnDeleteReadMailsClicked);
        buttonClaimAlls.onClick.RemoveListener(OnClaimAllMailsClicked);
        pullToRefreshBehaviour.OnRefreshWithSign.RemoveListener(OnRefreshWithSign);
    }

    /// <summary>
    /// Pull-to-refresh reports the pull direction as a sign. Exactly 1 reloads from the first page;
    /// any other value asks for the next page.
    /// </summary>
    private async void OnRefreshWithSign(float sign)
    {
        Debug.Log($"sign: {sign}");
        if (sign == 1f)
        { 
            await RefreshData();
        }
        else
        {
            await LoadData(currentPage + 1);
        }
    }

    private void OnCloseClicked()
    {
        UI_Close();
    }

    /// <summary>
    /// Only checks whether the sequence is empty; the parameter shadows the mails property.
    /// </summary>
    private void UpdateMailContentPart(IEnumerable<MailDataModel> mails)
    {
        if (mails.Count() == 0)
        {
            emptyContentPart.SetActive(true);
            mailContentPart.gameObject.SetActive(false);
            mailDrawerPart.gameObject.SetActive(false);
        }
        else
        {
            emptyContentPart.SetActive(false);
            mailContentPart.gameObject.SetActive(true);
            mailDrawerPart.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Calls the view model's DeleteAllMail, then reloads from page one and clears the detail pane,
    /// since the mail it showed may be gone.
    /// </summary>
    private async void OnDeleteReadMailsClicked()
    {
        try
        {
            this.ShowApiLoadingScreen(true, "");
            await APIManager.Data.MailBoxViewModel.DeleteAllMail();
            await RefreshData();
            mailContentPart.HideContent();
            this.HideApiLoadingScreen();
        }
        catch (Exception ex)
        {
            this.HideApiLoadingScreen();
            this.ShowException(ex);
        }
    }

    /// <summary>
    /// Claims the rewards of every mail. The list is reloaded only when the returned list has
    /// entries, and the reward popup is raised after the loading screen is hidden.
    /// </summary>
    private async void OnClaimAllMailsClicked()
    {
        try
        {
            this.ShowApiLoadingScreen(true, "");
            var allReward = await APIManager.Data.MailBoxViewModel.ClaimAllMail();
            if (allReward.Count > 0)
            {
                await RefreshData();
            }

            this.HideApiLoadingScreen();
            ShowRewards(allReward);
        }
        catch (Exception ex)
        {
            this.HideApiLoadingScreen();
            this.ShowException(ex);
        }
    }

    /// <summary>
    /// After the server delete, the mail is removed from the local list by id instead of being
    /// refetched. Only the first match is removed, and nothing is removed if the id is absent.
    /// </summary>
    private async void OnDeleteMail(int mailId)
    {
        try
        {
            this.ShowApiLoadingScreen(true, "");
            await APIManager.Data.MailBoxViewModel.DeleteMail(mailId);
            for (int i = 0; i < mails.Count; i++)
            {
                if (mails[i].id == mailId)
                {
                    mails.RemoveAt(i);
                    break;
                }
            }

            // -1 matches no row index, so no row stays highlighted.
            selectedMailIndex = -1;
            mailContentPart.HideContent();
            // When the last mail is gone, a full reload runs so the empty panel and page count
            // update.
            if (mails.Count > 0)
            {
                mailBrowserScrollView.RefreshView();
                textTotalMail.text = mails.Count.ToString();
            }
            else
            {
                await RefreshData();
            }
            this.HideApiLoadingScreen();
        }
        catch (Exception ex)
        {
            this.HideApiLoadingScreen();
            this.ShowException(ex);
        }
    }

    /// <summary>
    /// Marks the claimed mail in the local list and redraws the rows. It then refetches that mail's
    /// detail so the pane shows the claimed state, and finally shows that mail's rewards.
    /// </summary>
    private async void OnClaimMailItem(int mailId)
    {
        try
        {
            this.ShowApiLoadingScreen(true, "");
            await APIManager.Data.MailBoxViewModel.ClaimMailReward(mailId);

            MailDataModel claimedMail = null;
            foreach (var mail in mails)
            {
                if (mail.id == mailId)
                {
                    mail.claimed = true;
                    claimedMail = mail;
                    break;
                }
            }

            mailBrowserScrollView.RefreshView();

            if (claimedMail != null)
            {
                // Stored so that ShowReward builds its popup from the refreshed detail.
                this.selectMailDataModel = await ShowMailDetailByMailId(claimedMail.id);
            }

            this.HideApiLoadingScreen();
            ShowReward();
        }
        catch (Exception ex)
        {
            this.HideApiLoadingScreen();
            this.ShowException(ex);
        }
    }

    /// <summary>
    /// Wraps the single selected mail in a list so ShowRewards can be reused; does nothing when no
    /// mail is selected.
    /// </summary>
    private void ShowReward()
    {
        if (selectMailDataModel != null)
        {
            var mails = new List<MailDataModel> { selectMailDataModel };
            ShowRewards(mails);
        }

    }

    /// <summary>
    /// Totals the rewards of the given mails. Game items are summed by id, equipment entries are
    /// kept one per item with its rarity, heroes are listed, and trophies are summed. For example,
    /// two mails each granting 5 of the same game item and 10 trophies give that id a count of 10
    /// and 20 trophies. Ids in none of the three groups are skipped.
    /// </summary>
    private void ShowRewards(List<MailDataModel> mailDataModles)
    {
        Dictionary<int, int> gameItemRewardCntDict = new Dictionary<int, int>();
        int addTrophy = 0;
        List<KeyValuePair<int, int>> equipmentRewardWithRarity = new List<KeyValuePair<int, int>>();
        List<int> characterReward = new List<int>();
        foreach (var mailDataModel in mailDataModles)
        {
            // A null item list counts as empty, so trophy-only mails still add their trophies.
            foreach (var item in mailDataModel.extra_data.items ?? new List<MailItemData>())
            {
                int itemId = GameItemIDHelper.ConvertFromString(item.item_id);
                if (GameItemIDHelper.IsGameItemId(itemId))
                {
                    if (gameItemRewardCntDict.ContainsKey(itemId))
                    {
                        gameItemRewardCntDict[itemId] += item.quantity;
                    }
                    else
                    {
                        gameItemRewardCntDict.Add(itemId, item.quantity);
                    }
                }
                else if (GameItemIDHelper.IsEquipmentId(itemId))
                {
                    equipmentRewardWithRarity.Add(new KeyValuePair<int, int>(itemId, item.rarity));
                }
                else if (GameItemIDHelper.IsCharacterId(itemId))
                {
                    characterReward.Add(itemId);
                }
            }

            addTrophy += mailDataModel.extra_data.trophy;
        }

        // No popup is posted when nothing was gained.
        if (gameItemRewardCntDict.Count > 0 || equipmentRewardWithRarity.Count > 0 || characterReward.Count > 0 || addTrophy > 0)
        {
            var rewardCollectedPopupProperties = new RewardCollectedPopupProperties(gameItemRewardCntDict, equipmentRewardWithRarity, characterReward);
            if (addTrophy > 0)
            {
                rewardCollectedPopupProperties.SetTroph(addTrophy);
            }
            APIEventManager.Dispatcher.PostEvent(
                EventID.OpenWindow, (object)new OpenWindowEventData(
                    UINameType.RewardCollectedPopup,
                    rewardCollectedPopupProperties)
            );
        }
    }

    /// <summary>
    /// Called by the scroll view when a row is tapped. It records the selection, shows the detail,
    /// and redraws the rows so the highlight and read state update.
    /// </summary>
    public async void OnMailClicked(int index)
    {
        try
        {
            this.ShowApiLoadingScreen(true, "");
            selectedMailIndex = index;
            selectMailDataModel = await ShowMailDetail(index);
            mailBrowserScrollView.RefreshView();
            this.HideApiLoadingScreen();
        }
        catch (Exception ex)
        {
            this.HideApiLoadingScreen();
            this.ShowException(ex);
        }
    }

    /// <summary>
    /// Resolves the row to its mail id and fetches the detail. It marks the local entry as seen so
    /// the row draws as read without a reload.
    /// </summary>
    private async Task<MailDetailModel> ShowMailDetail(int index)
    {
        var mailDataModel = GetDataAt(index);

        var mailDetail = await APIManager.Data.MailBoxViewModel.ViewMail(mailDataModel.mailData.id);
        mails[index].seen = true;


        MailData.Status status = mailDetail.seen ? MailData.Status.read : MailData.Status.unread;
        mailContentPart.ShowMail(mailDetail.id, mailDetail.extra_data.title, mailDetail.extra_data.from, mailDetail.created_time,
            mailDetail.mail.data.text, mailDetail.extra_data.items, mailDetail.claimed, status, mailDetail.extra_data.trophy);

        return mailDetail;
    }

    /// <summary>
    /// Same display as ShowMailDetail, but looked up by id, without touching the local list or the
    /// selection.
    /// </summary>
    private async Task<MailDetailModel> ShowMailDetailByMailId(int mailid)
    {
        var mailDetail = await APIManager.Data.MailBoxViewModel.ViewMail(mailid);
        MailData.Status status = mailDetail.seen ? MailData.Status.read : MailData.Status.unread;
        mailContentPart.ShowMail(mailDetail.id, mailDetail.extra_data.title, mailDetail.extra_data.from, mailDetail.created_time,
            mailDetail.mail.data.text, mailDetail.extra_data.items, mailDetail.claimed, status, mailDetail.extra_data.trophy);

        return mailDetail;
    }

    /// <summary>
    /// Builds a fresh row model from the local list on each call; an index at or past the end gives
    /// null. The model carries the current selection so each row can tell whether it is
    /// highlighted.
    /// </summary>
    public MailBoxItemData GetDataAt(int index)
    {
        if (index >= mails.Count)
        {
            return null;
        }

        var mailData = mails[index];
        var mailItemData = new MailBoxItemData()
        {
            selectedIndex = this.selectedMailIndex,
            mailData = new MailData
            {
                id = mailData.id,
                title = mailData.extra_data.title,
                sender = mailData.extra_data.from,
                status = mailData.seen ? MailData.Status.read : MailData.Status.unread,
                itemClaimed = mailData.claimed,
                date = mailData.created_time,
                items = mailData.extra_data.items,
                trophy = mailData.extra_data.trophy
            }
        };

        return mailItemData;
    }

    /// <summary>
    /// Row count for the scroll view, equal to the number of mails in the local list.
    /// </summary>
    public int GetDataCount()
    {
        return mails.Count;
    }

    private void OnDisable()
    {
        //Make sure when closing this window, the mail icon on TopBar menu will reload the unread mails, even if the user didn't interact with the mail.
        HeaderBarPanel.Instance?.RefreshUnreadMails();
    }
}
