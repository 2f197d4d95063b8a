/*
 * Shows one referral milestone reward with a claim button. LoadData keeps the quest model, and
 * UpdateData redraws from it using only the first entry of data.items. The button is interactable
 * only while can_claim is set and claimed is not. ProcessClaim claims the stored quest id, marks
 * the model claimed and redraws so the button disables, then sorts the returned gifts and opens
 * the reward popup.
 */
using System.Collections.Generic;
using APIBackend.Scripts.Data;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Database;
using Cysharp.Threading.Tasks;
using Lean.Gui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Logger = global::Logger;

public class ItemUIReferralReward : MonoBehaviour
{
    [SerializeField] private RewardItem itemReward;
    [SerializeField] private TMP_Text txtMilestoneReward;
    [SerializeField] private LeanButton btnClaim;

    private string _questId;
    
    private ReferralQuestModel data;

    private void Awake()
    {
        // Clearing first leaves ProcessClaim as the only click handler.
        btnClaim.OnClick.RemoveAllListeners();
        btnClaim.OnClick.AddListener(() =>
        {
            ProcessClaim().Forget();
        });
    }

    public void LoadData(ReferralQuestModel data)
    {
        this.data = data;
        UpdateData();
    }

    private void SetRewardItem(int rewardItem, int rewardItemCount, bool isClaim = false)
    {
        IRarityService rarityService = ServiceManager.Instance.GetService<IRarityService>();
        
        IGameItem item =ContentManager.Instance.GetGameItem(rewardItem);
        
        IRarityData rarityData = rarityService.GetRarityData((int)item.Rarity);

        string equipPath = rarityData != null ? rarityData.EquipIconPath : string.Empty;
        
        itemReward.SetData(item.IconPath, equipPath, rewardItemCount, isClaim);
    }

    private void UpdateData()
    {
        txtMilestoneReward.text = data.data.description_eng;
        var item = data.data.items[0];
        
        // The item id string is parsed to an int, and the icon is drawn as claimed when
        // data.claimed is set.
        SetRewardItem(int.Parse(item.id), item.value, data.claimed);
        
        // The slot stays lit while can_claim is set, including after the reward is claimed.
        itemReward.TurnOnRewardSlot(data.can_claim);
        
        btnClaim.interactable = data.can_claim && !data.claimed;
        
        // The quest id is cached here for ProcessClaim.
        _questId = data.data.quest_id;
        
    }
    
    private async UniTask ProcessClaim()
    {
        try
        {
            this.ShowApiLoadingScreen();

            var giftCodeData = await APIGame.ClaimReferralQuest(_questId);

            // Marking the model claimed locally lets UpdateData disable the button without
            // refetching the quest list.
            data.claimed = true;
            UpdateData();
            
            this.HideApiLoadingScreen();

            
            List<KeyValuePair<int, int>> listResourceReceive = new List<KeyValuePair<int, int>>();
            List<KeyValuePair<int, int>> listEquipmentReceive = new List<KeyValuePair<int, int>>();
            List<int> listCharacterReceive = new List<int>();
            
            // Gifts are sorted as in InviteReferralPanel.ProcessClaim: character ids first, then
            // equipment ids, and all else as resources.
            foreach (GiftCodeData codeData in giftCodeData)
            {
                //item resource & character
                bool isCharacterId = GameItemIDHelper.IsCharacterId(codeData.id);
                if (isCharacterId)
                {
                    listCharacterReceive.Add(codeData.itemId);
                    continue;
                }
                
                //equip item
                bool isEquipIdItem = GameItemIDHelper.IsEquipmentId(codeData.id);
                if (isEquipIdItem)
                {
                    listEquipmentReceive.Add(new KeyValuePair<int, int>(codeData.itemId, codeData.amount));
                    continue;
                }

                listResourceReceive.Add(new KeyValuePair<int, int>(codeData.itemId, codeData.amount));
            }
            
            RewardCollectedPopupProperties rewardCollectedPopupProperties = new RewardCollectedPopupProperties(listResourceReceive, listEquipmentReceive, listCharacterReceive);

            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup,
                rewardCollectedPopupProperties));
        }
        catch (System.Exception e)
        {
            // The loading screen is hidden here too, because a throwing claim skips the hide
            // inside the try.
            this.HideApiLoadingScreen();
            e.ShowException();
        }
    }
}
