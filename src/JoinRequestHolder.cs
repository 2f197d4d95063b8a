/*
 * Keeps the player's own guild join requests in one paged list and serves it to a scroll view as
 * both datasource and delegate. ReloadRequestData starts again at page 1 and replaces the list.
 * LoadRequestData adds the next page to the end. A pull with sign 1 reloads, while any other pull
 * loads the next page and inserts only the new item views. Approve and reject call the same API
 * with true or false, remove the row locally, and reload from the server once the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.TheFallenGames.OSA.Util.PullToRefresh;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Containers;
using UnityEngine;

public class JoinRequestHolder : MonoBehaviour, IGuildOfficeJoinRequestBrowserDatasource,
    IGuildOfficeJoinRequestBrowserDelegate
{
    [SerializeField] private GuildOfficeJoinRequestBrowserScrollView joinRequestScrollView;
    [SerializeField] private PullToRefreshBehaviour pullToRefreshBehaviour;
    [SerializeField] private GameObject joinRequestNotification;
    [SerializeField] private GameObject noJoinRequestNotification;

    /// <summary>
    /// Scroll view item indexes are indexes into this list, so each removal or addition must be
    /// followed by a view refresh or insert.
    /// </summary>
    private List<GuildUserJoinRequestData> joinRequests = new();

    private int currentPage = 1;

    private int pageSize = 100;

    private int pageCount = 1;

    private bool isExecuteLoadingData = false;

    private void Awake()
    {
        joinRequestScrollView.Datasource = this;
        joinRequestScrollView.Delegate = this;
        pullToRefreshBehaviour.OnRefreshWithSign.AddListener(OnPullRefresh);
    }

    private void OnDestroy()
    {
        pullToRefreshBehaviour.OnRefreshWithSign.RemoveListener(OnPullRefresh);
    }

    public async Task ReloadRequestData()
    {
        try
        {
            currentPage = 1;
            string guildId = SdkGuildHelper.GetMyGuildId();
            GuildJoinRequestData guildJoinRequestData =
                await APIManager.Data.GuildViewModel.GetGuildJoinRequest(guildId, currentPage, pageSize);
            // Ceiling division: a total of 250 gives 2 + 1 = 3 pages, 200 gives 2, and 0 gives 0.
            pageCount = guildJoinRequestData.total / pageSize + (guildJoinRequestData.total % pageSize > 0 ? 1 : 0);
            joinRequests.Clear();
            joinRequests.AddRange(guildJoinRequestData.users);
            joinRequestNotification.SetActive(joinRequests.Count > 0);
            noJoinRequestNotification.SetActive(joinRequests.Count == 0);
        }
        catch (Exception e)
        {
            throw;
        }
    }

    /// <summary>
    /// Unlike ReloadRequestData, this keeps the existing rows and does not update the two
    /// notification objects.
    /// </summary>
    private async Task<GuildJoinRequestData> LoadRequestData(int page)
    {
        try
        {
            currentPage = page;
            string guildId = SdkGuildHelper.GetMyGuildId();
            GuildJoinRequestData guildJoinRequestData =
                await APIManager.Data.GuildViewModel.GetGuildJoinRequest(guildId, currentPage, pageSize);
            pageCount = guildJoinRequestData.total / pageSize + (guildJoinRequestData.total % pageSize > 0 ? 1 : 0);

            joinRequests.AddRange(guildJoinRequestData.users);
            return guildJoinRequestData;
        }
        catch (Exception e)
        {
            throw;
        }
    }

    /// <summary>
    /// Data is loaded before the object is activated, and the scroll view is refreshed after. On
    /// failure the error is shown.
    /// </summary>
    public async void Show()
    {
        try
        {
            await ReloadRequestData();
            gameObject.SetActive(true);
            await RefreshData();
        }
        catch (Exception e)
        {
            this.ShowException(e);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private async void OnPullRefresh(float sign)
    {
        Debug.Log($"pull sign: {sign}");
        // A pull that arrives while another load is running is ignored; the finally block clears
        // the flag even when a load throws.
        if (isExecuteLoadingData)
        {
            return;
        }

        isExecuteLoadingData = true;
        try
        {
        if (sign == 1f)
        {
            await ReloadRequestData();
            await RefreshData();
            isExecuteLoadingData = false;
        }
        else
        {
            // Loads only while pages remain: with currentPage 2 and pageCount 3, page 3 is loaded,
            // and the next pull finds 4 > 3 and loads nothing.
            if (currentPage + 1 <= pageCount)
            {
                GuildJoinRequestData guildJoinRequestData = await LoadRequestData(currentPage + 1);
                joinRequestScrollView.InsertItemsView(joinRequestScrollView.GetItemsCount(),
                    guildJoinRequestData.users.Count());
            }

            isExecuteLoadingData = false;
        }
        }
        catch (Exception e)
        {
            this.ShowException(e);
        }
        finally
        {
            isExecuteLoadingData = false;
        }
    }

    /// <summary>
    /// Returns null for an index past the end of the list, so the view can ask for a row that is no
    /// longer there.
    /// </summary>
    public JoinRequestModel GetDataAt(int index)
    {
        if (index >= joinRequests.Count)
        {
            return null;
        }

        GuildUserJoinRequestData requestData = joinRequests[index];
        return new JoinRequestModel
        {
            userId = requestData.id,
            mirai_id = requestData.mirai_id,
            memberName = requestData.GetJoinRequestName(),
            memberAvatarPath = SdkGuildHelper.GetUserAvatarUrl(""),
            join_date = requestData.join_date
        };
    }

    public int GetDataCount()
    {
        return joinRequests.Count;
    }

    /// <summary>
    /// The model is read before the row is removed, so the toast still has the member's name. After
    /// the row is removed, an empty list is reloaded from the server, since more requests may be
    /// waiting there; otherwise only the view is refreshed.
    /// </summary>
    public async void OnApproveRequest(int index)
    {
        try
        {
            this.ShowApiLoadingScreen();
            JoinRequestModel requestData = GetDataAt(index);
            int userId = requestData.userId;
            string guildId = SdkGuildHelper.GetMyGuildId();
            await APIManager.Data.GuildViewModel.ApproveJoinRequest(guildId, userId, true);
            joinRequests.RemoveAt(index);
            if (joinRequests.Count == 0)
            {
                await ReloadRequestData();
                joinRequestScrollView.RefreshView();
            }
            else
            {
                await RefreshData();
            }

            this.HideApiLoadingScreen();
            ToastNew.Show($"Approved request from {requestData.memberName}", 1.5f);
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Same flow as OnApproveRequest, with false passed to ApproveJoinRequest.
    /// </summary>
    public async void OnRejectRequest(int index)
    {
        try
        {
            this.ShowApiLoadingScreen();
            JoinRequestModel requestData = GetDataAt(index);
            int userId = requestData.userId;
            string guildId = SdkGuildHelper.GetMyGuildId();
            await APIManager.Data.GuildViewModel.ApproveJoinRequest(guildId, userId, false);
            joinRequests.RemoveAt(index);
            if (joinRequests.Count == 0)
            {
                await ReloadRequestData();
                joinRequestScrollView.RefreshView();
            }
            else
            {
                await RefreshData();
            }

            this.HideApiLoadingScreen();
            ToastNew.Show($"Rejected request from {requestData.memberName}", 1.5f);
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Starts the scroll view if needed and waits, checking each Update, until its Datasource is
    /// set before refreshing. Any exception is ignored.
    /// </summary>
    public async Task RefreshData()
    {
        try
        {
            if (!joinRequestScrollView.IsInitialized)
                joinRequestScrollView.Init();

            await UniTask.WaitUntil(() => joinRequestScrollView.Datasource != null,
                PlayerLoopTiming.Update);
            joinRequestScrollView.RefreshView();
        }
        catch
        {
            // ignored
        }
    }
}
