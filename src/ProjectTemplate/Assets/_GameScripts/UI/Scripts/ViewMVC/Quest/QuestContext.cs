/*
 * Shared scroll context whose event carries a clicked quest cell's index to the scroll view's
 * listeners.
 */
using FancyScrollView;
using UnityEngine.Events;

public class QuestContext : FancyScrollRectContext
{
    public UnityEvent<int> OnCellClicked = new UnityEvent<int>();
}
