/*
 * Renders one quest row in the scroll list. UpdateContent writes the title, the progress text and
 * fill bar, and the reward icon with its rarity background. It also styles the button according to
 * quest status. A button press raises the shared context event with this cell's index, and
 * QuestScrollView exposes that event to its subscribers.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using FancyScrollView;
using FrameWork;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestRecordItem : FancyScrollRectCell<IQuestItemData, QuestContext>
{
    [SerializeField] private string processFormat = "{0}/{1}";

    [SerializeField] private TMP_Text textTitle;
    [SerializeField] private TMP_Text textProcess;

    [SerializeField] protected UltimateButton button;

    [SerializeField] private Image imageProcessBar;
    [SerializeField] private RewardItem item;

    private void Awake()
    {
        button.onClick.AddListener(OnButtonClick);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnButtonClick);
    }

    protected virtual void OnButtonClick()
    {
        Context.OnCellClicked?.Invoke(Index);
    }

    public override void UpdateContent(IQuestItemData itemData)
    {
        textTitle.text = itemData.Name;
        textProcess.text = string.Format(processFormat, itemData.Process, itemData.HardPoint);
        // The fill is Process over HardPoint; for example, 3 of 4 fills 0.75. The float cast keeps
        // the division from truncating to 0.
        imageProcessBar.fillAmount = (float)itemData.Process / itemData.HardPoint;
        SetRewardItem(itemData.RewardItem, itemData.RewardItemCount, IsRewardClaimed(itemData));
        SetButtonReward(itemData.Status);
    }

    protected bool IsRewardClaimed(IQuestItemData itemData)
    {
        return itemData.Status == QuestStatus.RewardClaimed;
    }

    protected void SetRewardItem(int rewardItem, int rewardItemCount, bool isClaim = false)
    {
        var rarityService = ServiceManager.Instance.GetService<IRarityService>();
        var gameItem = ContentManager.Instance.GetGameItem(rewardItem);
        var rarityData = rarityService.GetRarityData((int)gameItem.Rarity);
        // If the item's rarity has no rarity data, an empty background path is passed.
        var rarityBg = rarityData != null ? rarityData.EquipIconPath : string.Empty;

        item.SetData(gameItem.IconPath, rarityBg, rewardItemCount, isClaim);
    }

    protected void SetButtonReward(QuestStatus status)
    {
        // Any status other than these three leaves the button's previous state and text.
        switch (status)
        {
            case QuestStatus.Opened:
                button.SetState(UltimateButton.State.green);
                button.SetText("Go To");
                break;
            case QuestStatus.Complete:
                button.SetState(UltimateButton.State.yellow);
                button.SetText("Claim");
                break;
            case QuestStatus.RewardClaimed:
                button.SetState(UltimateButton.State.grey, false);
                button.SetText("Claimed");
                break;
        }
    }
}
