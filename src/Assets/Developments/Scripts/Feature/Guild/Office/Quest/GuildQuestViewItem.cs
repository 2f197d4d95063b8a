/*
 * Quest row that stores its list index on bind and reports that index through onAction when its
 * button is clicked.
 */
using System;

public class GuildQuestViewItem : QuestRecordItem
{
    public Action<int> onAction { get; set; }
    protected override void OnButtonClick()
    {
        onAction?.Invoke(Index);
    }

    public void SetData(GuildQuestItemModel itemData, int index)
    {
        Index = index;
        UpdateContent(itemData);
    }
}
