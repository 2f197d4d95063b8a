/*
 * Backs a scroll list of leased NFT heroes by acting as both datasource and delegate for its
 * GuildRentNftScrollView. The scroll view pulls rows through GetDataAt and GetDataCount and
 * reports taps to OnItemSelect. LoadLeaseNftData fills leaseNfts and then calls
 * RefreshBrowserView, which waits until the scroll view is active and enabled, initializes it
 * once, and redraws it. A tap posts an OpenWindow event for the hero popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using deVoid.Utils;
using ERC721;
using Elmelor;
using Elmelor.GraphQl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UserLeaseNftTab : MonoBehaviour, IGuildRentNftBrowserDatasource, IGuildRentNftBrowserDelegate
{
    [SerializeField] private GuildRentNftScrollView leaseNftScrollView;
	private CancellationTokenSource refreshBrowserSource;
    private List<GuildRentNftModel> leaseNfts;

    /// <summary>
    /// Wiring happens in Awake, so the scroll view has its datasource before any refresh can query
    /// counts.
    /// </summary>
    private void Awake()
    {
        leaseNftScrollView.Datasource = this;
        leaseNftScrollView.Delegate = this;
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// This is async void, so the list is replaced only after the load finishes; until then
    /// leaseNfts is null and GetDataCount would throw.
    /// </summary>
    public async void LoadLeaseNftData(string userId, string guildId)
    {
        leaseNfts = (await LoadUserLeaseNftData(userId, guildId)).ToList();
        RefreshBrowserView();
    }

    /// <summary>
    /// Builds 50 models with ids 0 to 49, names Hero 1 to Hero 50 and a price of 99 per day. Stars
    /// come from Random.Range(0, 6), which for ints yields 0 to 5.
    /// </summary>
    private async Task<IEnumerable<GuildRentNftModel>> LoadUserLeaseNftData(string userId, string guildId)
    {
	    var leaseNftList = new List<GuildRentNftModel>();
	    for (int i = 0; i < 50; i++)
	    {
		    var nft = new GuildRentNftModel
		    {
				nftId = i,
				stars = UnityEngine.Random.Range(0, 6),
				heroName = $"Hero {i+1}",
				priceRentPerDay = 99L
		    };
		    leaseNftList.Add(nft);
	    }
	    
	    return leaseNftList;
    }
    
    /// <summary>
    /// Each call cancels the previous token, so an earlier refresh still waiting for the view to
    /// become active ends with OperationCanceledException, which the catch absorbs; only the newest
    /// waiting call goes on to redraw.
    /// </summary>
    public async void RefreshBrowserView()
	{
		if (refreshBrowserSource != null)
		{
			// cancel all other refresh view tasks
			refreshBrowserSource.Cancel();
		}

		refreshBrowserSource = new CancellationTokenSource();

		try
		{
			if (!leaseNftScrollView.gameObject.activeInHierarchy || !leaseNftScrollView.enabled)
			{
				await UniTask.WaitUntil(() => leaseNftScrollView.gameObject.activeInHierarchy && leaseNftScrollView.enabled, PlayerLoopTiming.Update, refreshBrowserSource.Token);
				refreshBrowserSource = null;
			}

			// Init runs once, on the first refresh that gets this far.
			if (!leaseNftScrollView.IsInitialized)
			{
				leaseNftScrollView.Init();
			}

			leaseNftScrollView.RefreshView();
		}
		catch (Exception e)
		{
		}
	}
    
    /// <summary>
    /// The scroll view supplies indices from 0 to GetDataCount() - 1.
    /// </summary>
    public GuildRentNftModel GetDataAt(int index)
    {
	    return leaseNfts[index];
    }

    public int GetDataCount()
    {
	    return leaseNfts.Count;
    }

    /// <summary>
    /// Fills the popup with fixed values and sends it through the event dispatcher, which opens the
    /// window named by UINameType.
    /// </summary>
    public void OnItemSelect(int index)
    {
	    var data = new GuildRentLeaseNftHeroPopupProperties
	    {
		    heroLevel = 5,
		    heroName = "Character Name",
		    title = "LEASED NFT HERO",
		    heroStars = 5,
		    days = 10,
		    cost = 100,
		    rentRemainTime = 1699356060
	    };
	    var eventData = new OpenWindowEventData(UINameType.GuildRentLeaseNftHeroWindow, data);
	    APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, eventData);
    }
}
