/*
 * Grid state shared by all cells: the selected entry, the selected index (-1 matches no cell) and
 * the cell click handler.
 */
using System;
using EnhancedUI.EnhancedScroller;
using FancyScrollView;
using UnityEngine;

public class InventoryContext : FancyGridViewContext
{
	public InventoryItemData SelectedData;
	public int SelectedIndex = -1;
	public Action<InventoryCell> OnCellClicked;
}
