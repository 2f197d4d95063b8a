/*
 * Button that is either open or locked behind a countdown. SetStatus picks which holder is shown,
 * sets interactable and starts the count, and Update lowers the remaining seconds each frame and
 * refreshes the label.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WorldBossButton : MonoBehaviour
{
    public Action onWorldBossOpen;

    [SerializeField] private Button button;

    [SerializeField] private GameObject openHolder;

    [SerializeField] private GameObject closedHolder;

    [SerializeField] private TMPro.TMP_Text textCloseRemainTime;
    [SerializeField] private string closeRemainTimeFormat = "Open in <color=#0AFF22>{0}</color>";

    private float eventDuration;

    public Button.ButtonClickedEvent onClick => button.onClick;

    public void SetStatus(bool isClosed, float? eventDuration = null)
    {
        openHolder.SetActive(!isClosed);
        closedHolder.SetActive(isClosed);
        // A null duration becomes 0, which leaves Update idle and shows 00:00:00.
        ApplyCloseTime(eventDuration ?? 0);
        button.interactable = !isClosed;
    }

    private void ApplyCloseTime(float closeRemainTime)
    {
        eventDuration = closeRemainTime;
        SetTimeRemainText(eventDuration);
    }

    private void Update()
    {
        // Clamping to 0 makes onWorldBossOpen fire on exactly one frame; on the next frame this
        // check returns early.
        if (eventDuration <= 0) return;
        eventDuration -= Time.deltaTime;
        eventDuration = Mathf.Max(eventDuration, 0);
        SetTimeRemainText(eventDuration);
        if (eventDuration == 0)
        {
            onWorldBossOpen?.Invoke();
        }
    }

    private void SetTimeRemainText(float second)
    {
        TimeSpan t = TimeSpan.FromSeconds(second);
        // The hh part holds only hours within a day, so whole days are dropped: 90000 seconds
        // shows 01:00:00.
        textCloseRemainTime.text = string.Format(closeRemainTimeFormat, t.ToString(@"hh\:mm\:ss"));
    }
}
