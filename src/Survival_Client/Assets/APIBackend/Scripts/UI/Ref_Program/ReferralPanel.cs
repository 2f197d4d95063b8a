/*
 * Shows the player's own referral side: their referral code, the list of players they referred,
 * their referral profit and the milestone reward bar. LoadData fetches the code and the children
 * list from SdkGuildHelper, binds the milestone update to the shared referral-quest view model,
 * then fetches it; Close unbinds. The milestone bar gets only the quests of type "Referral", which
 * are the ones InviteReferralPanel leaves out.
 */
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using Lean.Gui;
using Mirai;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReferralPanel : ScrollRowBasePanel<ReferralChildrenData, ItemUIRowReferral>
{
    [SerializeField] private TMP_Text txtReferralCode;
    [SerializeField] private TMP_Text txtProfitPoint;
    
    [SerializeField] private ItemUIReferralMilestone itemMilestoneReward;

    private ViewModelFetch<List<ReferralQuestModel>> VmListReferralQuest => APIManager.Data.VmListReferralQuest; 
    
    protected override async UniTask LoadData()
    {
        var codeData = await SdkGuildHelper.GetReferralCode();
        txtReferralCode.text = codeData.referralCode;
        
        var listReferral = await SdkGuildHelper.GetReferralChildrenList();
        
        // The fetched list replaces ListData directly, and GetCellView indexes into it.
        ListData = listReferral;

        VmListReferralQuest.Bind(this, nameof(VmListReferralQuest.Value), UpdateRewardReferral);
        
        double cacheAmount = GuildTech.ReferralProfit;
        var convertedAmount = SdkGuildHelper.GetPriceString(cacheAmount, 9);
        txtProfitPoint.text = convertedAmount;

        await VmListReferralQuest.Fetch();

        // This is also called directly after the fetch, so the bar is drawn from the fetched list.
        UpdateRewardReferral();
    }

    public override void Close()
    {
        VmListReferralQuest.UnBind(this);
        
        base.Close();
    }

    public override EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        EnhancedScrollerCellView cellView = scroller.GetCellView(prefabCellView);
        ItemUIRowReferral itemRow = cellView.GetComponent<ItemUIRowReferral>();
        
        var data = ListData[dataIndex];
        
        itemRow.LoadData(data);
        
        cellView.gameObject.SetActive(true);

        return cellView;
    }
    
    public void OnClickCopyCode()
    {
        // This copies the code text shown on screen, so it relies on LoadData having filled it.
        txtReferralCode.text.CopyToClipboard();
        ToastNew.Show($"Copy code {txtReferralCode.text}");
    }

    public void OnClickInvite()
    {
        // The share link is built from the displayed code and passed to NativeShare as both text
        // and URL, with the app's product name as the title; Clear runs after Share.
        var referralLink = APIGame.GetUriReferralLink(txtReferralCode.text);
        
        NativeShare share = new NativeShare();
        share.SetTitle(Application.productName);
        share.SetText(referralLink);
        share.SetUrl(referralLink);
        share.Share();
        share.Clear();
    }

    public void OnClickGuideReward()
    {
        ToastNew.ShowToastComingSoon();
    }

    public void OnClickGuideProfit()
    {
        ToastNew.ShowToastComingSoon();
    }

    private void UpdateRewardReferral()
    {
        var listReferRewards = VmListReferralQuest.Value.Where(x => x.type.Equals("Referral")).Select(x => x).ToList();
        itemMilestoneReward.LoadData(listReferRewards);
    }
}
