/*
 * Window listing rentable hero NFTs in a grid. When properties arrive it first loads the model
 * list, then refreshes the grid, which waits until the scroll view is active, initialised and
 * wired to this window as datasource and delegate. The window supplies the grid's models and
 * receives card taps, which it only logs. Its properties configure the header bar and send the
 * back button to the guild window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using Mirai;
using UnityEngine;

[System.Serializable]
public class GuildRentNftWindowProperties : BaseMenuWindowProperties
{
    public string guildId;

    /// <summary>
    /// Header settings are fixed in the constructor, so each new properties object shows the name,
    /// back, option and currency controls.
    /// </summary>
    public GuildRentNftWindowProperties()
    {
        HeaderBarWindowName = "Guild Rent NFT";
        ShouldHeaderBarShowOptionButtons = true;
        ShouldHeaderBarShowCurrencyButtons = true;
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        OnBackAction = OnClickBack;
    }

    /// <summary>
    /// Back reopens the guild window by event instead of closing this one directly.
    /// </summary>
    private void OnClickBack()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.GuildWindow));
    }
}

public class GuildRentNftWindow : BaseMainMenuWindow<GuildRentNftWindowProperties>, IGuildRentNftBrowserDatasource, IGuildRentNftBrowserDelegate
{
    [SerializeField] private GuildRentNftScrollView rentNftScrollView;

    private List<GuildRentNftModel> rentNftList;
    
    protected override void Awake()
    {
        // datasource & delegate
        rentNftScrollView.Datasource = this;
        rentNftScrollView.Delegate = this;
        base.Awake();
    }

    protected override async void OnSetProperties(GuildRentNftWindowProperties props)
    {
        // The list is awaited before the refresh, so on this path GetDataCount does not see a null
        // list.
        await ReloadRentNftList();
        
        // reload data
        RefreshView();
    }

    private async Task ReloadRentNftList()
    {
        // Replaces the list with a fresh one each time properties are set.
        rentNftList = (await LoadGuildRentNfts(Properties.guildId)).ToList();
    }

    private async void RefreshView()
    {
        // ensure scroll view is active
        if (!rentNftScrollView.gameObject.activeInHierarchy || !rentNftScrollView.enabled)
        {
            await UniTask.WaitUntil(() => rentNftScrollView.gameObject.activeInHierarchy && rentNftScrollView.enabled);
        }
        
        if (!rentNftScrollView.IsInitialized)
        {
            // first time init
            rentNftScrollView.Init();
        }
        
        // catch probably error with delegate is not set to scroll view
        await UniTask.WaitUntil(() => rentNftScrollView.Delegate != null);
        
        // catch probably error with datasource is not set to scroll view
        await UniTask.WaitUntil(() => rentNftScrollView.Datasource != null);
        
        // reload scroll view
        rentNftScrollView.RefreshView();
    }

    private async Task<IEnumerable<GuildRentNftModel>> LoadGuildRentNfts(string guildId)
    {
        List<GuildRentNftModel> models = new List<GuildRentNftModel>();
        for (int i = 0; i < 50; i++)
        {
            models.Add(new GuildRentNftModel()
            {
                nftId = i,
                stars = UnityEngine.Random.Range(0, 6),
                heroName = $"Hero {i+1}",
                priceRentPerDay = 99
            });
        }
        return models;
    }

    #region GuildRentNftBrowserDatasource

    /// <summary>
    /// The index comes from the grid and is assumed to lie within the current list.
    /// </summary>
    public GuildRentNftModel GetDataAt(int index) => rentNftList[index];
    public int GetDataCount() => rentNftList.Count;
    
    #endregion

  
    public void OnItemSelect(int index)
    {
        Debug.Log($"On nft select {index}");
    }
}
