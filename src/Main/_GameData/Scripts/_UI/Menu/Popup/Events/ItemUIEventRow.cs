/*
 * Leaderboard row that passes a Rank and its isSurvival flag to eventRank.
 */
using UnityEngine;


public class ItemUIEventRow : MonoBehaviour
{
    public RacingEventRank eventRank;
    public bool isSurvival;
    public void LoadData(Rank rank)
    {
        eventRank.SetRank(rank, isSurvival);
    }
}
