/*
 * Backs a scroll list of rented NFT heroes by acting as datasource and delegate for its
 * GuildRentNftScrollView, which reads rows through GetDataAt and GetDataCount and reports taps to
 * OnItemSelect. LoadRentNftData fills rentedNfts. RefreshBrowserView waits for the scroll view to
 * be active and enabled, initializes it once and redraws it. A tap posts an OpenWindow event for
 * the hero popup.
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

public class UserRentNftTab : MonoBehaviour, IGuildRentNftBrowserDatasource, IGuildRentNftBrowserDelegate
{
    [SerializeField] private GuildRentNftScrollView rentNftScrollView;
	private CancellationTokenSource refreshBrowserSource;
    
    private List<GuildRentNftModel> rentedNfts;

    private void Awake()
    {
        rentNftScrollView.Datasource = this;
        rentNftScrollView.Delegate = this;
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
    /// Only stores the list; rows appear when RefreshBrowserView runs afterwards, and a refresh
    /// before this completes finds rentedNfts null.
    /// </summary>
    public async void LoadRentNftData(string userId, string guildId)
    {
        rentedNfts = (await LoadUserRentedNftData(userId, guildId)).ToList();
    }
    
    /// <summary>
    /// Produces 50 models with ids 0 to 49, names Hero 1 to Hero 50, a price of 99 and stars from 0
    /// to 5, because the int Random.Range excludes its upper bound.
    /// </summary>
    private async Task<IEnumerable<GuildRentNftModel>> LoadUserRentedNftData(string userId, string guildId)
    {
	    var rentedList = new List<GuildRentNftModel>();
	    for (int i = 0; i < 50; i++)
	    {
		    var nft = new GuildRentNftModel
		    {
				nftId = i,
				stars = UnityEngine.Random.Range(0, 6),
				heroName = $"Hero {i+1}",
				priceRentPerDay = 99L
		    };
		    rentedList.Add(nft);
	    }
	    
	    return rentedList;
    }
    
    /// <summary>
    /// A newer call cancels the token of a refresh still waiting for activation; the resulting
    /// OperationCanceledException lands in the catch, so only the latest waiting call redraws.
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
			if (!rentNftScrollView.gameObject.activeInHierarchy || !rentNftScrollView.enabled)
			{
				await UniTask.WaitUntil(() => rentNftScrollView.gameObject.activeInHierarchy && rentNftScrollView.enabled, PlayerLoopTiming.Update, refreshBrowserSource.Token);
				refreshBrowserSource = null;
			}

			if (!rentNftScrollView.IsInitialized)
			{
				rentNftScrollView.Init();
			}

			rentNftScrollView.RefreshView();
		}
		catch (Exception e)
		{
		}
	}
    
    /// <summary>
    /// Valid indices run from 0 to GetDataCount() - 1, as supplied by the scroll view.
    /// </summary>
    public GuildRentNftModel GetDataAt(int index)
    {
	    return rentedNfts[index];
    }

    public int GetDataCount()
    {
	    return rentedNfts.Count;
    }

    /// <summary>
    /// Builds fixed popup values and dispatches them as an OpenWindow event for the lease/rent hero
    /// window.
    /// </summary>
    public void OnItemSelect(int index)
    {
	    var data = new GuildRentLeaseNftHeroPopupProperties
	    {
		    heroLevel = 5,
		    heroName = "Character Name",
		    title = "RENTED NFT HERO",
		    heroStars = 5,
		    days = 10,
		    cost = 100,
		    rentRemainTime = 1699356060
	    };
	    var eventData = new OpenWindowEventData(UINameType.GuildRentLeaseNftHeroWindow, data);
	    APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, eventData);
    }
}
