/*
 * Hero picker that acts as both datasource and delegate for its own lease scroll view.
 * InitLeaseHeroList loads the models into a list, Show activates the picker, and RefreshView waits
 * until the scroll view can be refreshed before resetting it. A selected row's index is passed on
 * through onLeaseHeroSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectHeroToLeaseComponent : MonoBehaviour, IGuildRentNftBrowserDatasource, IGuildRentNftBrowserDelegate
{
    public Action<int> onLeaseHeroSelected;
    [SerializeField] private GuildRentNftScrollView leaseHeroScrollView;
    [SerializeField] private Button buttonClose;
    private List<GuildRentNftModel> leaseNftList;

    private void Awake()
    {
        // Registered in Awake so that RefreshView's waits on Datasource and Delegate can complete.
        leaseHeroScrollView.Datasource = this;
        leaseHeroScrollView.Delegate = this;
        buttonClose.onClick.AddListener(Hide);
    }

    private void OnDestroy()
    {
        buttonClose.onClick.RemoveListener(Hide);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public async Task InitLeaseHeroList(string userId, string guildId)
    {
        leaseNftList = (await LoadLeaseHeroList(userId, guildId)).ToList();
    }

    /// <summary>
    /// Builds 50 models with nftId 0 to 49, names "Hero 1" to "Hero 50" and a daily price of 99.
    /// Star counts are random from 0 to 5, since the integer Range excludes its upper bound.
    /// </summary>
    private async Task<IEnumerable<GuildRentNftModel>> LoadLeaseHeroList(string userId, string guildId)
    {
        var nftList = new List<GuildRentNftModel>();
        for (int i = 0; i < 50; i++)
        {
            nftList.Add(new GuildRentNftModel()
            {
                nftId = i,
                stars = UnityEngine.Random.Range(0, 6),
                heroName = $"Hero {i+1}",
                priceRentPerDay =99,
            });
        }
        return nftList;
    }
    
    public async void RefreshView()
    {
        // Waits until the scroll view is both active in the hierarchy and enabled, then
        // initializes it on first use.
        if (!leaseHeroScrollView.gameObject.activeInHierarchy || !leaseHeroScrollView.enabled)
        {
            await UniTask.WaitUntil(() => leaseHeroScrollView.gameObject.activeInHierarchy && leaseHeroScrollView.enabled);
        }
        
        if (!leaseHeroScrollView.IsInitialized)
        {
            leaseHeroScrollView.Init();
        }

        await UniTask.WaitUntil(() => leaseHeroScrollView.Delegate != null);
        await UniTask.WaitUntil(() => leaseHeroScrollView.Datasource != null);
        
        leaseHeroScrollView.RefreshView();
    }

    public GuildRentNftModel GetDataAt(int index)
    {
        // Indexes the loaded list directly, so it is valid only after InitLeaseHeroList has run.
        return leaseNftList[index];
    }

    public int GetDataCount()
    {
        // Returns zero before InitLeaseHeroList has run.
        return leaseNftList?.Count ?? 0;
    }

    public void OnItemSelect(int index)
    {
        onLeaseHeroSelected?.Invoke(index);
    }
}
