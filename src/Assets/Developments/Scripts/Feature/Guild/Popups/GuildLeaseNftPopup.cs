/*
 * Popup for leasing a hero NFT to a guild. The hero slot's select action loads the lease list into
 * the hero picker, shows the picker and refreshes it. The picker's selection is routed back
 * through OnHeroSelected. The close and lease buttons are wired in AddListeners and unwired in
 * RemoveListeners.
 */
using System;
using DG.Tweening;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GuildLeaseNftPopupProperties : WindowProperties
{
    
}

public class GuildLeaseNftPopup : AWindowController<GuildLeaseNftPopupProperties>
{
    [SerializeField] private Button buttonClose;

    [SerializeField] private TMP_Text textHeroLevel;
    [SerializeField] private string heroLevelFormat = "Lv.{0}";
    [SerializeField] private GuildRentNftViewItem heroRentItem;

    [SerializeField] private TMP_InputField inputDays;
    [SerializeField] private TMP_Dropdown dropdownDayOptions;
    [SerializeField] private TMP_InputField inputCost;
    [SerializeField] private TMP_Text textOwnerPolicy;
    [SerializeField] private TMP_Text textGuildPolicy;
    
    [SerializeField] private Button buttonLeaseNft;
    [SerializeField] private SelectHeroToLeaseComponent selectHeroToLeaseComponent;

    protected override void AddListeners()
    {
        base.AddListeners();
        buttonClose.onClick.AddListener(OnCloseClicked);
        buttonLeaseNft.onClick.AddListener(OnLeaseNftClicked);

        // These delegate fields are assigned rather than added to, so repeated AddListeners calls
        // replace the handlers instead of stacking them.
        heroRentItem.onSelect = OnStartSelectHero;

        selectHeroToLeaseComponent.onLeaseHeroSelected = OnHeroSelected;
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonClose.onClick.RemoveListener(OnCloseClicked);
        buttonLeaseNft.onClick.RemoveListener(OnLeaseNftClicked);
    }

    private void OnCloseClicked()
    {
        UI_Close();
    }

    private void OnLeaseNftClicked()
    {
        
    }

    private async void OnHeroSelected(int obj)
    {
        
    }
    
    private async void OnStartSelectHero(int obj)
    {
        var userId = "";
        var guildId = "";
        // The list is loaded before the picker is shown so that its refresh has data. RefreshView
        // itself waits for the picker to become active.
        await selectHeroToLeaseComponent.InitLeaseHeroList(userId, guildId);
        selectHeroToLeaseComponent.Show();
        selectHeroToLeaseComponent.RefreshView();
    }
}
