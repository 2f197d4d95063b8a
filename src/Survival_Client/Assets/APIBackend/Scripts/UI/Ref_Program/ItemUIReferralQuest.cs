/*
 * Renders one referral-quest row for InviteReferralPanel: its name, a progress text and bar,
 * reward icons and an action button. LoadData stores the record, wires the button to OnChooseQuest
 * and fills the visuals. TurnOnRow then picks the look: with a referrer, the button follows the
 * quest status and the materials are cleared; without one, the row is greyed with the disable
 * material and gets a grey "Go To" button.
 */
using System;
using APIBackend.Scripts.Data;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Database;
using CombatSystem.GamePlay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemUIReferralQuest : MonoBehaviour
{
    [SerializeField] private TMP_Text txtTaskName;
    [SerializeField] private TMP_Text txtTaskProcess;
    [SerializeField] private UltimateButton button;
    [SerializeField] private Image imgFrame;
    [SerializeField] private Image imgProcessBar;
    [SerializeField] private RewardItem[] arrItemReward;
    
    [SerializeField]
    private string processFormat = "{0}/{1}";
    
    public Action OnChooseQuest;
    private QuestRecordData _data;
    
    public void LoadData(bool isHaveInviter, QuestRecordData data)
    {
        _data = data;

        // Listeners are cleared first because scroller cells are reused, so one press fires
        // OnChooseQuest once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            OnChooseQuest?.Invoke();
        });
        
        txtTaskName.text = data.Name;
        // With processFormat "{0}/{1}", Process 3 and HardPoint 5 show "3/5" and fill the bar to
        // 0.6.
        txtTaskProcess.text = string.Format(processFormat, data.Process, data.HardPoint);
        imgProcessBar.fillAmount = (float)data.Process / data.HardPoint;

        // All slots are hidden first so a reused row with fewer rewards shows no leftover icons;
        // SetRewardItem then reactivates the first n.
        for (int i = 0; i < arrItemReward.Length; i++)
        {
            arrItemReward[i].gameObject.SetActive(false);
        }
        
        int n = Mathf.Min(arrItemReward.Length, data.ArrItemReward.Length);
        
        for (int i = 0; i < n; i++)
        {
            // Reward icons show as claimed only when the row's status is RewardClaimed.
            SetRewardItem(ref arrItemReward[i], data.ArrItemReward[i], IsRewardClaimed(data));
        }
        
        TurnOnRow(isHaveInviter);
    }

    private void TurnOnRow(bool isOn)
    {
        for (int i = 0; i < arrItemReward.Length; i++)
        {
            arrItemReward[i].TurnOnRewardSlot(isOn);
        }

        if (isOn)
        {
            SetButtonReward(_data.Status);

            txtTaskName.material = null;
            txtTaskProcess.material = null;
            imgFrame.material = null;
            imgProcessBar.material = null;
        }
        else
        {
            button.SetState(UltimateButton.State.grey, false);
            button.SetText("Go To");

            var mat = DBM.Config.visualConfig.materialConfig.matDisableObject;
            
            txtTaskName.material = mat;
            txtTaskProcess.material = mat;
            imgFrame.material = mat;
            imgProcessBar.material = mat;
        }
    }

    private void SetButtonReward(QuestStatus status)
    {
        for (int i = 0; i < button.transform.childCount; i++)
        {
            button.transform.GetChild(i).gameObject.SetActive(false);
        }
        
        switch (status)
        {
            // Dormant leaves the button's state and text as they were.
            case QuestStatus.Dormant:
                break;
            case QuestStatus.Opened:
                button.SetState(UltimateButton.State.green, true);
                button.SetText("Go To");
                break;
            case QuestStatus.Complete:
                button.SetState(UltimateButton.State.yellow,true);
                button.SetText("Claim");
                break;
            case QuestStatus.RewardClaimed:
                button.SetState(UltimateButton.State.grey, false);
                button.SetText("Claimed");
                break;
        }
    }

    protected void SetRewardItem(ref RewardItem itemReward, ItemRewardDataModel data, bool isClaim = false)
    {
        itemReward.gameObject.SetActive(true);
        
        IRarityService rarityService = ServiceManager.Instance.GetService<IRarityService>();
        
        // The reward id is stored as a string and parsed to the game item id. Rarity is looked up
        // from the item, and a missing rarity entry gives an empty frame path.
        IGameItem item =ContentManager.Instance.GetGameItem(int.Parse(data.id));
        
        IRarityData rarityData = rarityService.GetRarityData((int)item.Rarity);

        string equipPath = rarityData != null ? rarityData.EquipIconPath : string.Empty;
        
        itemReward.SetData(item.IconPath, equipPath, data.value, isClaim);
    }
    
    protected bool IsRewardClaimed(IQuestItemData itemData)
    {
        return itemData.Status == QuestStatus.RewardClaimed;
    }
}
