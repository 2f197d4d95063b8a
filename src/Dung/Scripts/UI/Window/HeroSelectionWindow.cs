/*
 * A main-menu window that shows one hero and can make it the selected hero. When its properties
 * are set, it falls back to the currently selected hero, subscribes to that hero's property
 * changes and builds the tab toggles, each of which opens a matching sheet. A hero change redraws
 * the character and the general info panel, and an equipment rarity upgrade event reloads that
 * item in the panel. The change-hero button posts the selection and then records the hero's weapon
 * and character id locally.
 */
using Cysharp.Threading.Tasks;
using DBM;
using deVoid.UIFramework;
using Doozy.Runtime.Signals;
using Lean.Gui;
using TMPro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HeroSelectionWindow : BaseMainMenuWindow<HeroSelectionWindowProperties>
{
    [Header("Components")]
    [SerializeField]
    Image imgBackground;
    [SerializeField]
    PanelHeroGeneralInfo panelHeroGeneralInfo;
    [SerializeField]
    SheetUIContainer sheetContainer;
    [SerializeField]
    CharVisualComponent charVisual;
    [SerializeField]
    LeanButton btnChangeHero;
    [SerializeField]
    Transform posShowEquipInfoInventory;
    [SerializeField]
    Transform posShowEquipInfoAtEquipSlot;
    [SerializeField]
    Sprite[] arrSprBg;
    [SerializeField]
    List<LeanToggle> listToggleTab;

    /// <summary>
    /// Index 1 is the inventory tab and index 2 the upgrade tab, matching OnChangeTab;
    /// listToggleTab needs at least three entries.
    /// </summary>
    public Transform PosToggleInventory => listToggleTab != null && listToggleTab[1] != null ? listToggleTab[1].transform : null;
    public Transform PosToggleUpgradeHero => listToggleTab != null && listToggleTab[2] != null ? listToggleTab[2].transform : null;

    protected override void AddListeners()
    {
        base.AddListeners();

        // Paired with the removal in RemoveListeners, so fuse events reach the window only between
        // those calls.
        APIEventManager.Dispatcher.RegisterListener(EventID.SuccessUpgradeRarityEquipment, OnSuccessFuseEquipment);

        btnChangeHero.OnClick.RemoveAllListeners();
        btnChangeHero.OnClick.AddListener(OnChangeHero);
    }

    protected override void RemoveListeners()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.SuccessUpgradeRarityEquipment, OnSuccessFuseEquipment);
        base.RemoveListeners();
    }

    private void Start()
    {
        panelHeroGeneralInfo.InitPosSeeEquipInfo(posShowEquipInfoAtEquipSlot.position);
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();

        // With no hero passed in, the window shows the currently selected hero.
        if (Properties.vmHeroInfo == null)
            Properties.vmHeroInfo = APIManager.Data.VmListHero.SelectedHero;

        // Unsubscribed in UI_Close, which keeps a closed window from redrawing.
        Properties.vmHeroInfo.PropertyChanged += OnHeroInfoPropertyChanged;

        // The value is true when the ids match, and the negated value is passed on, so the button
        // is usable only for a hero other than the selected one.
        bool isNotSelected = APIManager.Data.VmListHero.SelectedHero.HeroData.id == Properties.vmHeroInfo.HeroData.id;
        // Test heroes never get a change button.
        btnChangeHero.gameObject.SetActive(!Properties.vmHeroInfo.HeroData.isTestHero);
        TurnOnBtnChangeHero(!isNotSelected);
        Init();
    }

    public override void UI_Close()
    {
        Properties.vmHeroInfo.PropertyChanged -= OnHeroInfoPropertyChanged;

        var toggleSelected = listToggleTab.FindIndex(x => x.On);
        listToggleTab[toggleSelected].TurnOff();
        base.UI_Close();
    }

    void OnHeroInfoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) //Mặc định là chỉ 1 prop trong info data được thay đổi
    {
        UpdateUI();
    }

    void Init()
    {
        // All tabs start off and get listeners before one is turned on, so OnChangeTab runs for
        // the initial tab.
        foreach (var t in listToggleTab)
        {
            t.TurnOff();
            t.OnOn.RemoveAllListeners();
            t.OnOn.AddListener(OnChangeTab);
        }

        UpdateUI();

        panelHeroGeneralInfo.Open();

        if (Properties.initTab.HasValue)
            listToggleTab[Properties.initTab.Value].TurnOn();
        else
            listToggleTab[0].TurnOn();

        LoadBackground();
    }

    void LoadBackground()
    {
        // Non-NFT heroes use the first background and NFT heroes the last (arrSprBg[^1]); with one
        // sprite, both use the same one.
        imgBackground.sprite = !Properties.vmHeroInfo.CharacterData.IsNft ? arrSprBg[0] : arrSprBg[^1];
    }

    void UpdateUI()
    {
        // The character visual loads in the background; UpdateUI does not wait for it.
        charVisual.ShowCharacter(Properties.vmHeroInfo.HeroData.ingame_id, Properties.vmHeroInfo.HeroData.equipped).Forget();
        panelHeroGeneralInfo.Setup(new() { heroData = Properties.vmHeroInfo.HeroData });
    }

    void TurnOnBtnChangeHero(bool isNotSelected)
    {
        btnChangeHero.interactable = isNotSelected;
        // The disabled state swaps in the disable material, while null restores the graphic's
        // default.
        btnChangeHero.targetGraphic.material = isNotSelected ? null : DBM.Config.visualConfig.materialConfig.matDisableObject;
        btnChangeHero.GetComponentInChildren<TMP_Text>().text = isNotSelected ? "Change Hero" : "Selected";
    }

    void OnChangeTab()
    {
        // 1 opens inventory, 2 upgrade and 3 skills; any other index, 0 included, opens the info
        // sheet.
        int valueChoosed = listToggleTab.FindIndex(x => x.On);
        switch (valueChoosed)
        {
            case 1:
                var sheetInventory = sheetContainer.Open<HeroInventorySheet>();
                sheetInventory.Setup(Properties.vmHeroInfo);
                // Item clicks in the inventory open the equipment info panel at the inventory
                // anchor, the same as ShowEquipInfo.
                sheetInventory.OnSeeInfoItem = (data) => { PanelM.Open<EquipInfoInHeroPanel>().Setup(new() { panelPosition = posShowEquipInfoInventory.position, vmHeroInfo = Properties.vmHeroInfo, equipSavedData = data }); };
                break;
            case 2:
                var sheetUpgrade = sheetContainer.Open<HeroUpgradeSheet>();
                sheetUpgrade.Setup(Properties.vmHeroInfo);
                break;
            case 3:
                var skillSheet = sheetContainer.Open<HeroSkillSheet>();
                skillSheet.Setup(Properties.vmHeroInfo);
                break;
            default:
                var sheetInfo = sheetContainer.Open<HeroInfoSheet>();
                sheetInfo.Setup(Properties.vmHeroInfo);
                break;
        }
    }

    private void OnSuccessFuseEquipment(object obj)
    {
        // The event payload is cast to EquipmentDataModel and throws if it is another type.
        EquipmentDataModel mDataModel = (EquipmentDataModel)obj;
        panelHeroGeneralInfo.ReloadEquip(mDataModel);
    }

    void ShowEquipInfo(EquipmentDataModel data)
    {
        PanelM.Open<EquipInfoInHeroPanel>().Setup(new() { panelPosition = posShowEquipInfoInventory.position, vmHeroInfo = Properties.vmHeroInfo, equipSavedData = data });
    }

    async void OnChangeHero()
    {
        try
        {
            // The loading screen is hidden on both the success and the failure path.
            UIPetopiaExtionsion.ShowApiLoadingScreen(this, true, "");

            // Local state changes only after the post succeeds; an exception jumps to the catch,
            // so nothing is saved.
            await Properties.vmHeroInfo.PostSelectThisHero();

            APIManager.Data.VmListHero.SelectedHero = Properties.vmHeroInfo;

            //-- Lưu lại Equip Weapon
            {
                ScriptableUserEquipInventory equipInventory = UserInventoryManager.Instance.EquipInventoryData;
                EquipmentDataModel equipWeapon = equipInventory.GetWeaponEquip(Properties.vmHeroInfo.HeroData);
                // Records the weapon this hero has equipped as the current weapon id.
                equipInventory.SetIdWeapon(equipWeapon);
            }

            //Lưu character id
            {
                ScriptableUserData userData = UserInventoryManager.Instance.UserData;
                userData.SavedData.characterChooseID = Properties.vmHeroInfo.HeroData.ingame_id;
                // Persists the hero's ingame_id as the chosen character.
                userData.SaveData();
            }

            // This hero is now selected, so the button turns disabled and reads "Selected".
            TurnOnBtnChangeHero(false);

            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (Exception ex)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, ex);
        }
    }
}
