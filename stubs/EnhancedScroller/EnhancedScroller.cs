// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller): asks its delegate for the cell count, sizes and views and lays every cell out under its container.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        [System.NonSerialized] public int cellIndex;
        [System.NonSerialized] public int dataIndex;
        [System.NonSerialized] public bool active;
    }

    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPos);

    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum { Vertical, Horizontal }

        public ScrollDirectionEnum scrollDirection;
        public float spacing;
        public RectOffset padding = new RectOffset();
        public ScrollerScrolledDelegate scrollerScrolled;

        IEnhancedScrollerDelegate _delegate;
        RectTransform _container;
        bool _reloadPending;
        float _scrollPosition;
        float _scrollSize;
        readonly List<EnhancedScrollerCellView> _activeCells = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> _recycledCells = new List<EnhancedScrollerCellView>();

        public IEnhancedScrollerDelegate Delegate
        {
            get => _delegate;
            set
            {
                _delegate = value;
                _reloadPending = value != null;
            }
        }

        public RectTransform Container
        {
            get
            {
                if (_container == null)
                {
                    var go = new GameObject("Container", typeof(RectTransform));
                    go.transform.SetParent(transform, false);
                    if (scrollDirection == ScrollDirectionEnum.Vertical) go.AddComponent<VerticalLayoutGroup>();
                    else go.AddComponent<HorizontalLayoutGroup>();
                    _container = go.GetComponent<RectTransform>();
                }
                return _container;
            }
        }

        void Update()
        {
            if (_reloadPending) ReloadData();
        }

        /// <summary>
        /// Unlike EnhancedScroller, which builds only the cells in view and recycles them as the
        /// list scrolls, this stub asks the delegate for every cell at once and parents them all
        /// under the layout group, giving each the same value as data index and cell index.
        /// </summary>
        public void ReloadData(float scrollPositionFactor = 0)
        {
            _reloadPending = false;
            foreach (var cell in _activeCells) Recycle(cell);
            _activeCells.Clear();
            _scrollSize = 0;
            if (_delegate == null) return;

            var layout = Container.GetComponent<HorizontalOrVerticalLayoutGroup>();
            if (layout != null)
            {
                layout.padding = padding;
                layout.spacing = spacing;
            }

            int count = _delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                float size = _delegate.GetCellViewSize(this, i);
                _scrollSize += size + (i > 0 ? spacing : 0);
                var cell = _delegate.GetCellView(this, i, i);
                if (cell == null) continue;
                cell.dataIndex = i;
                cell.cellIndex = i;
                cell.active = true;
                var rt = cell.transform as RectTransform;
                if (rt != null)
                    rt.sizeDelta = scrollDirection == ScrollDirectionEnum.Vertical ? new Vector2(rt.sizeDelta.x, size) : new Vector2(size, rt.sizeDelta.y);
                cell.transform.SetParent(Container, false);
                cell.transform.SetAsLastSibling();
                cell.gameObject.SetActive(true);
                _activeCells.Add(cell);
            }
            _scrollSize += scrollDirection == ScrollDirectionEnum.Vertical ? padding.top + padding.bottom : padding.left + padding.right;
            SetScrollPositionImmediately(scrollPositionFactor * _scrollSize);
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            if (cellPrefab == null) return null;
            for (int i = 0; i < _recycledCells.Count; i++)
            {
                var cell = _recycledCells[i];
                if (cell == null || cell.cellIdentifier != cellPrefab.cellIdentifier || cell.GetType() != cellPrefab.GetType()) continue;
                _recycledCells.RemoveAt(i);
                return cell;
            }
            var created = Instantiate(cellPrefab.gameObject, Container, false).GetComponent<EnhancedScrollerCellView>();
            created.cellIdentifier = cellPrefab.cellIdentifier;
            return created;
        }

        /// <summary>
        /// Nothing is moved here: the position is clamped to the summed cell sizes, stored and
        /// reported through scrollerScrolled, whereas EnhancedScroller moves its ScrollRect, which
        /// then raises that callback.
        /// </summary>
        public void SetScrollPositionImmediately(float scrollPosition)
        {
            _scrollPosition = Mathf.Clamp(scrollPosition, 0, _scrollSize);
            float normalized = _scrollSize > 0 ? _scrollPosition / _scrollSize : 0f;
            var val = scrollDirection == ScrollDirectionEnum.Vertical ? new Vector2(0f, 1f - normalized) : new Vector2(normalized, 0f);
            scrollerScrolled?.Invoke(this, val, _scrollPosition);
        }

        void Recycle(EnhancedScrollerCellView cell)
        {
            if (cell == null) return;
            cell.active = false;
            cell.gameObject.SetActive(false);
            if (!_recycledCells.Contains(cell)) _recycledCells.Add(cell);
        }
    }
}
