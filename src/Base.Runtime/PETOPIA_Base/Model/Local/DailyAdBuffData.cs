/*
 * A client-side record of an ad-granted buff. The buff counts as active while AffectAt plus
 * EffectTime is still ahead of the current timestamp from TimeUtil.ToTimestampSeconds.
 */
using System;
public class DailyAdBuffData
{
    public string BuffID { get; set; }
    public string Description { get; set; }
    public string IconPath { get; set; }
    public float EffectValue { get; set; }
    public long EffectTime { get; set; }
    public int AdPrice { get; set; }
    public int Limit { get; set; }
    public int CurrentClaim { get; set; }
    public int InGameBuffId { get; set; }
    public bool AffectCampaignMode { get; set; }
    public bool AffectAdventureMode { get; set; }
    public bool AffectGuildBossMode { get; set; }
    public bool AffectWorldBossMode { get; set; }
    public bool AffectSurvivalMode { get; set; }
    public long AffectAt { get; set; }
    public string AdItemName { get; set; }
    
    public bool IsAffecting()
    {
        return RemainDuration() > 0;
    }

    /// <summary>
    /// For example AffectAt 1000, EffectTime 600 and now 1300 give 300. From now 1600 onward the
    /// result is zero or negative, and IsAffecting is false.
    /// </summary>
    public float RemainDuration()
    {
        long now = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);
        return AffectAt + EffectTime - now;
    }
}
