/*
 * Loads a user's guild transaction history, turns each record into a display model and feeds the
 * list to a scroll view that pulls rows through the datasource methods. LoadHistoryData awaits the
 * fetch, stores the list, then calls RefreshBrowserView, which waits until the scroll view is
 * active and enabled, initializes it once and refreshes it. GetDataAt and GetDataCount read the
 * stored list, so a load has to finish before the view queries them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Mirai;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class GuildUserHistoryTab : MonoBehaviour, IGuildUserHistoryBrowserDatasource, IGuildUserHistoryBrowserDelegate
{
    [SerializeField] private GuildUserHistoryScrollView historyScrollView;

    /// <summary>
    /// Null until the first load completes; it is replaced as a whole on each load.
    /// </summary>
    private List<GuildUserHistoryItemModel> historyItems;
    /// <summary>
    /// Source for the pending wait in RefreshBrowserView; a newer refresh cancels it so that only
    /// the latest call goes on to refresh the view.
    /// </summary>
    private CancellationTokenSource refreshBrowserSource;

    private void Awake()
    {
        historyScrollView.Datasource = this;
        historyScrollView.Delegate = this;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public async void LoadHistoryData(string userId)
    {
        historyItems = (await LoadUserHistoryData(userId)).ToList();
        RefreshBrowserView();
    }

    private async Task<IEnumerable<GuildUserHistoryItemModel>> LoadUserHistoryData(string userId)
    {
        var guildUserHistoryItems = new List<GuildUserHistoryItemModel>();
        // Requests a single page with the arguments 1 and 100; no further pages are fetched.
        var userHistoryPage = await SdkGuildHelper.GetUserHistory(1, 100);
        var amount = userHistoryPage.Count;
        for (int i = 0; i < amount; i++)
        {
            var history = userHistoryPage[i];
            var historyModel = GetHistoryData(history);
            // Level and avatar come from the guild's metadata, not from the history record itself.
            var guildInfoMetaData = SdkGuildHelper.GetGuildMetadata(history.guild);
            // Every record gets Success status, and its quantity and action are taken from the
            // converted transaction model.
            guildUserHistoryItems.Add(new GuildUserHistoryItemModel
            {
                guildName = history.guild.name,
                guildLevel = guildInfoMetaData.level,
                historyModel = historyModel,
                quantity = historyModel.amount,
                historyDate = history.createdAt,
                historyAction = historyModel.type,
                historyStatus = HistoryStatus.Success,
                guildAvatar = guildInfoMetaData.avatar,
            });
        }

        return guildUserHistoryItems;
    }
    
    private TransactionHistoryModel GetHistoryData(UserHistory history)
    {
        GuildHistoryMetadata guildHistoryMetadataModel = null;
        // Metadata is converted to its string form and parsed as JSON; without metadata the model
        // receives null.
        if (history.metadata != null)
        {
            guildHistoryMetadataModel = JsonConvert.DeserializeObject<GuildHistoryMetadata>(history.metadata.ToString());
        }
        
        // For game events the metadata's action becomes the transaction type, so the row shows the
        // specific action; with no metadata the type stays "game-event".
        if (history.type == "game-event")
        {
            return new TransactionHistoryModel(guildHistoryMetadataModel == null ? history.type : guildHistoryMetadataModel.action,
             history.guild._id, history.user, history.amount, history.price, guildHistoryMetadataModel);
        }
        else
        {
            return new TransactionHistoryModel(history.type, history.guild._id, history.user,
            history.amount, history.price, guildHistoryMetadataModel);
        }
    }

    public async void RefreshBrowserView()
    {
        // Cancelling the previous source makes its pending WaitUntil throw, and the catch below
        // absorbs that, ending the older call.
        if (refreshBrowserSource != null)
        {
            refreshBrowserSource.Cancel();
        }
        refreshBrowserSource = new CancellationTokenSource();
        try
        {
            if (!historyScrollView.gameObject.activeInHierarchy || !historyScrollView.enabled)
            {
                // Checks on every FixedUpdate until the scroll view is both active in the
                // hierarchy and enabled.
                await UniTask.WaitUntil(() => historyScrollView.gameObject.activeInHierarchy && historyScrollView.enabled, PlayerLoopTiming.FixedUpdate, refreshBrowserSource.Token);
                refreshBrowserSource = null;
            }

            // Init runs only on the first refresh that reaches this point.
            if (!historyScrollView.IsInitialized)
            {
                historyScrollView.Init();
            }
            
            historyScrollView.RefreshView();
        }
        catch (Exception e)
        {
            return;
        }
    }

    public GuildUserHistoryItemModel GetDataAt(int index)
    {
        return historyItems[index];
    }

    public int GetDataCount()
    {
        return historyItems.Count;
    }

    public void OnItemSelect(int index)
    {
    }
}
