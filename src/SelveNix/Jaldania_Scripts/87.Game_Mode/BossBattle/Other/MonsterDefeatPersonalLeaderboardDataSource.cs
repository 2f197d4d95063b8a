using Com.TheFallenGames.OSA.DataHelpers;
using UnityEngine;
using UnityEngine.UI;

public interface IMonsterDefeatPersonalLeaderboardDataSource : IClassicAntiRecyclingAdapter<MonsterDefeatPersonalLeaderboardDataModel>
{

}

public class MonsterDefeatPersonalLeaderboardDataModel
{
	public System.Threading.Tasks.Task<MonsterDefeatRankingModel> model;
	public bool isEmptyModel;
}
