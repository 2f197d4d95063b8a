/*
 * Renders one history row. SetData fills the avatar, texts, status sprites and dropdown angle from
 * the model. A button click reports the stored Index through onSelectAction. AnimateCollapseExpand
 * only tweens the dropdown icon, while row size is handled by the scroll view. Quantity text and
 * quantity source are both chosen by the history action string.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildUserHistoryViewItem : MonoBehaviour
{
    private const float EXPAND_COLLAPSE_ANIM_DURATION = 0.2f;
    
    [SerializeField] private Button button;

    [SerializeField] private Image imageStatusBackground;
    [SerializeField] private Sprite[] statusBackgrounds;

    [SerializeField] private TMP_Text textAction;

    [SerializeField] private AvatarComponent avatarComponent;

    [SerializeField] private TMP_Text textGuildName;
    [SerializeField] private TMP_Text textQuantity;
    [SerializeField] private TMP_Text textStatus;

    [SerializeField] private Image imageStatusIcon;
    [SerializeField] private Sprite[] statusIcons;

    [SerializeField] private TMP_Text textHistoryTime;

    [SerializeField] private Transform iconDropdown;
    [SerializeField] private GameObject expandedContent;
    
    public Action<int> onSelectAction;
    public int Index { get; set; }

    private void Awake()
    {
        button.onClick.AddListener(OnClicked);
        // The button starts hidden, so clicks reach onSelectAction only after something shows it
        // again.
        button.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnClicked);
    }

    private void OnClicked()
    {
        onSelectAction?.Invoke(Index);
    }

    public void AnimateCollapseExpand(bool isExpand)
    {
        // Tweens to an absolute angle over the same 0.2 s used by the scroll view's size
        // animation.
        iconDropdown.DORotate(new Vector3(0, 0, isExpand ? 180 : 0), EXPAND_COLLAPSE_ANIM_DURATION);
    }
    
    public void SetData(GuildUserHistoryItemModel model, int index)
    {
        // Stored so a click can report the row index this view was last bound to.
        Index = index;
        avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(model.guildAvatar));
        avatarComponent.ShowFrameLevel(model.guildLevel);
        textAction.text = GetTextAction(model.historyAction);
        textGuildName.text = model.guildName;
        textQuantity.text = GetQuantityText(model);
        textStatus.text = GetStatusText(model.historyStatus);
        // Pads day, month, hour and minute to two digits. Day 5, month 3, hour 9 and minute 7 give
        // "05-03-<year> 09:07".
        textHistoryTime.text =
            $"{model.historyDate.Day.ToString("D2")}-{model.historyDate.Month.ToString("D2")}-{model.historyDate.Year} {model.historyDate.Hour.ToString("D2")}:{model.historyDate.Minute.ToString("D2")}";

        SetBackgroundStatus(model.historyStatus);
        SetIconStatus(model.historyStatus);
        // Sets the angle directly so a recycled row matches its model instead of the previous
        // row's angle.
        iconDropdown.transform.rotation = Quaternion.Euler(0, 0, model.isExpanded ? 180 : 0);
    }

    private string GetQuantityText(GuildUserHistoryItemModel model)
    {
        double quantity = GetUserHistoryQuantity(model);
        switch (model.historyAction)
        {
            case "donate":
                int itemId = GameItemIDHelper.ConvertFromString(model.historyModel.metaData.item_id);
                var item = CombatSystem.Content.ContentManager.Instance.GetGameItem(itemId);
                // Adds "s" only when quantity exceeds 1, so a quantity of 1 shows the bare item
                // name.
                return $"{quantity} {item.Name}{(quantity > 1 ? "s" : "")}";
            case "sell_share":
            case "buy_share":
                return $"{quantity} Fraction{(quantity > 1? "s" : "")}";
            case "user_deal_damage_boss":
                // Casting to long drops any fraction before formatting, so 1500.7 damage is
                // formatted as 1500.
                return $"{Helper.Math.MathHelper.ConvertNumberToText((long)quantity)} Damage{(quantity > 1? "s" : "")}";
            case "create_guild":
                // Creating a guild shows the name from the metadata instead of a number.
                return model.historyModel.metaData.name;
            default:
                return quantity.ToString();
        }
    }

    private double GetUserHistoryQuantity(GuildUserHistoryItemModel model)
    {
        switch (model.historyAction)
        {
            case "user_deal_damage_boss":
                return model.historyModel.metaData.damage;
            case "donate":
                return model.historyModel.metaData.amount;
            case "trophy_event_earned":
                return model.historyModel.metaData.earned_trophies;
            default:
                // All other actions use the model's own quantity, widened from long to double.
                return model.quantity;   
        }
    }

    private string GetTextAction(string action)
    {
        return SdkGuildHelper.GetActionTypeName(action);
    }

    private Sprite GetRowImage(string type)
    {
        switch (type)
        {
            case "buy_share":
                return statusBackgrounds[0];
            case "buy_slot":
                return statusBackgrounds[1];
            default:
                return statusBackgrounds[2];
        }
    }

    private string GetStatusText(HistoryStatus historyStatus)
    {
        switch (historyStatus)
        {
            case HistoryStatus.Success:
                return "Success";
            case HistoryStatus.Waiting:
                return "Waiting";
            default:
                // Any status other than Success or Waiting is shown as "Failed".
                return "Failed";
        }
    }

    private void SetIconStatus(HistoryStatus historyStatus)
    {
        // The enum's numeric value indexes the sprite array, so the array needs an entry for every
        // status value used.
        imageStatusIcon.sprite = statusIcons[(int)historyStatus];
    }

    private void SetBackgroundStatus(HistoryStatus historyStatus)
    {
        // Uses the same status index into statusBackgrounds.
        imageStatusBackground.sprite = statusBackgrounds[(int)historyStatus];
    }
}
