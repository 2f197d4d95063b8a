/*
 * Shows the lunar check-in entry button only while the server's current UTC time falls inside the
 * start and end window of the first check-in record. The button opens the check-in popup. Opening
 * binds to the shared check-in view model, and each value change checks the window again; closing
 * unbinds.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelLunarDailyCheckIn : APanel
{
    [SerializeField] private Image imgIcon;
    [SerializeField] private TMP_Text txtName;

    [SerializeField] private Button btnClick;

    private int _utcTime;


    private ViewModelFetch<System.Collections.Generic.List<LunarCheckInData>> VmLunarCheckIn =>
        APIManager.Data.VmListLunarCheckIn;

    private void Awake()
    {
        btnClick.onClick.RemoveAllListeners();

        btnClick.onClick.AddListener(() => { this.ShowPopup(UINameType.LunarCheckInPopup); });
    }

    public override void Open()
    {
        // Starts hidden; only CheckAvailableState can reveal it.
        gameObject.SetActive(false);

        VmLunarCheckIn.Bind(this, nameof(VmLunarCheckIn.Value),
            () =>
            {
                // A null or empty list leaves the panel hidden.
                if (VmLunarCheckIn.Value == null || VmLunarCheckIn.Value.Count <= 0) return;

                CheckAvailableState(VmLunarCheckIn.Value[0]).Forget();
            });
    }

    public override void Close()
    {
        VmLunarCheckIn.UnBind(this);
        base.Close();
    }

    public async UniTask CheckAvailableState(LunarCheckInData data)
    {
        try
        {
            _utcTime = await APIGame.GetUtcTime();
            // Both times are treated as seconds and compared as TimeSpans. The window includes the
            // start and excludes the end: with start 1000 and end 2000, a time of 999 hides the
            // panel, 1000 and 1999 show it, and 2000 hides it.
            var utc = System.TimeSpan.FromSeconds(_utcTime);

            var dayStart = System.TimeSpan.FromSeconds(data.DateTimeStart);
            if (System.TimeSpan.Compare(utc, dayStart) == -1)
            {
                gameObject.SetActive(false);
            }
            else
            {
                var dayEnd = System.TimeSpan.FromSeconds(data.DateTimeEnd);
                if (System.TimeSpan.Compare(utc, dayEnd) == -1)
                {
                    gameObject.SetActive(true);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
        catch (System.Exception e)
        {
            gameObject.SetActive(false);
            Logger.LogError($"Check lunar check in error | {e.Message}");
            Logger.LogException(e);
            this.ShowException(e);
        }
    }
}
