/*
 * Loads the user's equipment from APIGame in pages. It keeps the result both as the full list in
 * ListEquipmentDataModel and as a dictionary keyed by id. It also forwards equip, unequip,
 * level-up, rarity-up, extract and is-new updates to APIGame. GetListEquipmentDataModelAsync
 * fetches the first page and rebuilds DicEquipById; when the server total is larger than what was
 * received, it calls GetAllEquip to pull the remaining pages into the same list and dictionary.
 * UserInventoryManager's equipment inventory is re-initialised after each of these loads.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

[System.Serializable]
public class EquipmentViewModel : ViewModel
{
    /// <summary>
    /// Holds the source for the current first-page request so that a new call can cancel one still
    /// in flight.
    /// </summary>
    private CancellationTokenSource fetchListEquipmentTokenSource;
    [field: SerializeField]
    public ListEquipmentDataModel ListEquipmentDataModel { get; set; }

    public async Task<ListEquipmentDataModel> GetListEquipmentDataModelAsync(int pageIndex = 0, int pageSize = 50)
    {
        // pageIndex counts from zero, so pageIndex 2 with pageSize 50 skips 100 items.
        var skip = pageSize * pageIndex;
        fetchListEquipmentTokenSource?.Cancel();
        try
        {
            // A new source is made for each call, and only this first request gets its token, so
            // the follow-up pages fetched by GetAllEquip are not cancelled by it.
            fetchListEquipmentTokenSource = new CancellationTokenSource();
            ListEquipmentDataModel = await APIGame.GetUserListEquipment(skip, pageSize, fetchListEquipmentTokenSource.Token);
            // Cleared before refilling so the dictionary holds only the freshly loaded data; when
            // an id appears twice, the first item is kept.
            DicEquipById.Clear();
            foreach (var data in ListEquipmentDataModel.data)
            {
                if (!DicEquipById.ContainsKey(data.id))
                {
                    DicEquipById.Add(data.id, data);
                }
            }
            UserInventoryManager.Instance.EquipInventoryData.Init();
            // Compared with the unique-id count, so duplicate ids in the page raise the shortfall;
            // for example, total 130 with 50 unique ids gives 80 still to fetch.
            int exceed = ListEquipmentDataModel.total - DicEquipById.Count;
            if (exceed > 0)
            {
                await GetAllEquip(exceed, pageSize);
            }

        }
        catch (System.Exception error)
        {
            throw error;
        }
        return ListEquipmentDataModel;
    }

    public Dictionary<int, EquipmentDataModel> DicEquipById { get; set; } = new Dictionary<int, EquipmentDataModel>();
    private async Task GetAllEquip(int exceed, int pageSize = 50)
    {
        try
        {
            // Integer division plus one: exceed 80 with pageSize 50 gives 1 + 1 = 2 passes, with
            // skips 50 and 100, continuing after the first page.
            var pagesExceedCount = exceed/pageSize;
            var totalIterater = pagesExceedCount + 1;
            for (int i = 0; i < totalIterater; i++)
            {
                var skip = pageSize * (i + 1);
                var result = await APIGame.GetUserListEquipment(skip, pageSize);
                foreach (var data in result.data)
                {
                    if (!DicEquipById.ContainsKey(data.id))
                    {
                        DicEquipById.Add(data.id, data);
                    }
                }
                // The list takes every returned item, duplicates included, while the dictionary
                // keeps one entry per id.
                this.ListEquipmentDataModel.data.AddRange(result.data);
                UserInventoryManager.Instance.EquipInventoryData.Init();
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
    }

    public async Task PostEquipItem(int heroId, int equipmentId)
    {
        try
        {
            await APIGame.PostEquipItem(heroId, equipmentId);
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }

    public async Task<EquipmentDataModel> PostLevelUpItem(int equipmentId)
    {
        try
        {
            var result = await APIGame.PostLevelUpEquipment(equipmentId);
            return result;
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
    public async Task<EquipmentDataModel> PostRarityUpItem(int equipmentId, List<int> bunrIds)
    {
        try
        {
            var result = await APIGame.PostRarityUpEquipment(equipmentId, bunrIds);
            return result;
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }

    public async Task PostUnequipItem(int heroId, int equipmentId)
    {
        try
        {
            await APIGame.PostUnequipItem(heroId, equipmentId);
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }

    public async Task<ListExtractEquipDataModel> PostExtractItem(List<int> equipmentIds)
    {
        try
        {
            var result = await APIGame.PostExtractItem(equipmentIds);
            return result;
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }

    public async Task PostEquipIsNew(int idEquip , bool isNew)
    {
        try
        {
            await APIGame.PostUpdateEquipIsNew(idEquip , isNew);
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}
