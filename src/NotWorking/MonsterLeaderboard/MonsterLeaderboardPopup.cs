/*
 * Defines the properties and the window for a monster-defeat event leaderboard with a claim
 * button. LoadData builds one row model per leaderboard entry, pairing entry i with rewards[i] and
 * using the player's own avatar and name for their row, then fills the fixed "my rank" views.
 * Outside result mode, a countdown loop shows the remaining time once per second. Claiming posts
 * to the server, switches the window to its result layout and opens a reward-collected popup. The
 * scroller asks GetCellView for rows on demand and reads them from ListData by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using EnhancedUI.EnhancedScroller;
using Lean.Gui;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[System.Serializable]
public class MonsterLeaderboardPopupProperties : WindowProperties
{
    public MonsterDefeatData data;
    /// <summary>
    /// Treated as seconds left: the countdown subtracts one each second.
    /// </summary>
    public float endTime;
    /// <summary>
    /// Chooses which content root is active, and whether the claim button label is set or the
    /// countdown runs.
    /// </summary>
    public bool isResult;
}

public class MonsterLeaderboardPopup : ScrollRowBaseWindow<MonsterDefeatRankingModel, ItemUIMonsterLeaderboard, MonsterLeaderboardPopupProperties>
{
    [SerializeField] private ItemUIMonsterLeaderboard[] arrItemMyRank;
    [SerializeField] private LeanButton btnClaim;
    [SerializeField] private TMP_Text txtTitle;
    [SerializeField] private TMP_Text txtTime;
    [SerializeField] private GameObject objNormalContent;
    [SerializeField] private GameObject objResultContent;
    [SerializeField] private LeaderboardExtraData leaderboardExtraData;

    private CancellationTokenSource claimRewardToken;
    private MonsterDefeatRankingModel _myRanking;

    protected override void Awake()
    {
        base.Awake();
        // Clearing first leaves exactly one claim handler, even if listeners were assigned in the
        // inspector.
        btnClaim.OnClick.RemoveAllListeners();
        btnClaim.OnClick.AddListener(() =>
        {
            ProcessClaim().Forget();
        });
    }

    public override void UI_Close()
    {
        // Setting the time to zero ends the countdown loop at its next check, within about a
        // second.
        _currentTime = 0;
        base.UI_Close();
    }

    protected override async UniTask LoadData()
    {
        ListData = new List<MonsterDefeatRankingModel>();
        var data = MyProperties.data;
        txtTitle.text = data.EventName;
        objNormalContent.SetActive(!MyProperties.isResult);
        objResultContent.SetActive(MyProperties.isResult);
        btnClaim.interactable = !data.claimed;
        if (MyProperties.isResult)
        {
            // The label is read from the button's second child; GetChild throws if there are fewer
            // than two children.
            btnClaim.transform.GetChild(1).GetComponent<TMP_Text>().text = data.claimed ? "Claimed" : "Claim";
        }
        else
        {
            LoadTimeEnd();
        }

        var myInfo = APIManager.Data.VmMyInfo.MyInfo;


        var leaderboardModel = await APIGame.ListLeaderboardBasedEvent(data.EventID);
        int totalLeaderboard = leaderboardModel.leaderboard.Count;
        for (int i = 0; i < totalLeaderboard; i++)
        {
            var iLeaderboard = leaderboardModel.leaderboard[i];
            var userExtraData = iLeaderboard.user.extra_data;
            var userAvatarCode = userExtraData.avatar_code;
            var userName = userExtraData.nickname;
            if (iLeaderboard.user_id.Equals(myInfo.id))
            {
                //set info
                userAvatarCode = myInfo.extra_data.avatar_code;
                userName = myInfo.Name;
            }

            // The reward tier comes from the entry's position in the list, not its rank field, so
            // the third entry gets rewards[2]; rewards must have at least as many entries as the
            // leaderboard.
            var rewardData = data.rewards[i];
            List<ItemRewardData> item = new List<ItemRewardData>();
            // Select plus ToList makes a new list, so adding equipment below leaves
            // rewardData.ItemRewards unchanged.
            item = rewardData.ItemRewards.Select(x => x).ToList();
            for (int j = 0; j < rewardData.EquipmentRewards.Count; j++)
            {
                item.Add(rewardData.EquipmentRewards[j]);
            }

            ListData.Add(new MonsterDefeatRankingModel()
            {
                rank = iLeaderboard.rank,
                userId = iLeaderboard.user_id,
                avatarCode = userAvatarCode,
                nickName = userName,
                listReward = item,
                rewardData = rewardData,
                guildTrophy = rewardData.GuildTrophies,
                killedData = iLeaderboard.extra_data.monster_defeated
            });
        }

        // If the player is not on the leaderboard, _myRanking keeps its earlier value and the
        // my-rank views are not loaded.
        var myRanking = ListData.Find(x => x.userId.Equals(myInfo.id));
        if (myRanking != null)
        {
            _myRanking = myRanking;
            for (int i = 0; i < arrItemMyRank.Length; i++)
            {
                arrItemMyRank[i].LoadData(myRanking).Forget();
            }
        }

        leaderboardExtraData.Init(leaderboardModel);
    }

    float _currentTime;
    IEnumerator _threadCountTime;

    void LoadTimeEnd()
    {
        _currentTime = MyProperties.endTime;
        ProcessCountDown().Forget();
    }

    /// <summary>
    /// Shows the time, then counts down: with endTime 3 it shows 3, 2 and 1 one second apart and
    /// stops at 0 without showing 0.
    /// </summary>
    private async UniTask ProcessCountDown()
    {
        while (_currentTime > 0)
        {
            txtTime.text = PetopiaExtentions.CalculateRefreshTime(_currentTime);
            _currentTime--;
            await UniTask.Delay(1000);
        }
    }

    public override EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Cell views are recycled, so every reuse reloads the row for dataIndex and re-enables the
        // object.
        EnhancedScrollerCellView cellView = scroller.GetCellView(prefabCellView);
        ItemUIMonsterLeaderboard itemUI = cellView.GetComponent<ItemUIMonsterLeaderboard>();
        MonsterDefeatRankingModel data = ListData[dataIndex];
        itemUI.LoadData(data).Forget();
        cellView.gameObject.SetActive(true);
        return cellView;
    }

    private async UniTask ProcessClaim()
    {
        this.ShowApiLoadingScreen(true);
        
        try
        {
            claimRewardToken = new CancellationTokenSource();
            var rank = await APIGame.PostClaimEventReward(MyProperties.data.EventID);
            if (rank != null)
            {
                // The layout switches to claimed before the reward data is read.
                ClaimReward();
                // Uses the reward from the player's own row; if there is none, it uses the claim
                // response rank, so rank 4 reads rewards[3].
                var rewardData = _myRanking?.rewardData ?? MyProperties.data.rewards[rank.rank - 1];
                //show UI
                List<KeyValuePair<int, int>> listReward = new List<KeyValuePair<int, int>>();
                for (int i = 0; i < rewardData.ItemRewards.Count; i++)
                {
                    var iNav = rewardData.ItemRewards[i];
                    listReward.Add(new KeyValuePair<int, int>(iNav.ItemID, iNav.ItemValue));
                }

                List<KeyValuePair<int, int>> listEquipReward = new List<KeyValuePair<int, int>>();
                for (int i = 0; i < rewardData.EquipmentRewards.Count; i++)
                {
                    var iNav = rewardData.EquipmentRewards[i];
                    // Equipment pairs hold item id and rarity, while item pairs above hold item id
                    // and amount.
                    listEquipReward.Add(new KeyValuePair<int, int>(iNav.ItemID, iNav.ItemRarity));
                }

                var listRemainEquipments = new List<int>();
                var properties = new RewardCollectedPopupProperties(listReward, listEquipReward, listRemainEquipments);
                properties.SetTroph(rewardData.GuildTrophies);
                properties.OnClose = () =>
                {
                    //this reload data include guild trophies
                    APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat.Fetch().Forget();
                };
                this.HideApiLoadingScreen();
                APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup
                    , properties));
            }
            else
            {
                this.HideApiLoadingScreen();
            }
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            if (e.GetMessageException().Contains("Can not claim reward"))
            {
                // The message is shown before the refetch, and afterwards the window is switched
                // to its claimed layout anyway.
                this.ShowConfirm("You cannot claim rewards if no monsters are defeated!");
                await APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat.Fetch();
                ClaimReward();
            }

            throw e;
        }
    }

    /// <summary>
    /// Changes only the UI; data.claimed is left untouched, so a later LoadData reads its original
    /// value.
    /// </summary>
    private void ClaimReward()
    {
        objNormalContent.SetActive(false);
        objResultContent.SetActive(true);
        btnClaim.interactable = false;
        if (MyProperties.isResult)
        {
            btnClaim.transform.GetChild(1).GetComponent<TMP_Text>().text = "Claimed";
        }
    }

    public void OnClickCampaignMode()
    {
        this.ShowWindow(UINameType.ChapterSelectionWindow);
    }

    public void OnClickAdventureMode()
    {
        // The adventure window opens only when the unlocked conditions contain 1; otherwise a
        // toast shows for 1.5 seconds and nothing opens.
        bool isUnlock = APIManager.Data.GameViewModel.unlockedDungeonConditions.Contains(1);
        if (!isUnlock)
        {
            ToastNew.Show("Pass jungle dungeon to unlock this feature", 1.5f);
            return;
        }

        this.ShowWindow(UINameType.AdventureWindow);
    }
}
