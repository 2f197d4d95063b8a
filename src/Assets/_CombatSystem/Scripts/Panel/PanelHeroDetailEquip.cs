/*
 * A Unity panel that shows one equipment item's details (rarity-coloured name, level, level-up
 * stats, rarity-up bonuses, set bonuses, attack type) and lets the player equip, unequip, swap or
 * level it up. The public Init or InitForInventory resolves SavedData, loads the matching content
 * record into Data, then runs a private overload that fills every section and stores itself in
 * OnInit. That is how LevelUp later redraws the panel in the same mode. Equip, unequip and
 * level-up send server requests behind a loading screen and reload the hero list before touching
 * the UI.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.HUD;
using Coffee.UIExtensions;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelHeroDetailEquip : APanel
{
    [SerializeField] private TMP_Text          txtName;
    [SerializeField] private TMP_Text          txtLevel;
    [SerializeField] private TMP_Text          txtRarity;
    [SerializeField] private HeroEquipmentItem item;
    [SerializeField] private Button            btnEquip;
    [SerializeField] private Button            btnUnequip;
    [SerializeField] private Button            btnSwap;
    [SerializeField] private Button            btnClose;
    [SerializeField] private Button            btnClose2;
    [SerializeField] private Button            btnLevelUp;
    [SerializeField] private Button            btnBlacksmith;
    [SerializeField] private TMP_Text          txtDescription;
    [SerializeField] private PartItemConsumeEquip partConsumeEquip;
    [SerializeField] private GameObject               levelUpBtnNotify;
    [SerializeField] private GameObject               attackTypeContainer;
    /// <summary>
    /// These properties look up their singletons or services on every access, so nothing here is
    /// cached between calls.
    /// </summary>
    private ScriptableUserEquipInventory EquipInventory => UserInventoryManager.Instance.EquipInventoryData;
    private IEquipService                EquipService   => ServiceManager.Instance.GetService<IEquipService>();
    private IRarityService               RarityService  => ServiceManager.Instance.GetService<IRarityService>();
    private ContentManager               Content        => ContentManager.Instance;

    [Header("Level Up Stat")]
    [SerializeField] private GameObject      levelUpStatContain;
    [SerializeField] private PartEquipStat   levelUpStat;

    [Header("Rarity Up Stat")]
    [SerializeField] private GameObject rarityUpContain;
    [SerializeField] private GameObject goRarityUnlockTitle;
    [SerializeField] private GameObject goRarityMaxlevelTitle;
    [SerializeField] private TMP_Text   txtStatRarityUp;
    [SerializeField] private TMP_Text   txtStatRarityUnlock;

    [Header("Set Stat")]
    [SerializeField] private GameObject setContain;
    [SerializeField] private TMP_Text   txtSetStat;


    [Header("Vfx")]
    [SerializeField] private ParticleSystem    upgradeEffect;
    [SerializeField] private ShinyEffectForUGUI shinyEffect;

    [Header("Layout element")]
    [SerializeField] private RectTransform[] rectRoots;

    /// <summary>
    /// Init replaces this with the instance held in the equipment view model's dictionary, so the
    /// level write in LevelUp changes that shared object as well.
    /// </summary>
    public EquipmentDataModel SavedData;
    private IEquipmentData    Data;

    /// <summary>
    /// OnInit is overwritten by both private init methods and only used to redraw after a level-up;
    /// the other three are callbacks for owners of the panel.
    /// </summary>
    public Action OnEquipClick;
    public Action OnUnEquipClick;
    public Action OnInit;
    public Action OnLevelUpSuccesClick;

    private bool IsEquiped   => EquipInventory.IsEquipedCurChar(SavedData);
    private bool IsMaxLevel  => EquipService.IsMaxLevel(SavedData);
    private bool IsMaxRarity => EquipService.IsMaxRarity(SavedData.rarity);

    public  PartItemConsumeEquip PartConsumeEquip => partConsumeEquip;
    private  HandleEquipNotify   handleEquipNotify;
    public Button              BtnEquip           => btnEquip;

    private AttackTypeHandle attackTypeHandle;

    public AttackTypeHandle AttackTypeHandle => attackTypeHandle ?? new AttackTypeHandle(attackTypeContainer);

    /// <summary>
    /// Swap reuses EquipClick, and both close buttons share CloseClick. The null-conditionals only
    /// skip wiring for unassigned buttons; the init methods still dereference them directly.
    /// </summary>
    private void Awake()
    {
        btnEquip?.onClick.AddListener(EquipClick);
        btnUnequip?.onClick.AddListener(UnequipClick);
        btnClose?.onClick.AddListener(CloseClick);
        btnClose2?.onClick.AddListener(CloseClick);
        btnSwap?.onClick.AddListener(EquipClick);
        btnLevelUp?.onClick.AddListener(LevelUpClick);
        btnBlacksmith?.onClick.AddListener(BlacksmithClick);
    }

    /// <summary>
    /// Clearing the public delegates drops references to outside subscribers when the panel is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        btnEquip?.onClick.RemoveAllListeners();
        btnUnequip?.onClick.RemoveAllListeners();
        btnClose?.onClick.RemoveAllListeners();
        btnClose2?.onClick.RemoveAllListeners();
        btnSwap?.onClick.RemoveAllListeners();
        btnLevelUp?.onClick.RemoveAllListeners();
        btnBlacksmith?.onClick.RemoveAllListeners();
        OnEquipClick      = null;
        OnUnEquipClick    = null;
        OnInit            = null;
        OnLevelUpSuccesClick = null;
    }

    /// <summary>
    /// Pairs with the OnEnable call made when the notify handle is created during initialisation.
    /// </summary>
    private void OnDisable()
    {
        handleEquipNotify?.OnDisable();
    }

    /// <summary>
    /// The equip flow is: request, hero-list reload, event, close, then callback. If the request or
    /// reload throws, the loading screen is hidden and the error shown, and no event is posted.
    /// </summary>
    private async void EquipClick()
    {
        try
        {
            this.ShowApiLoadingScreen();
            HeroDataModel heroData = APIManager.Data.VmListHero.SelectedHero.HeroData;
            // Read before the request, because after the reload the slot for this equipment type
            // would already hold the new item.
            int? oldId = EquipInventory.GetEquipByType(heroData, Data.EquipmentType)?.id;
            await APIManager.Data.EquipmentViewModel.PostEquipItem(heroData.id, SavedData.id);
            await APIManager.Data.VmListHero.ReloadHeroList();
            this.HideApiLoadingScreen();
            // -1 stands for an empty slot. For example, a hero with no boots who equips item 42
            // produces (42, -1).
            ChangeEquipEventData eventData = new ChangeEquipEventData(SavedData.id, oldId.HasValue ? oldId.Value : -1);
            APIEventManager.Dispatcher.PostEvent(EventID.ChangeEquip, eventData);
            Close();
            OnEquipClick?.Invoke();
        }
        catch (Exception error)
        {
            this.HideApiLoadingScreen();
            this.ShowException(error, null);
        }
    }

    /// <summary>
    /// Mirrors EquipClick, but the event always carries -1 as the second id.
    /// </summary>
    private async void UnequipClick()
    {
        try
        {
            this.ShowApiLoadingScreen();
            HeroDataModel heroData = APIManager.Data.VmListHero.SelectedHero.HeroData;
            await APIManager.Data.EquipmentViewModel.PostUnequipItem(heroData.id, SavedData.id);
            await APIManager.Data.VmListHero.ReloadHeroList();
            this.HideApiLoadingScreen();

            ChangeEquipEventData eventData = new ChangeEquipEventData(SavedData.id, -1);
            APIEventManager.Dispatcher.PostEvent(EventID.ChangeEquip, eventData);
            Close();
            OnUnEquipClick?.Invoke();
        }
        catch (Exception error)
        {
            this.HideApiLoadingScreen();
            this.ShowException(error, null);
        }
    }

    private void CloseClick()
    {
        Close();
    }

    private void BlacksmithClick()
    {
    }

    /// <summary>
    /// Looks the item up by id in the view model so the panel works on its cached copy. An unknown
    /// id leaves SavedData null and returns before Data is reassigned, so nothing is redrawn.
    /// </summary>
    public void Init(EquipmentDataModel savedData)
    {
        var dics = APIManager.Data.EquipmentViewModel.DicEquipById;
        if(dics.ContainsKey(savedData.id))
        {
            SavedData = dics[savedData.id];
        }
        else
        {
            SavedData = null;
        }

        if (SavedData == null)
            return;

        Data = Content.GetEquipmentData(SavedData.ingame_id);

        Init();
    }

    /// <summary>
    /// Uses the passed model as it is, without the dictionary lookup that Init does.
    /// </summary>
    public void InitForInventory(EquipmentDataModel savedData)
    {
        SavedData = savedData;
        if(SavedData==null)
            return;
        Data = Content.GetEquipmentData(SavedData.ingame_id);

        InitForInventory();
    }

    /// <summary>
    /// Redraws every section from SavedData and Data. Both must be set, which the public Init
    /// guarantees before calling this.
    /// </summary>
    private void Init()
    {
        if(SavedData == null||Data==null)
            return;

        handleEquipNotify = new HandleEquipNotify(SavedData,levelUpBtnNotify,true,Data.EquipmentType);
        handleEquipNotify.OnEnable();

        SetPartLevelUpStat();
        SetRarity();
        Set();
        item.InitInEquipmentSlot(SavedData, Data);
        partConsumeEquip.SetSavedData(SavedData);
        partConsumeEquip.Init();
        bool isEquiped = IsEquiped;
        btnBlacksmith.gameObject.SetActive(true);

        // Non-weapons toggle Equip and Unequip by equipped state. Weapons only offer Swap, and
        // only when not already equipped. An equipped weapon therefore shows neither Equip,
        // Unequip nor Swap.
        if (Data.EquipmentType != EquipmentType.Weapon)
        {
            btnEquip.gameObject.SetActive(!isEquiped);
            btnUnequip.gameObject.SetActive(isEquiped);
            btnSwap.gameObject.SetActive(false);
        }
        else
        {
            btnEquip.gameObject.SetActive(false);
            btnUnequip.gameObject.SetActive(false);
            btnSwap.gameObject.SetActive(!isEquiped);
        }

        SetName();
        btnLevelUp.gameObject.SetActive(!IsMaxLevel);
        AttackTypeHandle.Set(Data.AttackType);

        // Remembering this overload lets LevelUp refresh the panel without knowing which mode
        // opened it.
        OnInit = Init;
    }

    /// <summary>
    /// Inventory mode hides every action button through ResetButton, then brings back Blacksmith
    /// and, below max level, Level Up. Equip, unequip, swap and close stay hidden.
    /// </summary>
    private void InitForInventory()
    {
        if(SavedData == null || Data==null)
            return;

        SetPartLevelUpStat();
        SetRarity();
        Set();
        item.InitInEquipmentSlot(SavedData, Data);
        item.SetFrameAvatar();
        partConsumeEquip.SetSavedData(SavedData);
        partConsumeEquip.Init();
        ResetButton();
        btnBlacksmith.gameObject.SetActive(true);

        btnLevelUp.gameObject.SetActive(!IsMaxLevel);

        handleEquipNotify = new HandleEquipNotify(SavedData,levelUpBtnNotify,true,Data.EquipmentType);
        handleEquipNotify.OnEnable();

        SetName();
        AttackTypeHandle.Set(Data.AttackType);

        // Makes a later level-up redraw in inventory mode rather than equipment-slot mode.
        OnInit = InitForInventory;
    }

    /// <summary>
    /// Hides the section when the current level has no upgrade stats. At max level the next-level
    /// data passed on stays null.
    /// </summary>
    private void SetPartLevelUpStat()
    {
        IEquipLevelUp curEquipLeveldata = EquipService.GetELevelUp(SavedData.ingame_id, SavedData.level);

        if (curEquipLeveldata.upgradeStats.Count <= 0)
        {
            levelUpStatContain.SetActive(false);
            return;
        }

        IEquipLevelUp nextELeveldata = null;

        if (!IsMaxLevel)
        {
            nextELeveldata = EquipService.GetELevelUp(SavedData.ingame_id, SavedData.level + 1);
        }

        levelUpStat.Init(SavedData, curEquipLeveldata, nextELeveldata);
        levelUpStat.SetUniqueEquipStat(Data);

        levelUpStatContain.SetActive(true);
    }

    /// <summary>
    /// Example: level 3 with a rarity cap of 10 reads "Level 3/10". The text becomes "MAX level"
    /// only when both rarity and level are at their maximum; max level alone still shows the
    /// fraction.
    /// </summary>
    private void SetName()
    {
        IRarity rarityData = RarityService.GetRarity(SavedData.rarity);
        txtName.text = rarityData.Data.Name + " " + Data.Name;
        int maxLevel = EquipService.GetLevelMaxByRarity(SavedData.ingame_id, SavedData.rarity);
        txtLevel.text = $"Level {SavedData.level}/{maxLevel}";
        txtName.color = rarityData.Data.color;
        if (IsMaxRarity && IsMaxLevel)
        {
            txtLevel.text = "MAX level";
        }
    }

    /// <summary>
    /// The service decides whether materials suffice. Only a true result triggers the server
    /// level-up; false just shows a toast.
    /// </summary>
    private void LevelUpClick()
    {
        EquipService.EquipLevelUp(SavedData, (bool rs) =>
        {
            if (rs)
            {
                LevelUp();
                return;
            }

            ToastNew.Show("Insufficient Item", 1.5f);
        });
    }

    /// <summary>
    /// The server returns the upgraded item, and only its level is copied into SavedData, after
    /// player info and the hero list are refreshed.
    /// </summary>
    private async void LevelUp()
    {
        try
        {
            this.ShowApiLoadingScreen();

            EquipmentDataModel equipUpgrade = await APIManager.Data.EquipmentViewModel.PostLevelUpItem(SavedData.id);
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            await APIManager.Data.VmListHero.ReloadHeroList();
            SavedData.level = equipUpgrade.level;

            this.HideApiLoadingScreen();    
            
            InventoryUpdateEventData eventData = new InventoryUpdateEventData();

            PlayLevelUpVfx();
            OnLevelUpSuccesClick?.Invoke();
            // Rebuilds the panel with the new level. The level-up animation runs afterwards and
            // only when another level is still possible.
            OnInit?.Invoke();
            if(!IsMaxLevel)
            {
                levelUpStat.LevelUpAnim();
            }
        }
        catch (Exception error)
        {
            this.HideApiLoadingScreen();
            this.ShowException(error, null);
        }
    }
    
    /// <summary>
    /// Builds two parallel texts, stat lines and their unlock conditions. Each modifier appends one
    /// line to both builders, so the lines match up row by row.
    /// </summary>
    private void SetRarity()
    {
        List<IEquipRarityUp> erarities = EquipService.GetERarties(SavedData.ingame_id);

        if (erarities == null || erarities.Count <= 0)
        {
            rarityUpContain.SetActive(false);
            return;
        }

        // Only the first rarity-up entry's stats decide whether the section is shown at all.
        if (erarities[0].upgradeStats.Count <= 0)
        {
            rarityUpContain.SetActive(false);
            return;
        }

        rarityUpContain.SetActive(true);

        StringBuilder sbStat    = new StringBuilder();
        StringBuilder sbCondition = new StringBuilder();

        foreach (IEquipRarityUp rup in erarities)
        {
            ICharacterStatModifier stat = EquipService.GetStat(rup);
            if (stat != null)
            {
                foreach (IStatModifier statModifier in stat.Modifiers)
                {
                    IStatDefinition statDef = Content.GetStatDefinition(statModifier.StatID);
                    // Modifiers whose stat definition is missing are skipped, so they add no line
                    // to either text.
                    if (statDef == null)
                        continue;
                    // Example: an item at rarity 2 with an entry requiring rarity 3 is locked. Its
                    // stat line stays uncoloured and its condition reads "Reach ... to unlock" in
                    // that rarity's colour.
                    bool          isUnlock  = SavedData.rarity >= rup.EquipRarityData.RarityID;
                    string        statStr   = CharacterDataHelper.GetStatStr(statModifier, statDef);
                    if (!isUnlock)
                    {
                        IRarity rarity    = RarityService.GetRarity(rup.EquipRarityData.RarityID);
                        string  htmlColor = ColorUtility.ToHtmlStringRGB(rarity.Data.color);
                        sbStat.Append(statStr);
                        sbStat.AppendLine();

                        sbCondition.Append(
                                $"<color=#{htmlColor}> <sprite=4 color=#{htmlColor}> Reach {rarity.Data.Name} to unlock");
                    }
                    else
                    {
                        IRarity rarity    = RarityService.GetRarity(rup.EquipRarityData.RarityID);
                        string  htmlColor = ColorUtility.ToHtmlStringRGB(rarity.Data.color);
                        sbStat.Append($"<color=#{htmlColor}>" + statStr);
                        sbStat.AppendLine();

                        sbCondition.Append($"<color=#{htmlColor}>" + $"(Reached {rarity.Data.Name})");
                    }

                    sbCondition.AppendLine();
                }
            }
        }

        txtStatRarityUp.text     = sbStat.ToString();
        txtStatRarityUnlock.text = sbCondition.ToString();
        // The max-level title replaces the unlock title only when both rarity and level are maxed.
        bool isMaxRarityAndLevel = IsMaxRarity && IsMaxLevel;
        goRarityUnlockTitle.SetActive(!isMaxRarityAndLevel);
        goRarityMaxlevelTitle.SetActive(isMaxRarityAndLevel);
    }

    /// <summary>
    /// Writes one line per set tier that has stats, in the order 2, 4, 6. Each line is the tier
    /// count, the set name and every modifier of that tier.
    /// </summary>
    private void Set()
    {
        var               setId     =  Data.SetID;


        StringBuilder GetSet(int setNumber, string setName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"{setNumber} {setName} Set ");
            foreach (var statModifier in EquipService.GetEquipSetStat(setNumber, setId).Modifiers)
            {
                IStatDefinition statDef = Content.GetStatDefinition(statModifier.StatID);
                // A modifier with StatID 11 is formatted by GetStatStrByBaseValue; every other
                // StatID goes through GetStatStr.
                if(statModifier.StatID!=11)
                    sb.Append(" "  +CharacterDataHelper.GetStatStr(statModifier,statDef));
                else
                    sb.Append(" "  +CharacterDataHelper.GetStatStrByBaseValue(statModifier,statDef));

            }
            sb.AppendLine();
            return sb;
        }


        // Checked before GetEquipSet, so an item whose set id is absent from storage just hides
        // the set section.
        if (!Content.Storage.EquipSetDatas.ContainsKey(setId))
        {
            setContain.SetActive(false);
            return;
        }

        IEquipmentSet equipSet   = EquipService.GetEquipSet(setId);
        string        setStatStr = string.Empty;

        if (equipSet.Upgrade2Stats.Count > 0)
        {
            setStatStr += GetSet(2, equipSet.Data.Name)?.ToString();
        }

        if (equipSet.Upgrade4Stats.Count > 0)
        {
            setStatStr += GetSet(4, equipSet.Data.Name)?.ToString();
        }

        if (equipSet.Upgrade6Stats.Count > 0)
        {
            setStatStr += GetSet(6, equipSet.Data.Name)?.ToString();
        }

        txtSetStat.text = setStatStr;
        setContain.SetActive(true);
    }

    /// <summary>
    /// Hides the six action buttons; Blacksmith is left to the caller.
    /// </summary>
    private void ResetButton()
    {
        btnEquip.gameObject.SetActive(false);
        btnUnequip.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        btnClose2.gameObject.SetActive(false);
        btnSwap.gameObject.SetActive(false);
        btnLevelUp.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restarts the particle effect from the beginning and sweeps the shine from 0 to 1 over 1.1
    /// seconds.
    /// </summary>
    private void PlayLevelUpVfx()
    {
        if (upgradeEffect.isPlaying)
        {
            upgradeEffect.Stop(true);
        }

        upgradeEffect.Play(true);
        shinyEffect.location = 0;
        // The tween is targeted at this panel, so killing by target cancels an unfinished sweep
        // when level-ups come in quick succession.
        DOTween.Kill(this);
        DOVirtual.Float(0, 1f, 1.1f, (float v) => { shinyEffect.location = v; }).SetTarget(this);
    }
    
    /// <summary>
    /// Waits five Update frames after opening, then forces each layout root to rebuild so container
    /// sizes follow the newly assigned texts and active sections.
    /// </summary>
    public override async void Open()
    {
        base.Open();
        await UniTask.DelayFrame(5, PlayerLoopTiming.Update);
        foreach (RectTransform rectTransform in rectRoots)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }
    }
}
