/*
 * Shows the current guild season summary: either a countdown or an end-season button, the reward
 * or pre-season greeting, the description and a fixed task list. Opening the panel binds to the
 * shared guild season view model, and every value change refreshes the text from its first entry.
 * The remaining time is measured against server UTC time. Under one day it ticks down each second
 * and refetches the season at zero; otherwise it shows days and hours once. Close stops the
 * countdown and unbinds.
 */
#region

using Cysharp.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class OverviewGuildSeasonPanel : APanel
{
    [SerializeField]
    private TMP_Text txtSeasonEndIn;
    [SerializeField]
    private TMP_Text txtToken;
    [SerializeField]
    private TMP_Text txtTime;
    [SerializeField]
    private TMP_Text txtDescription;
    [SerializeField]
    private TMP_Text txtTaskDetail;
    [SerializeField]
    private TMP_Text txtEndSeason;
    [SerializeField]
    private GameObject btnEndSeason;
    [SerializeField]
    private GameObject objBarTime;
    [SerializeField]
    private int[] arrFontSizeWelcome;

    /// <summary>
    /// Shared season list; only element 0 is ever read.
    /// </summary>
    private ViewModelFetch<List<GuildSeasonDataModel>> VmGuildSeason
        => APIManager.Data.VmListGuildSeason;

    private string _seasonName;
    /// <summary>
    /// Seconds left in the season, decremented by the countdown loop.
    /// </summary>
    private float _currentTime;

    #region DEFINE METHODS

    public override void OpenWithParam(params object[] instantiateData)
    {
        base.OpenWithParam(instantiateData);

        var isEndSeason = false;
        // An optional first parameter, a bool, switches to end-season mode: the end button shows
        // and the timer bar hides.
        if (instantiateData.Length > 0)
        {
            isEndSeason = (bool)instantiateData[0];
        }
        btnEndSeason.gameObject.SetActive(isEndSeason);
        objBarTime.SetActive(!isEndSeason);

        var textTask = "";
        textTask += "*<indent=1em>Peto Race</indent>\n";
        textTask += "*<indent=1em>Guild Boss</indent>\n";
        textTask += "*<indent=1em>Guild Event</indent>\n";
        textTask += "*<indent=1em>Monster Defeat</indent>\n";
        txtTaskDetail.text = textTask;
        VmGuildSeason.Bind(this, nameof(VmGuildSeason.Value), () =>
        {
            // Assumes the fetched list holds at least one season.
            var dataSeason = VmGuildSeason.Value[0];
            if (!isEndSeason)
            {
                LoadTime(dataSeason.time_end);
            }

            // The season name is split on spaces. If the first word contains Pre, the second word
            // becomes the number, so "Pre 2" shows "Welcome to Pre-SS2"; otherwise the fiat reward
            // is shown. arrFontSizeWelcome needs two entries: index 1 for pre-season and index 0
            // for a regular season.
            var arrSeasonName = APIManager.Data.VmListGuildSeason.Value[0].name.Split(' ');
            if (arrSeasonName[0].Contains("Pre"))
            {
                txtToken.text = $"Welcome to Pre-SS{arrSeasonName[1]}";
                txtSeasonEndIn.text = "Pre-Season end in";
                txtToken.fontSize = arrFontSizeWelcome[1];
            }
            else
            {
                txtToken.text = $"${dataSeason.reward_fiat.FormatTokenSemicolon()} USD";
                txtSeasonEndIn.text = "Season end in";
                txtToken.fontSize = arrFontSizeWelcome[0];
            }

            txtDescription.text = string.IsNullOrEmpty(dataSeason.description) ? "NaN Data" : dataSeason.description;

            // Kept for the title of the end-season popup.
            _seasonName = $"Guild {dataSeason.name}";
            txtEndSeason.text = _seasonName.ToUpper();
        });
    }

    private async void LoadTime(DateTime timeEnd)
    {
        var timeCurrent = await APIGame.GetUtcTime();
        // Remaining seconds are the season end in Unix seconds minus the server time.
        _currentTime = VmGuildSeason.Value[0].time_end.ToUnixTimeSeconds() - timeCurrent;
        // For 3600 s, Days is 0 and the per-second countdown runs. For 90000 s, Days is 1, so "1d
        // 1h" is shown once. An end time less than a day in the past also gives Days 0, so the
        // loop ends at once and refetches.
        if (TimeSpan.FromSeconds(_currentTime).Days < 1)
        {
            ProcessCountDown().Forget();
        }
        else
        {
            var t = await timeEnd.CalculateTimeEndWithUtcNow();
            txtTime.text = $"{t.Days}d {t.Hours}h";
            txtTime.color = Color.white;
        }
    }

    private async UniTask ProcessCountDown()
    {
        // Close sets _currentTime to 0, which ends this loop at its next check.
        while (_currentTime > 0)
        {
            txtTime.text = _currentTime.CalculateRefreshTime();
            _currentTime--;
            await UniTask.Delay(1000);
        }
        // Refetches the season list once the countdown reaches zero.
        VmGuildSeason.Fetch().Forget();
    }

    /// <summary>
    /// Coroutine form of the same per-second countdown, without the refetch.
    /// </summary>
    private IEnumerator CrCountDownTime()
    {
        while (_currentTime > 0)
        {
            txtTime.text = _currentTime.CalculateRefreshTime();
            _currentTime--;
            yield return new WaitForSeconds(1f);
        }
    }

    public override void Close()
    {
        // Zeroing the time stops any running countdown before the panel unbinds.
        _currentTime = 0;
        VmGuildSeason.UnBind(this);
        base.Close();
    }

    public void OnClickGuide()
    {
        this.ShowPopup(UINameType.GuideGuildSeasonWindow);
    }

    public void OnClickEndSeason()
    {
        // Reuses the event leaderboard reward window with a guild season controller. It is titled
        // with _seasonName from the last bind callback and limited to 20 rows.
        var properties = new EventLeaderboardRewardPopupProperties
        {
            controller = new GuildSeasonEndEventPopupController(),
            properties = new GuildSeasonEndEventPopupProperties()
            {
                Title = _seasonName,
                Subtitle = "Ranking Reward",
                TableTitle = "Leaderboard",
                Limit = 20
            }
        };

        var data = new OpenWindowEventData(UINameType.EventLeaderboardRewardPopup, properties)
        {
            isPopup = true
        };
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, data);
    }

    #endregion
}
