/*
 * Builds a list of items from a prefab under a content transform, asking a data source for the
 * count and for each cell's data. Init sets the data source and destroys any earlier items, and it
 * has to run before RefreshData because the item list does not exist until then. RefreshData hides
 * every pooled item, then reuses or creates one per index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

public partial class ModifiedGridListView : MonoBehaviour
{
    [SerializeField] private RectTransform content;
    [SerializeField] private GameObject itemPrefab;

    private List<GameObject> items;
    public IModifiedGridListViewDatasource Datasource { get; set; }
    public bool IsInitialized { get; set; } = false;

    public void Init(IModifiedGridListViewDatasource datasource)
    {
        // IsInitialized reads false while the old items are being destroyed and turns true once
        // the list is ready.
        IsInitialized = false;
        Datasource = datasource;
        if (items != null)
        {
            ClearItems();
        }
        else
        {
            items = new List<GameObject>();
        }

        IsInitialized = true;
    }

    private void ClearItems()
    {
        var itemCounts = items?.Count ?? 0;
        for (int i = 0; i < itemCounts; i++)
        {
            Destroy(items[i].gameObject);
        }

        items.Clear();
    }

    private void HideAllItems()
    {
        var itemCounts = items?.Count ?? 0;
        for (int i = 0; i < itemCounts; i++)
        {
            items[i].gameObject.SetActive(false);
        }
    }

    public void RefreshData()
    {
        // Hiding all items first means pooled items beyond the new count stay hidden; for example,
        // 5 pooled items with a count of 3 leave items 3 and 4 inactive.
        HideAllItems();
        int count = Datasource.GetItemCount();
        
        for (int i = 0; i < count; i++)
        {
            GameObject item = null;
            if (i >= items.Count)
            {
                item = Instantiate(itemPrefab, content);
                items.Add(item);
            }
            else
            {
                item = items[i];
            }

            // Only an instance that has an IModifiedGridListViewItem component gets data and is
            // shown; any other instance stays hidden but stays in the pool.
            if (item.TryGetComponent(out IModifiedGridListViewItem itemCell))
            {
                Datasource.SetCellData(itemCell, i);
                item.gameObject.SetActive(true);
            }
        }
    }

    public interface IModifiedGridListViewDatasource
    {
        int GetItemCount();
        void SetCellData(IModifiedGridListViewItem cell, int index);
    }

    public interface IModifiedGridListViewItem
    {
    }
}
