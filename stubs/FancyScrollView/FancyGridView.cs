// Stand-in for FancyScrollView's grid view (setchi): items grouped into rows of cells, each cell filled through the game's UpdateContent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FancyScrollView
{
    public interface IFancyCellGroupContext
    {
        GameObject CellTemplate { get; set; }
        Func<int> GetGroupCount { get; set; }
    }

    public interface IFancyGridViewContext : IFancyScrollRectContext, IFancyCellGroupContext
    {
        Func<float> GetStartAxisSpacing { get; set; }
        Func<float> GetCellSize { get; set; }
    }

    public class FancyGridViewContext : FancyScrollRectContext, IFancyGridViewContext
    {
        public GameObject CellTemplate { get; set; }
        public Func<int> GetGroupCount { get; set; }
        public Func<float> GetStartAxisSpacing { get; set; }
        public Func<float> GetCellSize { get; set; }
    }

    public abstract class FancyCellGroup<TItemData, TContext> : FancyCell<TItemData[], TContext>
        where TContext : class, IFancyCellGroupContext, new()
    {
        protected virtual FancyCell<TItemData, TContext>[] Cells { get; private set; }

        public override void Initialize()
        {
            var cells = new List<FancyCell<TItemData, TContext>>();
            int count = Math.Max(1, Context.GetGroupCount());
            for (int i = 0; i < count; i++)
            {
                var cell = CellPlacement.Create<TItemData, TContext>(Context.CellTemplate, transform, GetType());
                if (cell == null) break;
                cell.SetContext(Context);
                cell.Initialize();
                cells.Add(cell);
            }
            Cells = cells.ToArray();
        }

        public override void UpdateContent(TItemData[] contents)
        {
            for (int i = 0; i < Cells.Length; i++)
            {
                var cell = Cells[i];
                cell.Index = i + Index * Cells.Length;
                cell.SetVisible(i < contents.Length);
                if (cell.IsVisible) cell.UpdateContent(contents[i]);
            }
        }

        public override void UpdatePosition(float position)
        {
            foreach (var cell in Cells)
                if (cell.IsVisible) cell.UpdatePosition(position);
        }
    }

    public abstract class FancyGridViewCell<TItemData, TContext> : FancyScrollRectCell<TItemData, TContext>
        where TContext : class, IFancyGridViewContext, new()
    {
        // The row is placed along the scroll axis; a cell sits at its slot along the start axis.
        public override void UpdatePosition(float position)
        {
            // Slot 0 sits at offset 0 and each later slot steps by cell size plus spacing.
            // FancyScrollView instead centres the row by shifting every slot back by half of
            // (group count - 1) slots.
            if (Context == null || Context.GetGroupCount == null) return;
            int slot = Index % Math.Max(1, Context.GetGroupCount());
            float offset = slot * (Context.GetCellSize() + Context.GetStartAxisSpacing());
            transform.localPosition = Context.ScrollDirection == ScrollDirection.Horizontal ? new Vector3(0f, -offset, 0f) : new Vector3(offset, 0f, 0f);
        }
    }

    public abstract class FancyGridView<TItemData, TContext> : FancyScrollRect<TItemData[], TContext>
        where TContext : class, IFancyGridViewContext, new()
    {
        protected abstract class DefaultCellGroup : FancyCellGroup<TItemData, TContext>
        {
            public override void UpdatePosition(float position)
            {
                CellPlacement.AlongScroll(transform, Context, position);
                base.UpdatePosition(position);
            }
        }

        [SerializeField] protected float startAxisSpacing;
        [SerializeField] protected int startAxisCellCount = 4;
        [SerializeField] protected Vector2 cellSize = new Vector2(100f, 100f);

        GameObject cellGroupTemplate;

        public int DataCount { get; private set; }

        protected sealed override GameObject CellPrefab => cellGroupTemplate;

        protected override float CellSize => Scroller.ScrollDirection == ScrollDirection.Horizontal ? cellSize.x : cellSize.y;

        /// <summary>
        /// Clamped to at least 1 in this stub, so a start-axis cell count of zero or less gives one
        /// cell per row. FancyScrollView uses startAxisCellCount as it stands.
        /// </summary>
        int GroupCount => Math.Max(1, startAxisCellCount);

        protected override void Initialize()
        {
            base.Initialize();
            Context.GetGroupCount = () => GroupCount;
            Context.GetStartAxisSpacing = () => startAxisSpacing;
            Context.GetCellSize = () => Scroller.ScrollDirection == ScrollDirection.Horizontal ? cellSize.y : cellSize.x;
            SetupCellTemplate();
        }

        protected abstract void SetupCellTemplate();

        protected virtual void Setup<TGroup>(FancyCell<TItemData, TContext> cellTemplate) where TGroup : FancyCell<TItemData[], TContext>
        {
            // A null template is accepted here and leaves CellTemplate null. FancyScrollView reads
            // cellTemplate.gameObject directly, so a null template throws there.
            if (cellTemplate != null) cellTemplate.gameObject.SetActive(false);
            Context.CellTemplate = cellTemplate != null ? cellTemplate.gameObject : null;
            cellGroupTemplate = new GameObject("Group", typeof(RectTransform));
            cellGroupTemplate.transform.SetParent(Container, false);
            cellGroupTemplate.AddComponent<TGroup>();
            cellGroupTemplate.SetActive(false);
        }

        public virtual void UpdateContents(IList<TItemData> items)
        {
            DataCount = items.Count;
            var groups = new List<TItemData[]>();
            for (int start = 0; start < items.Count; start += GroupCount)
            {
                var group = new TItemData[Math.Min(GroupCount, items.Count - start)];
                for (int i = 0; i < group.Length; i++) group[i] = items[start + i];
                groups.Add(group);
            }
            UpdateContents(groups);
        }
    }
}
