/*
 * Drives the guild season entry button. CheckSeason compares server UTC time with the season's
 * start and end, then sets one of three states: locked and counting down to the start, open and
 * counting down to the end, or ended. SetTime picks a static days-and-hours label or, in the last
 * day, a coroutine that ticks every second and fetches the season list again without awaiting when
 * it reaches zero. A click opens the season window with the ended flag, but only for players with
 * a Mirai ID.
 */
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Lean.Gui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonGuildSeason : MonoBehaviour
{
    [SerializeField] private TMP_Text[] arrTxtGuildSeason;
    [SerializeField] private TMP_Text txtStatus;
    [SerializeField] private TMP_Text txtTime;
    [SerializeField] private GameObject objNormalIcon;
    [SerializeField] private GameObject objLock;
    [SerializeField] private Image imgFrame;
    [SerializeField] private LeanButton btnClick;
    [SerializeField] private Color colorActive;
    [SerializeField] private GameObject objHolderNormal;
    [SerializeField] private GameObject objHolderEndSeason;
    [SerializeField] private Sprite[] arrSprFrame;

    private ViewModelFetch<List<GuildSeasonDataModel>> VmGuildSeason => APIManager.Data.VmListGuildSeason;
    private bool _isEndSeason = false;
    private int _utcTime;
    private float _currentTime;
    private IEnumerator _threadCountTime;

    #region UNITY

    private void Awake()
    {
        btnClick.OnClick.RemoveAllListeners();
        btnClick.OnClick.AddListener(() =>
        {
            // Players without a linked Mirai ID get a toast, and the window is not opened.
            if (string.IsNullOrEmpty(APIManager.Data.VmMyInfo.MyInfo.mirai_id))
            {
                ToastNew.Show($"You need to connect to Mirai ID first to be able to use this feature");
                return;
            }

            UIPetopiaExtionsion.ShowPopup(this, UINameType.GuildSeasonWindow,
                new GuildSeasonWindowProperties() { isEndSeason = _isEndSeason });
        });
    }

    #endregion UNITY

    #region PRIVATE METHOD

    private async void SetTime(long timeEnd)
    {
        int utcTime = await APIGame.GetUtcTime();
        // Seconds left by server time, e.g. timeEnd 100000 with server time 20000 leaves 80000.
        _currentTime = timeEnd - utcTime;

        // 80000 s gives Days 0, so the label ticks every second in green; 90000 s gives Days 1 and
        // shows a static white label instead. StopAllCoroutines keeps an earlier countdown from
        // running alongside the new one.
        if (System.TimeSpan.FromSeconds(_currentTime).Days < 1)
        {
            StopAllCoroutines();
            StartCoroutine(CrCountDownTime());
            txtTime.color = Color.green;
        }
        else
        {
            System.TimeSpan ts = await PetopiaExtentions.CalculateTimeEndWithUtcNow(timeEnd);
            txtTime.text = $"{ts.Days}d {ts.Hours}h";
            txtTime.color = Color.white;
        }
    }

    private IEnumerator CrCountDownTime()
    {
        // _currentTime drops by one about once a second, so the label counts down in seconds until
        // zero.
        while (_currentTime > 0)
        {
            txtTime.text = PetopiaExtentions.CalculateRefreshTime(_currentTime);
            _currentTime--;
            yield return new WaitForSeconds(1f);
        }

        VmGuildSeason.Fetch().Forget();
    }

    #endregion PRIVATE METHOD

    #region PUBLIC METHOD

    public async UniTask CheckSeason(GuildSeasonDataModel data)
    {
        try
        {
            //Set name
            for (int i = 0; i < arrTxtGuildSeason.Length; i++)
            {
                arrTxtGuildSeason[i].text = $"Guild {data.name}".ToUpper();
            }

            ClearSeason();
            _utcTime = await APIGame.GetUtcTime();
            var startUtcTime = System.TimeSpan.FromSeconds(_utcTime);
            var startGuildLeague = System.TimeSpan.FromSeconds(PetopiaExtentions.ToUnixTimeSeconds(data.time_start));

            // Compare returns -1 only when now is before the start, so now equal to or after the
            // start counts as started, and the same holds for the end. E.g. start 1000, end 2000,
            // now 1500 opens the button and counts down to 2000.
            if (System.TimeSpan.Compare(startUtcTime, startGuildLeague) != -1)
            {
                var endGuildLeague = System.TimeSpan.FromSeconds(PetopiaExtentions.ToUnixTimeSeconds(data.time_end));
                if (System.TimeSpan.Compare(startUtcTime, endGuildLeague) != -1)
                {
                    EndSeason();
                    return;
                }

                TurnOnGuildSeason(true);
                // SetTime is async void and not awaited, so CheckSeason finishes before the time
                // label is filled.
                SetTime(PetopiaExtentions.ToUnixTimeSeconds(data.time_end));
            }
            else
            {
                TurnOnGuildSeason(false);
                SetTime(PetopiaExtentions.ToUnixTimeSeconds(data.time_start));
            }
        }
        catch (System.Exception ex)
        {
            ClearSeason();
            Logger.LogError($"CheckSeason error | " + ex.Message);
            Logger.LogException(ex);
            UIPetopiaExtionsion.ShowException(this, ex);
        }
    }

    public void ClearSeason()
    {
        _isEndSeason = false;
        // Index 0 is used for the normal frame and index 1 for the ended frame, so arrSprFrame
        // needs at least two sprites.
        imgFrame.sprite = arrSprFrame[0];
        objHolderNormal.SetActive(true);
        objHolderEndSeason.SetActive(false);
        TurnOnGuildSeason(false);
        txtTime.text = "--";
    }

    private void EndSeason()
    {
        _isEndSeason = true;
        objHolderNormal.SetActive(false);
        objHolderEndSeason.SetActive(true);
        imgFrame.sprite = arrSprFrame[1];
        // The ended state stays clickable, so the window can still open with isEndSeason set to
        // true.
        TurnOnGuildSeason(true);
    }

    private void TurnOnGuildSeason(bool isOn)
    {
        btnClick.interactable = isOn;
        objLock.SetActive(!isOn);
        objNormalIcon.SetActive(isOn);

        // Only the first season-name text gets the active colour or the disable material, while
        // every entry gets the name.
        if (isOn)
        {
            arrTxtGuildSeason[0].material = null;
            txtStatus.material = null;
            imgFrame.material = null;

            txtStatus.text = "End in";
            arrTxtGuildSeason[0].color = colorActive;
        }
        else
        {
            var disableMat = DBM.Config.visualConfig.materialConfig.matDisableObject;
            arrTxtGuildSeason[0].material = disableMat;
            txtStatus.material = disableMat;
            imgFrame.material = disableMat;

            txtStatus.text = "Open in";
            arrTxtGuildSeason[0].color = Color.white;
        }
    }

    #endregion PUBLIC METHOD
}
