/*
 * Keeps the fetched timed events, split into race and survival kinds, and one event leaderboard.
 * GetAllEvent clears the APIGame race and survival IDs, fetches all events and sorts them by
 * EventType. It then runs GetRacing and GetSurvival so that those IDs name the event on show now.
 * The phase checks compare a fresh UtcNow timestamp, divided by 1000, with each event's bounds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eternal.GameConfig;
using UnityEngine;

[Serializable]
public class BaseEventViewModel : ViewModel
{
    /// <summary>
    /// Matched exactly against EventType; events of any other type stay only in EventModels.
    /// </summary>
    public static string RacingEventType = "RaceEvent";
    public static string SurvivalEventType = "SurvivalEvent";
    public List<BaseEventModel> EventModels { get; private set; } = new List<BaseEventModel>();
    private List<BaseEventModel> RaceEventModels = new List<BaseEventModel>();
    private List<BaseEventModel> SurvivalEventModels = new List<BaseEventModel>();
    public LeaderboardModel LeaderboardModel { get; private set; }
    public Dictionary<int, Rank> dicRankByUserId = new Dictionary<int, Rank>();
    private CancellationTokenSource allEventToken;
    private CancellationTokenSource eventLeaderboardToken;
    private CancellationTokenSource claimRewardToken;
    public long RaceTimeLeft { get; set; }
    public long SurvivalTimeLeft { get; set; }

    /// <summary>
    /// Returns the first race event, in fetch order, whose show window contains now, and stores its
    /// EventID in APIGame.RaceEvent. With no match it returns null and leaves RaceEvent unchanged.
    /// </summary>
    public BaseEventModel GetRacing()
    {
        BaseEventModel result = null;
        // Get Racing
        foreach (var e in RaceEventModels)
        {
            var now = TimeUtil.ToTimestamp(DateTime.UtcNow) / 1000;
            if (now > e.ShowTimeStart && now < e.ShowTimeEnd)
            {
                result = e;
                APIGame.RaceEvent = e.EventID;
                break;
            }
        }

        return result;
    }
    
    public BaseEventModel GetSurvival()
    {
        BaseEventModel result = null;
        foreach (var e in SurvivalEventModels)
        {
            var now = TimeUtil.ToTimestamp(DateTime.UtcNow) / 1000;
            if (now > e.ShowTimeStart && now < e.ShowTimeEnd)
            {
                result = e;
                APIGame.SurvivalEvent = e.EventID;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Both bounds are exclusive: with ShowTimeStart 100 and ShowTimeEnd 400, now equal to 100 or
    /// 400 gives false.
    /// </summary>
    public bool IsShowingEvent(BaseEventModel baseEvent)
    {
        if (baseEvent == null)
        {
            return false;
        }

        var now = TimeUtil.ToTimestamp(DateTime.UtcNow) / 1000;
        return now > baseEvent.ShowTimeStart && now < baseEvent.ShowTimeEnd;
    }

    /// <summary>
    /// With ShowTimeStart 100 and DateTimeStart 200, now 150 or 200 gives true and 201 gives false.
    /// The &gt;= never matches at 100, because IsShowingEvent has already failed there.
    /// </summary>
    public bool IsWaitingEvent(BaseEventModel baseEvent)
    {
        if (baseEvent == null)
        {
            return false;
        }

        if (!IsShowingEvent(baseEvent))
        {
            return false;
        }

        var now = TimeUtil.ToTimestamp(DateTime.UtcNow) / 1000;
        return now >= baseEvent.ShowTimeStart && now <= baseEvent.DateTimeStart;
    }

    /// <summary>
    /// With bounds 100, 200, 300 and 400 (show start, start, end, show end), now 350 is complete,
    /// while 250 is shown but neither waiting nor complete.
    /// </summary>
    public bool IsCompleteEvent(BaseEventModel baseEvent)
    {
        if (baseEvent == null)
        {
            return false;
        }

        if (!IsShowingEvent(baseEvent))
        {
            return false;
        }

        if (IsWaitingEvent(baseEvent))
        {
            return false;
        }

        var now = TimeUtil.ToTimestamp(DateTime.UtcNow) / 1000;
        return now > baseEvent.DateTimeEnd && now < baseEvent.ShowTimeEnd;
    }
    /// <summary>
    /// When both kinds are on show, the later DateTimeStart wins and a tie goes to racing: survival
    /// 200 against race 150 gives survival, and 200 against 200 gives racing.
    /// </summary>
    public BaseEventModel GetEventShowDefault()
    {
        var racing = GetRacing();
        var survive = GetSurvival();

        if (survive == null && racing == null)
        {
            return null;
        }
        else if (survive != null && racing == null)
        {
            return survive;
        }
        else if (survive == null && racing != null)
        {
            return racing;
        }
        else
        {
            if (survive.DateTimeStart > racing.DateTimeStart)
            {
                return survive;
            }
            else
            {
                return racing;
            }
        }
    }

    public async Task<List<BaseEventModel>> GetAllEvent()
    {
        allEventToken?.Cancel();
        try
        {
            // Cleared first so that they stay empty when no event is on show.
            APIGame.RaceEvent = "";
            APIGame.SurvivalEvent = "";

            allEventToken = new CancellationTokenSource();
            EventModels = await APIGame.GetAllEvent(allEventToken.Token);
            RaceEventModels.Clear();
            SurvivalEventModels.Clear();
            
            foreach (var eventModel in EventModels)
            {
                if (eventModel.EventType == RacingEventType)
                {
                    RaceEventModels.Add(eventModel);
                }
                else if (eventModel.EventType == SurvivalEventType)
                {
                    SurvivalEventModels.Add(eventModel);
                }
                
            }
            // Called only to set the APIGame IDs; their return values are discarded.
            GetRacing();
            GetSurvival();
            return EventModels;
        }
        catch (Exception e)
        {
            // On failure null is returned and the APIGame IDs stay cleared.
            Debug.LogError(e);
            Logger.LogException(e);
            return null;
        }
    }

    public async Task GetEventLeaderboard(string eventId)
    {
        // A null or empty ID leaves the previous leaderboard and rank map in place.
        if (string.IsNullOrEmpty(eventId))
        {
            return;
        }

        eventLeaderboardToken?.Cancel();
        try
        {
            eventLeaderboardToken = new CancellationTokenSource();
            this.LeaderboardModel = await APIGame.GetEventLeaderboard(eventId, eventLeaderboardToken.Token);

            // The map is rebuilt from scratch. A repeated user_id makes Add throw, which is only
            // logged, so the map keeps the ranks added before it.
            dicRankByUserId.Clear();
            foreach (var rank in LeaderboardModel.leaderboard)
            {
                dicRankByUserId.Add(rank.user_id, rank);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    public async Task PostClaimReward(string eventId)
    {
        // A null or empty ID sends nothing; failures of the claim propagate to the caller.
        if (string.IsNullOrEmpty(eventId))
        {
            return;
        }

        claimRewardToken?.Cancel();
        try
        {
            claimRewardToken = new CancellationTokenSource();
            await APIGame.PostClaimEventRaceReward(eventId, default);
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}
