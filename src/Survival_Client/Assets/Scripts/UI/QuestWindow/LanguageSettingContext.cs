/*
 * Holds the grid's selected index, with -1 meaning none, and the click event that LanguageCell
 * raises with its index.
 */
using UnityEngine.Events;
using FancyScrollView;

/// <summary>
/// スクロールビューの表示に必要な情報を集めたコンテキストクラス
/// </summary>
public class LanguageSettingContext : FancyGridViewContext
{
    public int SelectedIndex = -1;
    public UnityEvent<int> OnCellClicked = new UnityEvent<int>();
}
