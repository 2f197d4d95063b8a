using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

namespace Game.UI
{
    /// Row data of a multi-prefab scroller: names the cell prefab the row is shown with.
    public interface IESCellType<TCellType>
    {
        TCellType CellViewType { get; }
    }

    /// A scroller row holding item views side by side.
    public class ESCellView : EnhancedScrollerCellView
    {
        public List<GameObject> items = new List<GameObject>();
    }

    /// A row whose items (TItem views) each show one data entry: row `index` shows entries index*items.Count onwards.
    public class ESCellView<TData, TItem> : ESCellView, IESCellView<TData> where TItem : IESItem<TData>
    {
        public virtual void SetData(List<TData> data, int index)
        {
            for (var i = 0; i < items.Count; i++)
            {
                var dataIndex = index * items.Count + i;
                var item = items[i].GetComponent<TItem>();
                if (item != null)
                {
                    item.SetData(dataIndex < data.Count ? data[dataIndex] : default);
                }
            }
        }
    }

    /// The EnhancedScroller delegate over a data list: one cell per row, built from the prefab the row asks for.
    public abstract class ESScroller<TData, TCellView> : MonoBehaviour, IEnhancedScrollerDelegate where TCellView : IESCellView<TData>
    {
        [SerializeField] protected EnhancedScroller scroller;

        private List<TData> _data = new List<TData>();

        public void SetData(List<TData> data)
        {
            _data = data ?? new List<TData>();
            if (scroller == null)
            {
                return;
            }

            scroller.Delegate = this;
            scroller.ReloadData();
        }

        public List<TData> GetData() => _data;

        protected abstract EnhancedScrollerCellView GetPrefab(int row);

        public abstract int GetNumberOfCells(EnhancedScroller enhancedScroller);

        public float GetCellViewSize(EnhancedScroller enhancedScroller, int dataIndex)
        {
            var rect = GetPrefab(dataIndex)?.transform as RectTransform;
            if (rect == null)
            {
                return 0;
            }

            return enhancedScroller.scrollDirection == EnhancedScroller.ScrollDirectionEnum.Vertical ? rect.sizeDelta.y : rect.sizeDelta.x;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller enhancedScroller, int dataIndex, int cellIndex)
        {
            var cell = enhancedScroller.GetCellView(GetPrefab(dataIndex));
            if (cell is TCellView view)
            {
                view.SetData(_data, dataIndex);
            }

            return cell;
        }
    }

    /// One prefab for every row; a row holds as many entries as the prefab has items.
    public class ESSingle<TData, TCellView, TItem> : ESScroller<TData, TCellView> where TCellView : IESCellView<TData> where TItem : IESItem<TData>
    {
        [SerializeField] protected EnhancedScrollerCellView cellViewPrefab;

        private int PerRow => cellViewPrefab is ESCellView row && row.items.Count > 0 ? row.items.Count : 1;

        protected override EnhancedScrollerCellView GetPrefab(int row) => cellViewPrefab;

        public override int GetNumberOfCells(EnhancedScroller enhancedScroller) => (GetData().Count + PerRow - 1) / PerRow;
    }

    /// One prefab per cell type (listed in the order of TCellType); each data entry is one row of its own type.
    public class ESMulti<TCellType, TData, TCellView, TItem> : ESScroller<TData, TCellView>
        where TCellType : Enum where TData : IESCellType<TCellType> where TCellView : IESCellView<TData> where TItem : IESItem<TData>
    {
        [SerializeField] protected List<EnhancedScrollerCellView> cellViewPrefabs = new List<EnhancedScrollerCellView>();

        protected override EnhancedScrollerCellView GetPrefab(int row)
        {
            var index = Convert.ToInt32(GetData()[row].CellViewType);
            return index < cellViewPrefabs.Count ? cellViewPrefabs[index] : null;
        }

        public override int GetNumberOfCells(EnhancedScroller enhancedScroller) => GetData().Count;
    }
}
