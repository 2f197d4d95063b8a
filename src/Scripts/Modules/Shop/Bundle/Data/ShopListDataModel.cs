/*
 * Shop listing read by Newtonsoft. Its section and bundle lists are exposed as ISectionData and
 * IShopItemData sequences, along with purchased ids.
 */
using System.Collections.Generic;
using System.Linq;
using LevelEditor.Core;
using Newtonsoft.Json;

[System.Serializable]
public class ShopListDataModel : IShopData
{
    /// <summary>
    /// Select is lazy, so each enumeration reads the current list. A null list throws
    /// ArgumentNullException when the property is read.
    /// </summary>
    public IEnumerable<ISectionData> SectionDatas => sectionDatas.Select(section => section as ISectionData);

    public IEnumerable<IShopItemData> BundleDatas => bundleDatas.Select(bundle => bundle as IShopItemData);

    
    [JsonProperty("sectionDatas")] private List<ShopSectionDataModel> sectionDatas;
    [JsonProperty("bundleDatas")] private List<ShopBundleDataModel> bundleDatas;

    public IEnumerable<string> PurchasedIds => purchased;

    public void UpdateBundleData(IEnumerable<IShopItemData> newShop)
    {
        // Replaces the list rather than merging. An element that is not a ShopBundleDataModel
        // becomes null through the as cast instead of throwing.
        bundleDatas = new List<ShopBundleDataModel>();
        foreach (var bundle in newShop)
        {
            bundleDatas.Add(bundle as ShopBundleDataModel);
        }
    }
    [JsonProperty("purchased")] private List<string> purchased = new List<string>();
}
