/*
 * Supplies the ad buff catalog from a list built in code, not fetched, and filters it down to the
 * buffs in effect. FetchDailyAdBuff replaces currentBuffDatas with four new buff objects on every
 * call, so any CurrentClaim or other state on the previous list is dropped.
 * GetCurrentAffectedAdBuff calls it and so triggers that reset as well.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public class DailyAddBuffViewModel: ViewModel
{
    /// <summary>
    /// Replaced as a whole by each FetchDailyAdBuff call; null until the first call.
    /// </summary>
    public List<DailyAdBuffData> currentBuffDatas { get; protected set; }

    public async Task<List<DailyAdBuffData>> FetchDailyAdBuff()
    {
        try
        {
            // No request is made: the four entries are built here, and nothing is awaited, so the
            // method completes synchronously.
            currentBuffDatas = new List<DailyAdBuffData>()
            {
                new()
                {
                    // All four entries share EffectValue 30, AdPrice 1, Limit 5 and flags that
                    // affect only campaign mode. They differ in ID, icon, description,
                    // InGameBuffId, AffectAt and EffectTime, which is 20*60 = 1200 for the first
                    // three and 3*60 = 180 for HpBuff.
                    BuffID = "AtkBuff",
                    IconPath = "ui_ad_buff_atk_buff",
                    Description = "100% ATK",
                    EffectValue = 30f,
                    EffectTime = 20*60,
                    AdPrice = 1,
                    Limit = 5,
                    CurrentClaim = 0,
                    AffectCampaignMode = true,
                    AffectAdventureMode = false,
                    AffectGuildBossMode = false,
                    AffectWorldBossMode = false,
                    AffectSurvivalMode = false,
                    InGameBuffId = 3100129,
                    AffectAt = 0,
                },
                new()
                {
                    BuffID = "MoveBuff",
                    IconPath = "ui_ad_buff_atk_speed",
                    Description = "100% Movement Speed",
                    EffectValue = 30f,
                    EffectTime = 20*60,
                    AdPrice = 1,
                    Limit = 5,
                    CurrentClaim = 0,
                    AffectCampaignMode = true,
                    AffectAdventureMode = false,
                    AffectGuildBossMode = false,
                    AffectWorldBossMode = false,
                    AffectSurvivalMode = false,
                    InGameBuffId = 3100130,
                    AffectAt = 0,
                },
                new()
                {
                    BuffID = "AtsBuff",
                    IconPath = "ui_ad_buff_movement_speed_buff",
                    Description = "100% Attack Speed",
                    EffectValue = 30f,
                    EffectTime = 20*60,
                    AdPrice = 1,
                    Limit = 5,
                    CurrentClaim = 0,
                    AffectCampaignMode = true,
                    AffectAdventureMode = false,
                    AffectGuildBossMode = false,
                    AffectWorldBossMode = false,
                    AffectSurvivalMode = false,
                    InGameBuffId = 3100131,
                    AffectAt = 0,
                },
                new()
                {
                    BuffID = "HpBuff",
                    IconPath = "ui_ad_buff_hp_buff",
                    Description = "100% HP",
                    EffectValue = 30f,
                    EffectTime = 3*60,
                    AdPrice = 1,
                    Limit = 5,
                    CurrentClaim = 0,
                    AffectCampaignMode = true,
                    AffectAdventureMode = false,
                    AffectGuildBossMode = false,
                    AffectWorldBossMode = false,
                    AffectSurvivalMode = false,
                    InGameBuffId = 3100132,
                    AffectAt = 1708311047,
                }
            };
            
            return currentBuffDatas;
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }

    public async Task<List<DailyAdBuffData>> GetCurrentAffectedAdBuff()
    {
        try
        {
            List<DailyAdBuffData> allDailyBuffData = await this.FetchDailyAdBuff();
            // Keeps only the entries whose IsAffecting returns true, in catalog order; the list is
            // empty when none do.
            return allDailyBuffData.Where((buff) => buff.IsAffecting()).ToList();
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}
