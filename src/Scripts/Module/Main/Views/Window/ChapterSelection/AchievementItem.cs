/*
 * Displays one achievement as a recycled scroll-list cell: its description, progress text and fill
 * bar, reward icon, and exactly one of the claim, claimed or goto buttons. Claim and goto clicks
 * are not handled here; they are forwarded through the context shared by all cells to listeners
 * the scroller's owner registered. UpdateContent must run before GetRewards or ClaimRewardSuccess,
 * since both read the Data and DataModel it assigns.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using FancyScrollView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : FancyScrollRectCell<AchievementItemData, AchievementContext>
{
    [SerializeField]
    TMP_Text txtName;

    [SerializeField]
    TMP_Text txtProcess;

    [SerializeField]
    Image imgProcessBar;

    [SerializeField]
    RewardItem item;

    [SerializeField]
    private Button btnClaim;

    [SerializeField]
    private Button btnClaimed;

    [SerializeField]
    private Button btnGoto;

    /// <summary>
    /// Both properties are replaced on every UpdateContent, because the list reuses one cell for
    /// different items as it scrolls.
    /// </summary>
    public AchievementDataModel DataModel { get; set; }
    public IAchivementData Data { get; set; }

    void Awake()
    {
        // Only claim and goto forward clicks; btnClaimed gets no listener.
        btnClaim.onClick.AddListener(ClaimClick);
        btnGoto.onClick.AddListener(GotoClick);
    }

    void OnDestroy()
    {
        btnClaim.onClick.RemoveAllListeners();
        btnGoto.onClick.RemoveAllListeners();
    }

    void ClaimClick()
    {
        // Passing this lets one shared handler read which cell's Data and DataModel were clicked.
        Context.OnClaimClick?.Invoke(this);
    }

    void GotoClick()
    {
        Context.OnGotoClick?.Invoke(this);
    }

    public override void UpdateContent(AchievementItemData itemData)
    {
        this.Data = itemData.AchivementData;
        this.DataModel = itemData.DataModel;

        txtName.text = this.Data.Description;
        // For example, processed 3 and Process 5 give "3/5" and a fill of 0.6.
        txtProcess.text = $"{this.DataModel.processed}/{this.DataModel.Process}";
        imgProcessBar.fillAmount = (float)this.DataModel.processed / (float)this.DataModel.Process;
        SetItem(this.Data);

        // Below target shows goto; at or over target shows claim until claimed, then claimed.
        var canClaim = this.DataModel.processed >= this.DataModel.Process;
        var isClaimed = this.DataModel.claimed;

        btnClaim.gameObject.SetActive(canClaim && !isClaimed);
        btnClaimed.gameObject.SetActive(canClaim && isClaimed);
        btnGoto.gameObject.SetActive(!canClaim);
    }

    private void SetItem(IAchivementData data)
    {
        var gameItem = ContentManager.Instance.GetGameItem(data.RewardId);
        if (gameItem == null)
        {
            // The reward slot is left as it was, which may still show a previous item's reward.
            return;
        }

        var rarityData = ServiceManager.Instance.GetService<IRarityService>().GetRarityData((int)gameItem.Rarity);
        // With no rarity data, an empty frame path is passed.
        string rarityIconPath = rarityData != null ? rarityData.EquipIconPath : string.Empty;
        string iconPath = gameItem.IconPath;
        item.SetData(iconPath, rarityIconPath, data.RewardAmount, false);
    }

    public RewardCollectedPopupProperties GetRewards()
    {
        // This list stays empty; the reward sits only in the one-entry dictionary keyed by reward
        // id.
        var itemsDict = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, int>>();
        var itemsDictEquipments = new System.Collections.Generic.Dictionary<int, int>();
        itemsDictEquipments.Add(this.Data.RewardId, this.Data.RewardAmount);

        var claimedEquipmentsDict = itemsDict;
        var rewardProp = new RewardCollectedPopupProperties(itemsDictEquipments, claimedEquipmentsDict);
        return rewardProp;
    }

    public void ClaimRewardSuccess()
    {
        // The claim is recorded locally and button state is then taken from the model's can_claim
        // flag.
        this.DataModel.claimed = true;

        var canClaim = this.DataModel.can_claim;
        var isClaimed = this.DataModel.claimed;

        btnClaim.gameObject.SetActive(canClaim && !isClaimed);
        btnClaimed.gameObject.SetActive(canClaim && isClaimed);
        btnGoto.gameObject.SetActive(!canClaim);
    }
}
