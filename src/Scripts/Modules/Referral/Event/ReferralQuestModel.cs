/*
 * Serializable referral quest. It holds a top-level id, claim flags, processed/quantity progress
 * and a ReferralQuestDetailModel. That detail model carries description_vi, description_eng, event
 * keys, process and an ItemRewardDataModel array.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ReferralQuestModel
{
    public string id;
    public bool can_claim;
    public bool claimed;
    public string ingame_event;
    public int processed;
    public int quantity;
    public string data_event;
    public string type;

    public ReferralQuestDetailModel data;
}

[Serializable]
public class ReferralQuestDetailModel
{
    public string quest_id;
    public string type;
    public string description_vi;
    public string description_eng;
    public string ingame_event;
    public string data_event;
    public int process;
    public ItemRewardDataModel[] items;
}
