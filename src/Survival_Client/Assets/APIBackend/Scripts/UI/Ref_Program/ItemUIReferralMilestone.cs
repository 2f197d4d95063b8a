/*
 * Draws the referral milestone bar. It counts the entries whose can_claim is set and fills the bar
 * by that count over MAX_MILESTONE_REWARD. It then loads as many reward slots as both the slot
 * array and the list allow.
 */
using System.Collections.Generic;
using APIBackend.Scripts.Data;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Database;
using UnityEngine;
using UnityEngine.UI;
using Logger = global::Logger;

public class ItemUIReferralMilestone : MonoBehaviour
{
    [SerializeField] private Image sliderProgress;
    [SerializeField] private ItemUIReferralReward[] arrMilestoneReward;
    private const int MAX_MILESTONE_REWARD = 4;
    
    public void LoadData(List<ReferralQuestModel> dataList)
    {
        int maxIndex = 0;
        
        int css = dataList.Count;
        
        for (int i = 0; i < css; i++)
        {
            if(dataList[i].can_claim)
                maxIndex++;
        }

        // For example, 3 claimable entries give 3 / 4 = 0.75.
        sliderProgress.fillAmount = maxIndex / (float)MAX_MILESTONE_REWARD;
        
        int total = Mathf.Min(arrMilestoneReward.Length, dataList.Count);
        
        for (int i = 0; i < total; i++)
        {
            arrMilestoneReward[i].LoadData(dataList[i]);
        }
    }
}
