/*
 * Describes one personal leaderboard row: a pending ranking task plus an empty-placeholder flag.
 */
using Com.TheFallenGames.OSA.DataHelpers;
using UnityEngine;
using UnityEngine.UI;


public class MonsterDefeatPersonalLeaderboardDataModel
{
	public System.Threading.Tasks.Task<MonsterDefeatRankingModel> model;
	public bool isEmptyModel;
}
