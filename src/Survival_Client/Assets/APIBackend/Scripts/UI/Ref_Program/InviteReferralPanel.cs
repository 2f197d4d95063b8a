/*
 * Shows the referral-quest tab: the player's referrer, a field for entering a referrer code, and a
 * scrolling list of the non-"Referral" quests from the shared referral-quest view model. Open
 * binds UpdateList to the view model's Value and Close unbinds it. LoadData clears ListData,
 * fetches the quests, refreshes the referrer header and reloads the scroller. Each row's button
 * calls ProcessClaim, which either runs the quest's go-to action or claims the reward, opens the
 * reward popup and refetches the list. ProcessEnterCode submits a code to two services in turn and
 * refreshes the header when both accept it.
 */
using System;
using System.Collections.Generic;
using APIBackend.Scripts.Data;
using CombatSystem.Core;
using CombatSystem.Database;
using CombatSystem.Database.Models;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Containers;
using EnhancedUI.EnhancedScroller;
using Lean.Gui;
using Mirai;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Logger = global::Logger;

public class InviteReferralPanel : ScrollRowBasePanel<QuestRecordData, ItemUIReferralQuest>
{
    [SerializeField] private Image imgInterAvatar;
    [SerializeField] private TMP_Text txtInviterName;
    [SerializeField] private TMP_Text txtInviterUserID;
    [SerializeField] private TMP_InputField ipfInviterCode;
    [SerializeField] private GameObject objEmptyInviter;
    [SerializeField] private GameObject objHolderEmptyAvatar;
    [SerializeField] private GameObject objHolderAvatar;
    [SerializeField] private LeanButton btnEnter;
    
    /// <summary>
    /// Both view models are read from APIManager.Data, and ReferralPanel reads the same
    /// VmListReferralQuest property.
    /// </summary>
    private MyInfoViewModel VmMyInfo => APIManager.Data.VmMyInfo;
    private ViewModelFetch<List<ReferralQuestModel>> VmListReferralQuest => APIManager.Data.VmListReferralQuest;
    protected override void Awake()
    {
        base.Awake();
        
        // Clearing first drops any listeners already on the button, leaving only the code-entry
        // handler; Forget runs the async flow without awaiting it.
        btnEnter.OnClick.RemoveAllListeners();
        btnEnter.OnClick.AddListener(() =>
        {
            ProcessEnterCode().Forget();
        });
    }

    public override void Open()
    {
        // UpdateList is registered against Value here and unbound in Close, so rows are rebuilt
        // from the view model while the panel is open.
        VmListReferralQuest.Bind(this, nameof(VmListReferralQuest.Value), UpdateList);

        base.Open();
    }

    protected override void InitData()
    {
        LoadData().Forget();
    }

    protected override async UniTask LoadData()
    {
        this.ShowApiLoadingScreen();
        
        try
        {
            // UpdateList only appends, so the list is replaced before fetching; otherwise rows
            // from an earlier load would be repeated.
            ListData = new List<QuestRecordData>();

            await VmListReferralQuest.Fetch();

            await UpdateUI();
            
            ReloadScroll();
        }
        catch (System.Exception e)
        {
            e.ShowException(e);
        }

        // This runs after the catch, so the loading screen is hidden whether the fetch succeeds or
        // throws.
        this.HideApiLoadingScreen();
    }
    
    private void UpdateList()
    {
        // If the binding fires before LoadData has created ListData, nothing is added.
        if(ListData == null)
            return;

        int n = VmListReferralQuest.Value.Count;
        
        for (int i = 0; i < n; i++)
        {
            ReferralQuestModel quest = VmListReferralQuest.Value[i];

            // Quests of type "Referral" are the milestone rewards that ReferralPanel shows, so
            // they are left out of this list.
            if (quest.type.Equals("Referral"))
            {
                continue;
            }

            QuestStatus status = QuestStatus.Opened;

            // Status mapping: can_claim with claimed gives RewardClaimed, can_claim alone gives
            // Complete, and anything without can_claim stays Opened even if claimed is set.
            if (quest.can_claim)
            {
                status = quest.claimed ? QuestStatus.RewardClaimed : QuestStatus.Complete;
            }
            else
            {
                status = QuestStatus.Opened;
            }

            // QuestID and Type copied here are what ProcessClaim later uses to claim the reward or
            // to pick the go-to action.
            ListData.Add(new QuestRecordData
            {
                Process = quest.processed,
                HardPoint = quest.quantity,
                QuestID = quest.data.quest_id,
                Name = quest.data.description_eng,
                IsClaim = quest.claimed,
                Status = status,
                ArrItemReward = quest.data.items,
                Type = quest.data.type,
            });
        }
    }

    public override void Close()
    {
        VmListReferralQuest.UnBind(this);
        
        base.Close();
    }

    private async UniTask UpdateUI()
    {
        txtInviterUserID.text = "Referrer";

        // An empty ref_from_user_id means no referrer has been entered; it switches between the
        // empty placeholder and the avatar holder.
        bool isEmptyInviter = string.IsNullOrEmpty(VmMyInfo.MyInfo.ref_from_user_id);

        objEmptyInviter.SetActive(isEmptyInviter);
        objHolderEmptyAvatar.SetActive(isEmptyInviter);
        objHolderAvatar.SetActive(!isEmptyInviter);

        if (isEmptyInviter)
        {
            txtInviterName.text = "Empty";
        }
        else
        {
            // The inviter's profile is fetched by id, then the avatar sprite is loaded from the
            // URL built from its avatar_code.
            var inviter = await APIGame.GetUserInfoBasedId(VmMyInfo.MyInfo.ref_from_user_id);
            txtInviterName.text = SdkGuildHelper.GetUserName(inviter);
            imgInterAvatar.sprite = await GraphicLoader.Instance.LoadSpriteAsync(SdkGuildHelper.GetUserAvatarUrl(inviter.extra_data.avatar_code));
        }
    }
    
    public override EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        EnhancedScrollerCellView cellView = scroller.GetCellView(prefabCellView);
        ItemUIReferralQuest itemRow = cellView.GetComponent<ItemUIReferralQuest>();
        
        var data = ListData[dataIndex];
        
        // Rows render as active only when the player has a referrer; this flag is recomputed from
        // VmMyInfo for every cell.
        itemRow.LoadData(!string.IsNullOrEmpty(VmMyInfo.MyInfo.ref_from_user_id),data);

        // The click handler reads ListData at this index when pressed, so it acts on whatever list
        // is current at that time.
        int tempIndex = dataIndex;
        
        itemRow.OnChooseQuest = () =>
        {
            ProcessClaim(ListData[tempIndex]).Forget();
        };
        
        cellView.gameObject.SetActive(true);
        
        return cellView;
    }

    private async UniTask ProcessEnterCode()
    {
        // An empty field is rejected before any request is made.
        if (string.IsNullOrEmpty(ipfInviterCode.text))
        {
            ToastNew.Show("Can not empty referrer code");
            return;
        }
        
        // The player's own code is fetched and compared case-insensitively, so "AbC12" and "abc12"
        // count as the same code.
        CodeReferralDataModel myCodeCode = await SdkGuildHelper.GetReferralCode();
        if(ipfInviterCode.text.ToLower() == myCodeCode.referralCode.ToLower())
        {
            ToastNew.Show("Can not enter your own code");
            return;
        }
        
        try 
        {
            // The code must be accepted first by SdkGuildHelper and then by APIGame; a false from
            // either becomes an exception that the catch shows.
            if (await SdkGuildHelper.InputInviterReferralCode(ipfInviterCode.text))
            {
                if (await APIGame.InputReferralCode(ipfInviterCode.text))
                {
                    // After success the origin referral user and the player info are refetched, so
                    // UpdateUI sees the new ref_from_user_id.
                    await MiraiReferral.FetchOriginReferralUser();
                    await VmMyInfo.FetchMyInfo();
                    this.ShowConfirm($"You have entered the {ipfInviterCode.text} code successfully");
                    
                    await UpdateUI();
                }
                else
                {
                    throw new System.Exception("Failed to input this code!");
                }
            }
            else
            {
                throw new System.Exception("Failed to input this code!");
            }
        }
        catch (System.Exception e)
        {
            e.ShowException();
        }
    }

    private async UniTask ProcessClaim(QuestRecordData data)
    {
        // Only Complete quests are claimed; other statuses run the go-to action registered in
        // QuestHelper.DicDailyGoto for the quest type.
        if (data.Status != QuestStatus.Complete)
        {
            // Enum.Parse throws unless Type matches a DailyQuestType name, so this one id is
            // rewritten to the Energy name first.
            if (data.Type == "Q01_002") //Quest Energy
            {
                data.Type = DailyQuestType.Energy.ToString();
            }
            QuestHelper.DicDailyGoto[Enum.Parse<DailyQuestType>(data.Type)].Invoke();
            return;
        }
        
        try
        {
            this.ShowApiLoadingScreen();

            var giftCodeData = await APIGame.ClaimReferralQuest(data.QuestID);
            
            // The loading screen is hidden before the popup opens; the catch hides it as well if
            // the claim throws.
            this.HideApiLoadingScreen();
            
            List<KeyValuePair<int, int>> listResourceReceive = new List<KeyValuePair<int, int>>();
            List<KeyValuePair<int, int>> listEquipmentReceive = new List<KeyValuePair<int, int>>();
            List<int> listCharacterReceive = new List<int>();
            
            // Each gift goes to exactly one list. Character ids are checked first and keep only
            // itemId; equipment ids keep itemId and amount; everything else is a resource with
            // itemId and amount.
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

            // The list is reset and refetched so the claimed quest's new status reaches
            // UpdateList, and ReloadScroll then redraws the rows.
            ListData = new List<QuestRecordData>();
            await VmListReferralQuest.Fetch();
            
            ReloadScroll();
        }
        catch (System.Exception e)
        {
            this.HideApiLoadingScreen();
            e.ShowException();
        }
    }

    public void OnClickGuide()
    {
    }
}
