/*
 * Builds one day's row in the daily-reward list from a DayRewardData. Init clones the reward cell
 * template under the container once for each parsed hero, equipment and item entry and records
 * those rewards in the public lists. It then calls UpdateState to choose which buttons show. A
 * claim press is passed through OnClaimClick with this row, so the owner can call the server and
 * later pass refreshed data back into UpdateState. The stored reward lists let the owner report
 * what was granted after a claim.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class DailyRewardItem : MonoBehaviour
{
    /// <summary>
    /// Template cell that is cloned for every reward; only the active clones show rewards.
    /// </summary>
    [SerializeField] private RewardCell reward;
    [SerializeField] private Transform rewardContainer;
    [SerializeField] private Button btnClaim;
    [SerializeField] private Button btnClaimed;
    [SerializeField] private Button btnNotAvailable;
    [SerializeField] private TMP_Text txtDay;

    public int Day { get; set; }
    public int ToDay { get; set; }
    public DayRewardData DayRewardData { get; set; }
    /// <summary>
    /// Pairs of item id and amount, in the order of item_ids.
    /// </summary>
    public List<KeyValuePair<int, int>> ItemReward { get; set; } = new List<KeyValuePair<int, int>>();
    /// <summary>
    /// Pairs of equipment id and rarity, in the order of equipment_ids.
    /// </summary>
    public List<KeyValuePair<int, int>> EquipReward { get; set; } = new List<KeyValuePair<int, int>>();
    public List<int> HeroReward { get; set; } = new List<int>();
    public List<RewardCell> RewardCells { get; set; } = new List<RewardCell>();

    /// <summary>
    /// Raised with this row as the argument; the panel subscribes after calling Init.
    /// </summary>
    public UnityEvent<DailyRewardItem> OnClaimClick;
    
    private void Awake()
    {
        btnClaim.onClick.AddListener(ClaimClick);
    }

    private void OnDestroy()
    {
        btnClaim.onClick.RemoveAllListeners();
        OnClaimClick.RemoveAllListeners();
    }

    public void Init(DayRewardData dayReward)
    {
        this.DayRewardData = dayReward;
        txtDay.text = dayReward.day.ToString();
        ItemReward.Clear();
        EquipReward.Clear();
        HeroReward.Clear();
        RewardCells.Clear();

        // A hero_id that does not parse as an integer, including null or empty, adds no hero cell.
        if (int.TryParse(dayReward.hero_id, out var heroId))
        {
            var temp = Instantiate(this.reward, rewardContainer);
            temp.InitHero(heroId);
            temp.gameObject.SetActive(true);
            HeroReward.Add(heroId);
            RewardCells.Add(temp);
        }

        var equipIds = dayReward.equipment_ids;
        var equipRarities = dayReward.equipment_rarities;
        // Ids and rarities are paired by index, so a length mismatch skips every equipment reward,
        // while ids that fail to parse are skipped one at a time. For example, ids ["3","x"] with
        // rarities [2,4] give one cell, (3,2).
        if (equipIds.Count == equipRarities.Count)
        {
            for (int i = 0; i < equipIds.Count; i++)
            {
                var id = equipIds[i];
                var rarity = equipRarities[i];
                if (int.TryParse(id, out var equipId))
                {
                    var temp = Instantiate(this.reward, rewardContainer);
                    temp.InitEquip(equipId, rarity);
                    temp.gameObject.SetActive(true);
                    EquipReward.Add(new KeyValuePair<int, int>(equipId, rarity));
                    RewardCells.Add(temp);
                }
            }
        }

        var itemIds = dayReward.item_ids;
        var itemValues = dayReward.item_values;
        // Items use the same index pairing: if the counts differ, every item is skipped, and each
        // value is stored as the amount shown on its cell.
        if (itemIds.Count == itemValues.Count)
        {
            for (int i = 0; i < itemIds.Count; i++)
            {
                var id = itemIds[i];
                var value = itemValues[i];
                if (int.TryParse(id, out var itemId))
                {
                    var temp = Instantiate(this.reward, rewardContainer);
                    temp.InitGameItem(itemId, value);
                    temp.gameObject.SetActive(true);
                    ItemReward.Add(new KeyValuePair<int, int>(itemId, value));
                    RewardCells.Add(temp);
                }
            }
        }

        UpdateState(dayReward);
    }

    public void UpdateState(DayRewardData dayReward)
    {
        this.DayRewardData = dayReward;
        // With null data, the buttons and cells keep their last state and Day is not updated.
        if (this.DayRewardData == null) return;

        Day = this.DayRewardData.day;
        var notReceived = dayReward.claimed;
        var hasClaim = dayReward.can_claim;
        // Not Available shows only when the day is neither claimed nor claimable. For example,
        // claimed=false and can_claim=false shows just that button, and claimed=true shows
        // Claimed.
        var notAvailable = !dayReward.claimed && !dayReward.can_claim;
        btnClaim.gameObject.SetActive(hasClaim);
        btnClaimed.gameObject.SetActive(notReceived);
        btnNotAvailable.gameObject.SetActive(notAvailable);

        // Every cell's claimed mark follows the day's claimed flag.
        foreach (var cell in RewardCells)
        {
            cell.SetClaim(notReceived);
        }
    }

    private void ClaimClick()
    {
        OnClaimClick?.Invoke(this);
    }
}
