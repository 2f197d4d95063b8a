/*
 * Shows the guild-reward version of an event leaderboard reward popup, working only through the
 * assigned Delegate, which must be set before OnSetProperties runs. Setting properties hides the
 * guild avatar and the pagination, swaps in a mode icon and a content prefab from Resources,
 * passes the event data to the spawned leaderboard part, and starts a background load of the
 * player's own rank. That load finds the player in the event leaderboard and, if present, renders
 * a fixed 3D character and the rewards for that rank, and caches the reward entry. Claiming waits
 * for the delegate's claim effect, posts the claim, and opens a reward-collected popup built from
 * the cached or rank-derived entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class MonsterDefeatEventGuildLeaderboardRewardPopupController : IEventLeaderboardRewardPopupController
{
    #region Variables

    private const string CONTENT_OBJECT_PATH = "UI/Other/EventMonsterDefeat/MonsterDefeatPersonalScrollViewHolder";
    private const string MODE_ICON_OBJECT_PATH = "UI/Other/EventMonsterDefeat/MonsterDefeat_Mode_Icon";

    /// <summary>
    /// Page values are only passed to the delegate's pagination, which is hidden right after;
    /// changing currentPage reloads nothing.
    /// </summary>
    private int pageCount = 5;
    private int currentPage = 1;
    private MonsterDefeatPersonalLeaderboardPart leaderboardPart;

    #endregion

    /// <inheritdoc />
    public ILeaderboardRewardPopupDelegate Delegate { get; set; }

    private MonsterDefeatEventGuildLeaderboardRewardPopupProperties properties;
    private MonsterItemRewardData _rewardData;

    /// <inheritdoc />
    public void OnChangePagination(int page)
    {
        currentPage = page;
    }

    private CancellationTokenSource claimRewardToken;

    /// <inheritdoc />
    public void OnClaimAction()
    {
        // The claim request starts only from the effect's completion callback, so the server call
        // waits until the claim effect has played.
        Delegate.PlayEffectClaim(() => { ProcessClaim().Forget(); });
    }

    /// <inheritdoc />
    public void OnSetProperties(IEventLeaderboardRewardPopupPropertyData property)
    {
        // The cast throws InvalidCastException if a different property type is passed, before any
        // UI is touched.
        properties = (MonsterDefeatEventGuildLeaderboardRewardPopupProperties)property;
        
        Delegate.ActiveGuildAvatarRenderer(false);
        Delegate.SetPagination(currentPage, pageCount);
        Delegate.ActivePagination(false);
        
        CreateIconContent();
        // CreateContent assigns leaderboardPart, so it must run before OpenWithParam below; a
        // missing prefab throws here and stops the rest of the setup.
        CreateContent();
        
        // Not awaited, so OpenWithParam runs without waiting for the leaderboard request, and
        // _rewardData can still be null when a claim starts.
        LoadData().Forget();
        leaderboardPart.OpenWithParam(properties.data);
    }

    private async UniTask LoadData()
    {
        var api = API.APIGame;
        var myInfo = APIManager.Data.VmMyInfo.MyInfo;
        var data = properties.data;
        //get your ranking 
        var leaderboardModel = await APIGame.ListLeaderboardBasedEvent(data.EventID);
        int totalLeaderboard = leaderboardModel.leaderboard.Count;
        // get info 
        var rank = leaderboardModel.leaderboard.Find(x => x.user_id.Equals(myInfo.id));
        Delegate.ActiveCharacterRenderer(rank != null);
        if (rank != null)
        {
            // get visual
            var rankInex = rank.rank - 1;
            // Ranks are 1-based and rewards is 0-based: rank 1 reads rewards[0], rank 3 reads
            // rewards[2]; the rewards list needs at least rank entries.
            _rewardData = data.rewards[rankInex];
            var items = new List<RankingRewardItemModel>();
            // The shown list is item rewards first, then equipment rewards, then one guild trophy
            // entry with no rarity set.
            items = _rewardData.ItemRewards.Select(x => new RankingRewardItemModel() {rarity = x.ItemRarity, itemCount = x.ItemValue, itemId = x.ItemID.ToString()}).ToList();
            for (int i = 0; i < _rewardData.EquipmentRewards.Count; i++)
            {
                ItemRewardData _reward = _rewardData.EquipmentRewards[i];
                RankingRewardItemModel item = new RankingRewardItemModel();
                item.itemId = _reward.ItemID.ToString();
                item.rarity = _reward.ItemRarity;
                item.itemCount = _reward.ItemValue;
                items.Add(item);
            }

            items.Add(new RankingRewardItemModel()
            {
                itemCount = _rewardData.GuildTrophies, //Guild trophies
                itemId = "402002", //guild trophies id
            });
            //set visual
            int monsterGraphicsId = 103001;
            // The character id and its equipment entry are fixed values and do not depend on the
            // player's rank.
            var heroEquipmentData = new List<CharVisualComponent.ShowHeroEquipmentData>()
            {
                new CharVisualComponent.ShowHeroEquipmentData()
                {
                    ingame_id = 201006,
                    rarity = 3
                }
            };
            Delegate.RenderCharacter3D(monsterGraphicsId, heroEquipmentData);
            Delegate.ShowCurrentRewardedItem(items);
            Delegate.SetRankComponent(rank.rank);
            Delegate.SetTextCurrentTargetName(myInfo.Name);
        }
    }

    /// <inheritdoc />
    public void OnWindowClose()
    { 
    }

    #region Private function

    private void CreateIconContent()
    {
        var mode_icon_prefab = Resources.Load<GameObject>(MODE_ICON_OBJECT_PATH);
        if (mode_icon_prefab == null)
        {
            throw new Exception($"Cannot find prefab for path {MODE_ICON_OBJECT_PATH}");
        }

        // The spawned icon instance is discarded; only the replacement matters.
        Delegate.ReplaceTitleIconObject(mode_icon_prefab, out _);
    }

    private void CreateContent()
    {
        var content_prefab = Resources.Load<GameObject>(CONTENT_OBJECT_PATH);
        if (content_prefab == null)
        {
            throw new Exception($"Cannot find prefab for path {CONTENT_OBJECT_PATH}");
        }

        Delegate.ReplaceContentObject(content_prefab, out var obj_content);
        if (obj_content == null)
        {
            throw new Exception("Spawned content object is null");
        }

        // GetComponent returns null if the prefab lacks the component, which makes the later
        // OpenWithParam call throw.
        leaderboardPart = obj_content.GetComponent<MonsterDefeatPersonalLeaderboardPart>();
    }

    private async UniTask ProcessClaim()
    {
        this.ShowApiLoadingScreen(true);

        try
        {
            var rank = await APIGame.PostClaimEventReward(properties.data.EventID);
            if (rank != null)
            {
                // Keeps the entry cached by LoadData; if that load had not finished or found no
                // rank, it uses the rank returned by the claim, so rank 2 gives rewards[1].
                _rewardData ??= this.properties.data.rewards[rank.rank - 1];
                //show UI
                List<KeyValuePair<int, int>> listReward = new List<KeyValuePair<int, int>>();
                for (int i = 0; i < _rewardData.ItemRewards.Count; i++)
                {
                    var iNav = _rewardData.ItemRewards[i];
                    listReward.Add(new KeyValuePair<int, int>(iNav.ItemID, iNav.ItemValue));
                }

                List<KeyValuePair<int, int>> listEquipReward = new List<KeyValuePair<int, int>>();
                for (int i = 0; i < _rewardData.EquipmentRewards.Count; i++)
                {
                    var iNav = _rewardData.EquipmentRewards[i];
                    listEquipReward.Add(new KeyValuePair<int, int>(iNav.ItemID, iNav.ItemRarity));
                }

                var listRemainEquipments = new List<int>();
                var properties = new RewardCollectedPopupProperties(listReward, listEquipReward, listRemainEquipments);
                properties.SetTroph(_rewardData.GuildTrophies);
                // On success the delegate hears that the claim is done only when the reward popup
                // closes; the list refresh is not awaited.
                properties.OnClose = () =>
                {
                    //this reload data include guild trophies
                    APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat.Fetch().Forget();
                    Delegate.OnClaimRewardDone();
                };
                this.HideApiLoadingScreen();
                APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup
                    , properties));
            }
            else
            {
                this.HideApiLoadingScreen();
                Delegate.OnClaimRewardDone();
            }
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            // The refetch is awaited before the confirm message appears.
            if (e.GetMessageException().Contains("Can not claim reward"))
            {
                await APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat.Fetch();
                this.ShowConfirm("You cannot claim rewards if no monsters are defeated!");
            }

            // The delegate is notified on the failure path too, before the exception is rethrown.
            Delegate.OnClaimRewardDone();
            throw e;
        }
    }
    #endregion
}
