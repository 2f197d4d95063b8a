/*
 * Serializable check-in event data. LunarCheckInData holds ids, long start/end and show times,
 * display strings, CurrentDay and per-day LunarCheckInRewardData entries. Each entry carries a
 * Day, item and equipment reward lists that start empty, claim flags and CanClaimAt.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Core;

[Serializable]
public class LunarCheckInData
{
    public int ID;
    public string EventType;
    public string EventId;
    public long DateTimeStart;
    public long DateTimeEnd;
    public long ShowTimeStart;
    public long ShowTimeEnd;
    public string IconEvent;
    public string ThemeEvent;
    public string NameEvent;
    public int CurrentDay;
    public List<LunarCheckInRewardData> Rewards;
}

[Serializable]
public class LunarCheckInRewardData
{
    public int ID;
    public string heroId;
    public int Day;
    public bool SpecialDay;
    public List<ItemRewardData> ItemRewards = new List<ItemRewardData>();
    public List<SpeicalShopEquipmentRewardData> EquipmentRewards = new List<SpeicalShopEquipmentRewardData>();
    public bool IsClaimed;
    public bool CanClaim;
    public long CanClaimAt;
}
