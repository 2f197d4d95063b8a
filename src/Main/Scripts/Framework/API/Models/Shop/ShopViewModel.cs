/*
 * Wraps the shop, purchase and box-opening calls of APIGame and keeps the current shop list
 * indexed by bundle id. FetchShopList and FilterShopList both rebuild DicShopItemById from
 * shopModel.BundleDatas, so lookups reflect whichever of the two ran last. VerifyIapReceipt and
 * FetchShopList cancel the previous request of their kind before starting a new one, so only the
 * latest request is meant to finish. GetShopInfo keeps its result in FirstPurchaseShopItemData.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

[Serializable]
public class ShopViewModel : ViewModel
{
    public ShopListDataModel shopModel;
    public static string[] specialPacks =
        {"beginer_pack", "intermediate_pack", "advanced_pack", "normal_pack", "rare_pack", "epic_pack"};

    public static string goldPack = "gold_package";
    public static string equipPack = "material_package_01";
    public static string day7Pack = "special_pack_day_7";
    public IShopItemData FirstPurchaseShopItemData;
    /// <summary>
    /// Keyed by bundle Id; it is empty until FetchShopList succeeds.
    /// </summary>
    public Dictionary<string, IShopItemData> DicShopItemById = new Dictionary<string, IShopItemData>();
    private CancellationTokenSource fetchShopListTokenSource;
    private CancellationTokenSource purchaseNonIApTokenSource;
    private CancellationTokenSource purchaseIApTokenSource;
    
    public async Task<ShopPurchaseDataModel> VerifyIapReceipt(string receipt, string source)
    {
        // Cancelling the previous source signals an earlier verification that is still awaiting
        // through its token. The new source is created only after that.
        purchaseIApTokenSource?.Cancel();
        try
        {
            purchaseIApTokenSource = new CancellationTokenSource();
            var response = await APIGame.VerifyIAP(receipt, source, purchaseIApTokenSource.Token);
            return response;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<ShopPurchaseDataModel> PurchaseNonIAp(string bundleId)
    {
        purchaseNonIApTokenSource?.Cancel();
        
        try
        {
            purchaseNonIApTokenSource = new CancellationTokenSource();
            var response = await APIGame.PurchaseNonIap(bundleId, default(CancellationToken));
            return response;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<ShopPurchaseDataModel> BuyTest(string bundleId)
    {
        purchaseNonIApTokenSource?.Cancel();
        
        try
        {
            purchaseNonIApTokenSource = new CancellationTokenSource();
            var response = await APIGame.BuyTest(bundleId, default(CancellationToken));
            return response;
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    

    public async Task<ShopListDataModel> FetchShopList()
    {
        // A second call cancels the first one's request through the token passed to GetShopList.
        fetchShopListTokenSource?.Cancel();
        try
        {
            fetchShopListTokenSource = new CancellationTokenSource();
            shopModel = await APIGame.GetShopList(fetchShopListTokenSource.Token);
            // Clearing happens only after the fetch returns, so a failed fetch leaves the previous
            // shopModel and index intact.
            DicShopItemById.Clear();
            foreach (var bundleData in shopModel.BundleDatas)
            {

                // Add throws on a duplicate bundle Id, which leaves the index partly filled.
                DicShopItemById.Add(bundleData.Id, bundleData );

            }
            return shopModel;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<IShopItemData> GetShopInfo(string bundleId)
    {
        try
        {
            var info = await APIGame.GetShopInfo(bundleId);
            // This field is overwritten on every call with whichever bundleId was requested.
            FirstPurchaseShopItemData = info;
            return FirstPurchaseShopItemData;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<List<OpenBoxReward>> PostOpenBoxes(string boxId, int amount)
    {
        try
        {
            // Returns the reward list for opening amount boxes of boxId.
            return await APIGame.PostOpenPost(boxId, amount);
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    public void FilterShopList(IEnumerable<IShopItemData> newShop)
    {
        // This requires shopModel to be set by an earlier successful FetchShopList, otherwise it
        // throws NullReferenceException. The index is then rebuilt from the updated bundles.
        shopModel.UpdateBundleData(newShop);
        DicShopItemById.Clear();
        foreach (var bundleData in shopModel.BundleDatas)
        {
            DicShopItemById.Add(bundleData.Id, bundleData);
        }
    }
}
