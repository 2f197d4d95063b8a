/*
 * State shared by the blacksmith grid and its cells.
 */
using FancyScrollView;
using System;

public class BlacksmithContext : FancyGridViewContext
{
    public System.Action<BlacksmithCell> OnCellClicked;

    /// <summary>
    /// Starts at -1.
    /// </summary>
    public int SelectedIndex = -1;
}
