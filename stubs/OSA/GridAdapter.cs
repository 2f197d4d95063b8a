// Stand-in for OSA's grid adapter (Com.TheFallenGames.OSA.CustomAdapters.GridView): groups of cells, each cell updated through the adapter's overrides.
using System;
using Com.TheFallenGames.OSA.Core;
using UnityEngine;

namespace Com.TheFallenGames.OSA.CustomAdapters.GridView
{
    [Serializable]
    public class GridParams : BaseParams
    {
        public GridConfig Grid = new GridConfig();

        internal override RectTransform Template => Grid.CellPrefab;

        [Serializable]
        public class GridConfig
        {
            public RectTransform CellPrefab;
            public int MaxCellsPerGroup = -1;
        }
    }

    public class CellViewsHolder : AbstractViewsHolder
    {
        public RectTransform views;

        public override void CollectViews()
        {
            base.CollectViews();
            views = root;
        }
    }

    public class CellGroupViewsHolder<TCellVH> : BaseItemViewsHolder where TCellVH : CellViewsHolder, new()
    {
        public TCellVH[] ContainingCellViewsHolders;
        public int NumActiveCells;
    }

    public abstract class GridAdapter<TParams, TCellVH> : OSA<TParams, CellGroupViewsHolder<TCellVH>>
        where TParams : GridParams
        where TCellVH : CellViewsHolder, new()
    {
        protected int _CellsCount;

        public override bool InsertAtIndexSupported => false;

        /// <summary>
        /// A MaxCellsPerGroup of zero or less gives one cell per group in this stub, whereas OSA
        /// treats -1 as fitting as many cells per group as the viewport allows. For example, 10
        /// cells at 4 per group make GroupsFor return (10 + 3) / 4 = 3 groups.
        /// </summary>
        int CellsPerGroup => _Params != null && _Params.Grid.MaxCellsPerGroup > 0 ? _Params.Grid.MaxCellsPerGroup : 1;

        int GroupsFor(int cells) => (cells + CellsPerGroup - 1) / CellsPerGroup;

        public override void ResetItems(int cellsCount, bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            if (!IsInitialized) Init();
            _CellsCount = Math.Max(0, cellsCount);
            SetItems(GroupsFor(_CellsCount));
        }

        public override void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            if (!IsInitialized) Init();
            SetItems(GroupsFor(_CellsCount));
        }

        public override void InsertItems(int index, int itemsCount, bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            ResetItems(_CellsCount + itemsCount, contentPanelEndEdgeStationary, keepVelocity);
        }

        protected override CellGroupViewsHolder<TCellVH> CreateViewsHolder(int itemIndex)
        {
            var group = new CellGroupViewsHolder<TCellVH>();
            group.Init((GameObject)null, _Params.Content, itemIndex);
            group.ContainingCellViewsHolders = new TCellVH[CellsPerGroup];
            for (int i = 0; i < CellsPerGroup; i++)
            {
                var cell = new TCellVH();
                cell.Init(_Params.Grid.CellPrefab, group.root, itemIndex * CellsPerGroup + i);
                group.ContainingCellViewsHolders[i] = cell;
                OnCellViewsHolderCreated(cell, group);
            }
            return group;
        }

        protected virtual void OnCellViewsHolderCreated(TCellVH cellVH, CellGroupViewsHolder<TCellVH> cellGroup) { }

        protected override void UpdateViewsHolder(CellGroupViewsHolder<TCellVH> newOrRecycled)
        {
            newOrRecycled.NumActiveCells = 0;
            for (int i = 0; i < newOrRecycled.ContainingCellViewsHolders.Length; i++)
            {
                var cell = newOrRecycled.ContainingCellViewsHolders[i];
                cell.ItemIndex = newOrRecycled.ItemIndex * CellsPerGroup + i;
                bool active = cell.ItemIndex < _CellsCount;
                cell.root.gameObject.SetActive(active);
                if (!active) continue;
                newOrRecycled.NumActiveCells++;
                UpdateCellViewsHolder(cell);
            }
        }

        protected abstract void UpdateCellViewsHolder(TCellVH viewsHolder);
    }
}
