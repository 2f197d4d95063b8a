/*
 * Shows the daily quest list in a scroll view, forwards cell clicks as an index through
 * onItemSelected, and displays the reset countdown. It lights the tab badge when any quest is
 * Complete. Init only stores the data and updates the badge, while SetData also pushes the data
 * into the scroll view.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class DailyQuestHolder : MonoBehaviour
{
    [SerializeField] private QuestScrollView questScrollView;
    [SerializeField] private TMP_Text txtTimeLeft;
    [SerializeField] private QuestWindowTab tab;
    public UnityEvent<int> onItemSelected = new UnityEvent<int>();

    IList<IQuestItemData> Data { get; set; }

    /// <summary>
    /// Starts at -1 so the first value passed to SetTimeLeft differs and fills the label.
    /// </summary>
    private long curTimeleft = -1;

    private void Awake()
    {
        questScrollView.AddRegisterOnCellClicked(OnCellClicked);
    }

    private void OnDestroy()
    {
        questScrollView.RemoveRegisterOnCellClicked(OnCellClicked);
    }

    public void Init(IList<IQuestItemData> data)
    {
        Data = data;
        SetNotify();
    }

    public void SetData(IList<IQuestItemData> data)
    {
        Data = data;
        SetNotify();
        questScrollView.UpdateData(data);
    }

    private void OnCellClicked(int index)
    {
        onItemSelected?.Invoke(index);
    }

    public void Refresh()
    {
        questScrollView.RefreshCells();
    }

    public void SetTimeLeft(long timeleft)
    {
        // QuestWindow calls this on every timer update, so the label is rebuilt only when the
        // value has changed since the last call.
        if (curTimeleft != timeleft)
        {
            var dt = TimeUtil.ToDateTime(timeleft);
            var time = dt.ToString("HH:mm:ss");
            txtTimeLeft.text = $"Time left <color=#44A816>{time}</color>";
        }

        curTimeleft = timeleft;
    }

    void SetNotify()
    {
        // With no data yet, the badge is left as it was.
        if (Data == null) return;

        var shouldShowNotify = false;
        foreach (var questRecordData in Data)
        {
            if (questRecordData.Status == QuestStatus.Complete)
            {
                shouldShowNotify = true;
                break;
            }
        }

        tab.SetHaveNotification(shouldShowNotify);
    }
}
