/*
 * A FancyScrollRect list of leaderboard rows with a serialized prefab and cell size; UpdateData
 * replaces all rows and scrolls back to the start, and ChallengeLeaderboardContext adds nothing to
 * the base context.
 */
using System.Collections.Generic;
using FancyScrollView;
using UnityEngine;
using UnityEngine.Events;

public class ChallengeLeaderboardContext : FancyScrollRectContext
{
    
}

public class ChallengeLeaderboardScroller : FancyScrollRect<ChallengeLeaderboardData, ChallengeLeaderboardContext>
{
    [SerializeField] private GameObject prefab;
    [SerializeField] private float cellSize;
    protected override float CellSize => cellSize;
    protected override GameObject CellPrefab => prefab;

    public void UpdateData(List<ChallengeLeaderboardData> items)
    {
        UpdateContents(items);
        UpdatePosition(0);
    }
}
