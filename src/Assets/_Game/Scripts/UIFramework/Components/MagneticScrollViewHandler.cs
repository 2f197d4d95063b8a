/*
 * Keeps a pool of scroll items under a MagneticScrollRect's viewport and fills them from an array
 * of data objects. Items are reused by position and only created when the array is longer than the
 * pool. ClearElements blanks items but keeps them, while Clear destroys them and disables the
 * scroll rect until ShowScrollRect enables it again.
 */
using System.Collections.Generic;
using MagneticScrollView;
using UnityEngine;

public class MagneticScrollViewHandler : MonoBehaviour
{
    [SerializeField] private MagneticScrollRect scrollRect;
    public MagneticScrollRect ScrollRect => scrollRect;

    private List<IScrollViewItem> currentItems = new List<IScrollViewItem>();

    public void ShowScrollRect()
    {
        scrollRect.enabled = true;
    }
    
    
    public void InitiateElements(object[] datas, IScrollViewItem prefabItem)
    {
        IScrollViewItem scrollViewItem;
        for (var i = 0; i < datas.Length; i++)
        {
            object data = datas[i];

            // Pooled items past datas.Length are not touched by this loop and keep whatever data
            // they last had.
            if (i < currentItems.Count)
            {
                scrollViewItem = currentItems[i];
            }
            else
            {
                // New items are created as children of the viewport and kept in currentItems so a
                // later call reuses them.
                scrollViewItem = Instantiate(prefabItem.GameObject, scrollRect.viewport)
                    .GetComponent<IScrollViewItem>();
                currentItems.Add(scrollViewItem);
            }

            scrollViewItem.ApplyData(data);
        }
    }

    public void ClearElements()
    {
        foreach (var item in currentItems)
        {
            item.Clear();
        }
    }

    public void Clear()
    {
        foreach (var item in currentItems)
        {
            Destroy(item.GameObject);
        }
        currentItems.Clear();
        scrollRect.enabled = false;
    }

    public interface IScrollViewItem
    {
        public GameObject GameObject { get; }
        public void ApplyData(object data);
        public void Clear();
    }
}
