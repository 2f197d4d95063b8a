/*
 * Runs the equipment fusion screen, where one item plus two identical copies are turned into a
 * single item of the next rarity. Setup reads the chosen item and its config, builds a preview
 * copy one rarity higher, and fills several parts of the screen: the material slots, a sorted grid
 * of eligible copies, the before/after stat rows and the max-level display. Clicking grid cells
 * selects up to two copies, and that count controls how many sub-material slots look filled and
 * whether the preview and fuse button are greyed. Fusing posts the item and the two chosen ids,
 * then shows the returned item in RewardFusePanel. Closing that panel dispatches a success event
 * and closes this one. Setup must run before any cell click, because CellClick and IsFuseMaterial
 * read _equipmentData.
 */
using CombatSystem.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Lean.Gui;
using UnityEngine;
using Cysharp.Threading.Tasks;

public class FuseItemPanel : BasePanel
{
    [SerializeField] HeroEquipmentItem equipItem;
    [SerializeField] HeroEquipmentItem mainMat;
    [SerializeField] HeroEquipmentItem[] subMat;
    [SerializeField] BlacksmithGridView gridView;
    [SerializeField] LeanButton btnFusion;
    [SerializeField] GameObject empty;
    [SerializeField] GameObject gridContent;
    [SerializeField] Transform posSeeItemInfo;
    [Header("Stat blacksmith")][SerializeField] StatBlacksmith statMaxLvBlackSmith;
    [SerializeField] StatBlacksmith statBlackSmith;
    [SerializeField] Transform container;
    List<BlacksmithCell> cellChoose = new List<BlacksmithCell>();
    List<StatBlacksmith> Stats = new List<StatBlacksmith>();
    EquipmentDataModel _equipmentData;
    EquipmentDataModel _nextRarityEquipmentData;
    CombatSystem.Core.IEquipmentData _equipmentConfigData;
    List<HeroEquipmentItem> _listEquipCanSeeInfo=new List<HeroEquipmentItem>();
    CombatSystem.Content.ContentManager content => CombatSystem.Content.ContentManager.Instance;
    CombatSystem.Core.IRarityService rarityService => ServiceManager.Instance.GetService<CombatSystem.Core.IRarityService>();
    /// <summary>
    /// CellClick never lets the selection exceed two, so this is true only when exactly two copies
    /// are picked.
    /// </summary>
    bool CanFusion=> cellChoose.Count >= 2;

    protected override void AddListener()
    {
        base.AddListener();
        btnFusion.OnClick.RemoveAllListeners();
        btnFusion.OnClick.AddListener(OnClickFuseItem);
        // The list is rebuilt on each AddListener, so it holds just these two items however often
        // listeners are re-added.
        _listEquipCanSeeInfo=new();
        _listEquipCanSeeInfo.Add(equipItem);
        _listEquipCanSeeInfo.Add(mainMat);
        for (int i = 0; i < _listEquipCanSeeInfo.Count; i++)
        {
            _listEquipCanSeeInfo[i].OnSelect = OnSeeItemInfo;
        }
    }
    protected override void RemoveListener()
    {
        _listEquipCanSeeInfo.Clear();
        base.RemoveListener();
        
    }
    public void Setup(EquipmentDataModel data)
    {
        _equipmentData = data;
        _equipmentConfigData = content.GetEquipmentData(_equipmentData.ingame_id);
        // With no config for the item's ingame_id, Setup stops here, and the grid, stats and
        // selection from any earlier item stay as they were.
        if (_equipmentConfigData == null)
        {
            return;
        }
        SetBtnFusionGrayscale(true);
        gridView.SetContextClick(CellClick);

        // Get equipment new data for fuse mode
        _nextRarityEquipmentData = new EquipmentDataModel();
        // The preview is a clone, so raising its rarity leaves the real item unchanged; at max
        // rarity the preview keeps the same rarity.
        _nextRarityEquipmentData.Clone(_equipmentData);
        if (!rarityService.IsMaxRarity(_equipmentData.rarity))
        {
            _nextRarityEquipmentData.rarity++;
        }
        equipItem.InitForFusePanel(_nextRarityEquipmentData);
        SetUpMaterialRequired();
        SetUpGridView();
        // The selection is reset after the grid is rebuilt, so the count of chosen copies starts
        // at zero for the new item.
        cellChoose.Clear();
        SetStat();
        SetMaxLevel();
        SetBtnFusionGrayscale(true);
        gridView.SetContextClick(CellClick);
    }
    void SetUpMaterialRequired()
    {
        // The main slot shows the base item itself, while sub slots start empty and are filled by
        // SetEnough as cells are picked.
        mainMat.InitInEquipmentSlot(_equipmentData, _equipmentConfigData);
        foreach (var item in subMat)
        {
            item.InitInEquipmentSlot(_equipmentData, _equipmentConfigData);
            item.SetEmpty(true);
        }
    }
    void SetUpGridView()
    {
        List<BlacksmithItemData> dataList = new List<BlacksmithItemData>();

        // Candidates come from the player's whole equipment list, filtered by IsFuseMaterial.
        var matList = APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data.Where(x => IsFuseMaterial(x));
        var sortCompare = new BlackSortComparer();
        foreach (var item in matList)
        {
            dataList.Add(new BlacksmithItemData(item));
        }
        dataList.Sort(sortCompare);
        gridView.UpdateContents(dataList);
        empty.SetActive(dataList.Count <= 0);
        gridContent.SetActive(dataList.Count > 0);
    }
    void SetStat()
    {
        // Rows from an earlier Setup are destroyed first, so repeated calls don't stack duplicate
        // rows.
        foreach (var item in Stats)
        {
            Destroy(item.gameObject);
        }
        Stats.Clear();
        // If rarity is max, don't show stat anymore
        if (rarityService.IsMaxRarity(_equipmentData.rarity))
        {
            return;
        }
        var service = ServiceManager.Instance.GetService<IEquipService>();
        // Stats at the item's current level are fetched twice, once merged with the current
        // rarity's stat and once with rarity + 1. This gives before and after values for the same
        // level.
        var equipmentLevelUpPrevious =
            service.GetELevelUp(_equipmentData.ingame_id, _equipmentData.level);
        var previousDataCurrentRarity = service.GetStat(equipmentLevelUpPrevious);
        var previousDataCurrentRarityStat = service.GetStat(equipmentLevelUpPrevious, _equipmentData.rarity, _equipmentData.ingame_id);
        Helper.CharacterDataHelper.AddRarityStat(previousDataCurrentRarity, previousDataCurrentRarityStat);
        var previousDataNextRarity = service.GetStat(equipmentLevelUpPrevious);
        var previousDataNextRarityStat =
            service.GetStat(equipmentLevelUpPrevious, _equipmentData.rarity + 1, _equipmentData.ingame_id);
        Helper.CharacterDataHelper.AddRarityStat(previousDataNextRarity, previousDataNextRarityStat);

        // Rows pair modifiers by index, so the next-rarity list needs at least as many modifiers,
        // in the same order, as the current one.
        for (int i = 0; i < previousDataCurrentRarity.Modifiers.Count; i++)
        {
            var element = previousDataCurrentRarity.Modifiers[i];
            var statDefine = content.GetStatDefinition(element.StatID);
            var currentStatString =
                Helper.CharacterDataHelper.GetStatStr(element, statDefine);
            var newStatString =
                Helper.CharacterDataHelper.GetStatStr(previousDataNextRarity.Modifiers[i], statDefine);
            var statRowBlacksmith = Instantiate(statBlackSmith, container);
            statRowBlacksmith.gameObject.SetActive(true);
            statRowBlacksmith.SetStat(currentStatString, newStatString);
            Stats.Add(statRowBlacksmith);
        }
    }

    void SetMaxLevel()
    {
        statMaxLvBlackSmith.Init(_equipmentData, _equipmentConfigData);
        statMaxLvBlackSmith.SetMaxLevel();
    }
    void CellClick(BlacksmithCell cell)
    {
        // At max rarity there is nothing to fuse into, so clicks are ignored.
        if (rarityService.IsMaxRarity(_equipmentData.rarity))
        {
            return;
        }
        if (cell.IsChoose)
        {
            cell.ActiveChoose(false);
            cellChoose.Remove(cell);
        }
        else
        {
            // With two copies already chosen, a click on a third is ignored until one is
            // deselected.
            if (cellChoose.Count < 2)
            {
                cell.ActiveChoose(true);
                cellChoose.Add(cell);
            }
        }
        SetEnough(cellChoose.Count);

        equipItem.SetGrayscale(!CanFusion);
        SetBtnFusionGrayscale(!CanFusion);
    }
    /// <summary>
    /// Greying is done by swapping the button's target graphic material to the configured disabled
    /// material; null restores the default look.
    /// </summary>
    void SetBtnFusionGrayscale(bool isGrayscale)
    {
        ((UnityEngine.UI.Selectable)btnFusion).targetGraphic.material =
            isGrayscale ? DBM.Config.visualConfig.materialConfig.matDisableObject : null;
    }
    void SetEnough(int count)
    {
        // Example with three sub slots and count 1: i=1 gives haveMat true, so subMat[0] shows
        // filled, while i=2 and i=3 leave subMat[1] and subMat[2] empty.
        for (int i = 1; i <= subMat.Length; i++)
        {
            bool haveMat = i <= count;
            subMat[i - 1].SetEmpty(!haveMat);
        }
    }
    void OnClickFuseItem()
    {
        // The greyed button still receives clicks, so the material check is repeated here.
        if (!CanFusion)
        {
            ToastNew.Show("Not enough material", 1.5f);
            return;
        }

        // Only the first two cells are sent; the selection cap means there are never more.
        var listIdUsedInFuse = new List<int>()
        {
            cellChoose[0].Data.SavedData.id,
            cellChoose[1].Data.SavedData.id
        };
        APIManager.Data.VmListHero.PostUpgradeRarityItem(_equipmentData, listIdUsedInFuse, (data) =>
        {
            // The server's returned item replaces mainMat's data, and that item is what the reward
            // panel displays.
            mainMat.SavedData = data;
            // The event and the closing of this panel wait for the reward panel's close callback,
            // which only runs after its animation pauses.
            PanelM.Open<RewardFusePanel>().Setup(mainMat.SavedData, () =>
            {
                Debug.LogError("Vao upgrade success");
                APIEventManager.Dispatcher.PostEvent(EventID.SuccessUpgradeRarityEquipment, mainMat.SavedData);
                TurnOff();
            });
        }).Forget();
    }
    void OnSeeItemInfo(EquipmentDataModel data)
    {
        PanelM.Open<EquipInfoInHeroPanel>().Setup(new EquipInfoInHeroProperties
        {
            panelPosition = posSeeItemInfo.position,
            equipSavedData = data,
            activePartConsumeEquip = false,
            isOpenInFuse = true
        });
    }
    bool IsFuseMaterial(EquipmentDataModel saveData)
    {
        var isEquipByAnyChar = UserInventoryManager.Instance.EquipInventoryData.IsEquipByAnyChar(saveData);
        // A valid material is a different item (other id) with the same ingame_id and rarity that
        // no character currently has equipped.
        return saveData.id != _equipmentData.id && saveData.ingame_id == _equipmentData.ingame_id &&
               saveData.rarity == _equipmentData.rarity && !isEquipByAnyChar;
    }
}

public class BlackSortComparer : IComparer<BlacksmithItemData>
{
    /// <summary>
    /// A new SavedEquipSortComparer is created for each comparison, and ordering is delegated to
    /// its CompareRarityLevel on the saved data.
    /// </summary>
    public int Compare(BlacksmithItemData x, BlacksmithItemData y)
    {
        var comparer = new SavedEquipSortComparer();
        return comparer.CompareRarityLevel(x.SavedData, y.SavedData);
    }
}
