// Stand-in for PolyAndCode's Recyclable Scroll Rect: builds a cell per item from the prototype and lets the data source fill it.
using System.Collections.Generic;
using UnityEngine;

namespace RecycleScrollRect { }

namespace PolyAndCode.UI
{
    public interface ICell { }

    public interface IRecyclableScrollRectDataSource
    {
        int GetItemCount();
        void SetCell(ICell cell, int index);
    }

    public class RecyclableScrollRect : MonoBehaviour
    {
        public IRecyclableScrollRectDataSource DataSource;
        public RectTransform PrototypeCell;
        public RectTransform content;
        public bool SelfInitialize = true;

        readonly List<GameObject> cells = new List<GameObject>();

        void Start()
        {
            if (SelfInitialize && DataSource != null) Initialize(DataSource);
        }

        public void Initialize(IRecyclableScrollRectDataSource dataSource)
        {
            DataSource = dataSource;
            ReloadData();
        }

        public void ReloadData()
        {
            if (DataSource == null) return;
            if (content == null)
            {
                var go = new GameObject("Content", typeof(RectTransform));
                go.transform.SetParent(transform, false);
                content = go.GetComponent<RectTransform>();
            }
            int count = DataSource.GetItemCount();
            // Creates and keeps one cell per item, unlike PolyAndCode's scroll rect, which builds
            // only enough cells to fill the viewport and recycles them while scrolling; cells
            // beyond the count are deactivated here, not destroyed.
            while (cells.Count < count)
            {
                var go = PrototypeCell != null ? Instantiate(PrototypeCell.gameObject, content, false) : new GameObject("Cell", typeof(RectTransform));
                go.transform.SetParent(content, false);
                cells.Add(go);
            }
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].SetActive(i < count);
                if (i < count) DataSource.SetCell(cells[i].GetComponent<ICell>(), i);
            }
            if (PrototypeCell != null) PrototypeCell.gameObject.SetActive(false);
        }
    }
}
