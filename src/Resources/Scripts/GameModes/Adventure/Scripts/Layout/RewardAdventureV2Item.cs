/*
 * A reward scroller cell that shows an equipment reward or an item reward, plus a claimed state.
 * Each tuple is an id and a second value, and an id of -1 marks that half as unused, so only the
 * other half is passed to the reward cell.
 */
using CombatSystem.Content;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;
using Hero;
using Item;
using Pet;
using FancyScrollView;
using Reward;

public class RewardAdventureV2Item: FancyScrollView.FancyScrollRectCell<RewardAdventureItemData, RewardAdventureContext>
{
    public RewardCell rewardCell;

    public override void UpdateContent(RewardAdventureItemData itemData)
    {
        if (itemData.equips.Item1 != -1)
        {
            rewardCell.InitEquip(itemData.equips.Item1, itemData.equips.Item2);
        }

        if (itemData.items.Item1 != -1)
        {
            rewardCell.InitGameItem(itemData.items.Item1, itemData.items.Item2);
        }

        rewardCell.SetClaim(itemData.isClaim);
    }
}

public class RewardAdventureItemData
{
    public (int,int) equips;
    public (int, int) items;
    public bool isClaim;
}
