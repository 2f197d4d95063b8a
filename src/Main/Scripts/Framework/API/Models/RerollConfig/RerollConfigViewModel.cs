/*
 * Loads reroll configurations once and lets lookups share that load instead of sending their own
 * request. FetchConfigs keeps the in-flight task in taskFetchRerollConfigs. GetConfigById inspects
 * that task, then scans RerollConfigs linearly. FetchConfigs must run before any lookup, because
 * the lookup reads the task's status.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RerollConfigViewModel : ViewModel
{
    [field: SerializeField]public List<RerollConfigModel> RerollConfigs { get; private set; } = new List<RerollConfigModel>();
    private Task<List<RerollConfigModel>> taskFetchRerollConfigs;

    public async Task FetchConfigs()
    {
        taskFetchRerollConfigs = FetchRerollConfigs();
        await taskFetchRerollConfigs;
    }

    private async Task<List<RerollConfigModel>> FetchRerollConfigs()
    {
        try
        {
            var configs = await APIGame.FetchRerollConfigs();
            RerollConfigs = configs;
            return RerollConfigs;
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    

    public async Task<RerollConfigModel> GetConfigById(string id)
    {
        try
        {
            // A faulted load is retried once here; if the retry also fails, its exception
            // propagates. A cancelled task counts as completed, so the lookup falls through to the
            // current list.
            if (taskFetchRerollConfigs.Status == TaskStatus.Faulted)
            {
                await FetchConfigs();
            }
            else if (!taskFetchRerollConfigs.IsCompleted)
            {
                await taskFetchRerollConfigs;
            }

            foreach (var item in RerollConfigs)
            {
                if (item.RerollID.Equals(id))
                {
                    return item;
                }
            }
        
            // Null means no config has a matching RerollID, including when the list is empty.
            return null;
        }
        catch (Exception e)
        {
            throw e;
        }
      
    }

    public async Task<bool> RequestRerollByGem(string idConfig)
    {
        try
        {
            return await APIGame.PostReroll(idConfig);
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}
