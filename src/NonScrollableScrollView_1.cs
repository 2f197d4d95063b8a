/*
 * Shared state for floor cells: a click callback and a selected index, where -1 means none.
 */
using System;
using FancyScrollView;
using UnityEngine;

public class AdventureLayout1Context : FancyScrollRectContext
{
    public Action<int> OnCellClicked;
    public int         SelectedIndex = -1;
}
