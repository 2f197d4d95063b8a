/*
 * Caches daily quest and achievement data fetched through API.APIQuest and exposes it both as
 * lists and as id-keyed dictionaries. Each fetch awaits the API, stores the result in a field and,
 * for quest and achievement data, clears and rebuilds the matching dictionary so no entries from
 * an older fetch remain. The claim methods only forward an id to the API and change no local
 * state, so callers must refetch to see claimed status. API errors reach the caller.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

[Serializable]
public class QuestViewModel : ViewModel
{
    [SerializeField]
    private List<DailyQuestDataModel> DailyQuestDatas;

    [SerializeField]
    public List<DailyQuestUserDataModel> DailyQuestUserDatas;

    [SerializeField]
    public List<AchievementDataModel> achievements;
    
    /// <summary>
    /// Holds the value last returned by GetDailyQuestUserTimeleft; it stays 0 until that call
    /// succeeds.
    /// </summary>
    public long DailyQuestTimeleft;

    public Dictionary<string, AchievementDataModel> DicAchievementData { get; set; } =
        new Dictionary<string, AchievementDataModel>();

    public Dictionary<string, DailyQuestDataModel> DicDailyQuestDatas =
        new Dictionary<string, DailyQuestDataModel>();


    public async UniTask GetDailyQuestData()
    {
        try
        {
            var data = await API.APIQuest.GetDailyQuestData();
            DailyQuestDatas = data;
            DicDailyQuestDatas.Clear();
            foreach (var item in DailyQuestDatas)
            {
                // This is a case-sensitive substring test, so any status text containing "Active"
                // qualifies. Quests that fail it stay in DailyQuestDatas but cannot be found
                // through DicDailyQuestDatas.
                if (item.Status.Contains("Active"))
                {
                    // Add throws on a repeated quest_id, which leaves the dictionary only partly
                    // rebuilt.
                    DicDailyQuestDatas.Add(item.quest_id, item);
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async UniTask<List<DailyQuestUserDataModel>> GetDailyQuestUserData()
    {
        try
        {
            var data = await API.APIQuest.GetDailyQuestUserData();
            DailyQuestUserDatas = data;

            return DailyQuestUserDatas;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async UniTask<long> GetDailyQuestUserTimeleft()
    {
        try
        {
            var data = await API.APIQuest.GetDailyQuestUserTimeLeft();
            DailyQuestTimeleft = data;

            return DailyQuestTimeleft;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Does not touch DailyQuestUserDatas; call GetDailyQuestUserData afterwards to see the change.
    /// </summary>
    public async UniTask ClaimDailyQuest(string id)
    {
        try
        {
            await API.APIQuest.ClaimDailyQuest(id);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    // Achievement
    public async UniTask<List<AchievementDataModel>> GetAchievement()
    {
        try
        {
            var data = await API.APIQuest.GetAchievement();
            achievements = data;
            DicAchievementData.Clear();
            foreach (var item in data)
            {
                // Every achievement is indexed, with no status filter, and a repeated QuestID
                // throws.
                DicAchievementData.Add(item.QuestID, item);
            }


            return data;
        }
        catch (Exception e)
        {
            throw e;
        }
    }


    public async UniTask ClaimAchievement(string questId)
    {
        try
        {
            await API.APIQuest.PostClaimAchievement(questId);
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}
