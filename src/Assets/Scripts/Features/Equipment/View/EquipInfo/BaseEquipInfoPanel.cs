/*
 * Shows one equipment item's details and action buttons in a panel, with each subclass choosing
 * its properties type and adjusting which buttons appear. Setup stores the properties, hides every
 * action button and then calls ReloadData. ReloadData resolves the content entry for the saved
 * item, fills the level-up, rarity and set sections, and then calls CustomLoadData to decide which
 * buttons are shown. A level-up click first asks the equip service, then posts to the server,
 * stores the returned data and runs ReloadData again. The layout roots are rebuilt a few frames
 * after Setup.
 */
using System;
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.Content;
using Helper;
using Lean.Gui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using Coffee.UIExtensions;
using DG.Tweening;
using UnityEngine.Tilemaps;

/// <summary>
/// Settings passed to Setup. Subclasses add fields for their own panel variant.
/// </summary>
[Serializable]
public abstract class BaseEquipInfoProperties
{
    public EquipmentDataModel equipSavedData;
    /// <summary>
    /// When true, CustomLoadData leaves every action button hidden, since Clear has already turned
    /// them all off.
    /// </summary>
    public bool isOpenInFuse;

    /// <summary>
    /// Controls whether the consume-equipment part is visible after ReloadData.
    /// </summary>
    public bool activePartConsumeEquip = true;
}

public abstract class BaseEquipInfoPanel<T> : BasePanel where T : BaseEquipInfoProperties
{
    [SerializeField] private TMP_Text txtName;
    [SerializeField] private TMP_Text txtLevel;
    [SerializeField] private TMP_Text txtRarity;
    [SerializeField] private HeroEquipmentItem item;
    [SerializeField] protected LeanButton btnEquip;
    [SerializeField] protected LeanButton btnUnEquip;
    [SerializeField] protected LeanButton btnSwap;
    [SerializeField] private LeanButton btnLevelUp;
    [SerializeField] private LeanButton btnFuse;
    [SerializeField] private TMP_Text txtDescription;
    [SerializeField] protected PartItemConsumeEquip partConsumeEquip;
    [SerializeField] private GameObject levelUpBtnNotify;
    [SerializeField] private GameObject attackTypeContainer;

    [Header("Level Up Stat")]
    [SerializeField] private GameObject levelUpStatContain;
    [SerializeField] private PartEquipStat levelUpStat;


    [Header("Rarity Up Stat")]
    [SerializeField] private GameObject rarityUpContain;
    [SerializeField] private GameObject goRarityUnlockTitle;
    [SerializeField] private GameObject goRarityMaxlevelTitle;
    [SerializeField] private TMP_Text txtStatRarityUp;
    [SerializeField] private TMP_Text txtStatRarityUnlock;

    [Header("Set Stat")]
    [SerializeField] private GameObject setContain;
    [SerializeField] private TMP_Text txtSetStat;

    [Header("Vfx")]
    [SerializeField] private ParticleSystem upgradeEffect;
    [SerializeField] private ShinyEffectForUGUI shinyEffect;

    [Header("Layout element")]
    [SerializeField] private RectTransform[] rectRoots;

    /// <summary>
    /// The item currently on display. Properties.equipSavedData is updated first on level-up and
    /// then handed to ReloadData, which copies it here.
    /// </summary>
    private EquipmentDataModel _equipSavedData;
    protected IEquipmentData EquipmentData;
    private HandleEquipNotify _handleEquipNotify;
    private AttackTypeHandle _attackTypeHandle;

    protected T Properties;

    private ScriptableUserEquipInventory EquipInventory => UserInventoryManager.Instance.EquipInventoryData;
    private IEquipService EquipService => ServiceManager.Instance.GetService<IEquipService>();
    private IRarityService RarityService => ServiceManager.Instance.GetService<IRarityService>();
    private ContentManager Content => ContentManager.Instance;
    /// <summary>
    /// Every computed flag below reads _equipSavedData, so each one reflects the last ReloadData
    /// and not a newer Properties value.
    /// </summary>
    private bool IsEquiped => EquipInventory.IsEquipedCurChar(_equipSavedData);
    private bool IsMaxLevel => EquipService.IsMaxLevel(_equipSavedData);
    private bool IsMaxRarity => EquipService.IsMaxRarity(_equipSavedData.rarity);
    private AttackTypeHandle AttackTypeHandle => _attackTypeHandle ?? new AttackTypeHandle(attackTypeContainer);
    public LeanButton BtnEquip => btnEquip;
    private ListHeroViewModel VmListHero => APIManager.Data.VmListHero;

    /// <summary>
    /// Listeners are removed before they are added, so calling this more than once leaves exactly
    /// one handler per button.
    /// </summary>
    protected override void AddListener()
    {
        base.AddListener();
        btnEquip.OnClick.RemoveAllListeners();
        btnUnEquip.OnClick.RemoveAllListeners();
        btnSwap.OnClick.RemoveAllListeners();
        btnLevelUp.OnClick.RemoveAllListeners();
        btnFuse.OnClick.RemoveAllListeners();

        btnEquip.OnClick.AddListener(OnClickEquipNormalItem);
        btnUnEquip.OnClick.AddListener(OnClickUnEquip);
        btnSwap.OnClick.AddListener(OnClickSwapWeapon);
        btnLevelUp.OnClick.AddListener(OnClickLevelUp);
        btnFuse.OnClick.AddListener(OnClickFuse);
    }

    /// <summary>
    /// The order matters: Clear hides every button, ReloadData and CustomLoadData turn on only the
    /// ones that apply, and RebuildLayout sizes the result.
    /// </summary>
    public void Setup(T properties)
    {
        Properties = properties;
        Clear();
        ReloadData(Properties.equipSavedData);
        RebuildLayout();
    }

    /// <summary>
    /// Fuse is shown whenever the panel is not opened from fuse. Non-weapons toggle equip or
    /// unequip depending on whether the current character wears the item. Weapons only offer swap,
    /// and only when the item is not equipped. Level-up is hidden at max level.
    /// </summary>
    protected virtual void CustomLoadData()
    {
        bool isEquiped = IsEquiped;
        if (!Properties.isOpenInFuse)
        {
            btnFuse.gameObject.SetActive(true);

            if (EquipmentData.EquipmentType != EquipmentType.Weapon)
            {
                btnEquip.gameObject.SetActive(!isEquiped);
                btnUnEquip.gameObject.SetActive(isEquiped);
                btnSwap.gameObject.SetActive(false);
            }
            else
            {
                btnEquip.gameObject.SetActive(false);
                btnUnEquip.gameObject.SetActive(false);
                btnSwap.gameObject.SetActive(!isEquiped);
            }

            btnLevelUp.gameObject.SetActive(!IsMaxLevel);
        }

        SetName();
    }

    /// <summary>
    /// EquipmentData must be resolved before the section builders run, because each of them reads
    /// it or the saved item's ingame_id.
    /// </summary>
    private void ReloadData(EquipmentDataModel data)
    {
        _equipSavedData = data;
        EquipmentData = Content.GetEquipmentData(_equipSavedData.ingame_id);
        // A new notify handler is built for each reload. TurnOff disables the most recent one.
        _handleEquipNotify = new HandleEquipNotify(_equipSavedData, levelUpBtnNotify, true, EquipmentData.EquipmentType);
        _handleEquipNotify.OnEnable();
        SetPartLevelUpStat();
        SetRarity();
        Set();
        item.InitInEquipmentSlot(_equipSavedData, EquipmentData);
        partConsumeEquip.SetSavedData(_equipSavedData);
        partConsumeEquip.Init();
        AttackTypeHandle.Set(EquipmentData.AttackType);

        // This runs before CustomLoadData, so subclasses see the final visibility of the consume
        // part.
        partConsumeEquip.gameObject.SetActive(Properties.activePartConsumeEquip);
        CustomLoadData();
    }

    /// <summary>
    /// The null-conditional allows TurnOff even if Setup never ran.
    /// </summary>
    public override void TurnOff()
    {
        _handleEquipNotify?.OnDisable();
        base.TurnOff();
    }

    private void Clear()
    {
        btnEquip.gameObject.SetActive(false);
        btnUnEquip.gameObject.SetActive(false);
        btnSwap.gameObject.SetActive(false);
        btnLevelUp.gameObject.SetActive(false);
        btnFuse.gameObject.SetActive(false);
    }

    /// <summary>
    /// After the delay, each layout root is rebuilt so that it fits the text and section visibility
    /// set during ReloadData.
    /// </summary>
    private async void RebuildLayout()
    {
        await UniTask.DelayFrame(5, PlayerLoopTiming.Update);

        foreach (var rect in rectRoots)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        }
    }

    /// <summary>
    /// For example, a rarity named "Rare" and an item named "Sword" give "Rare Sword", and level 3
    /// with a cap of 10 gives "Level 3/10". The level text reads "MAX level" only when both rarity
    /// and level are at their maximum.
    /// </summary>
    private void SetName()
    {
        var rarity = RarityService.GetRarity(_equipSavedData.rarity);
        txtName.text = $"{rarity.Data.Name} {EquipmentData.Name}";
        var maxLevel = EquipService.GetLevelMaxByRarity(_equipSavedData.ingame_id, _equipSavedData.rarity);
        txtLevel.text = $"Level {_equipSavedData.level}/{maxLevel}";

        txtName.color = rarity.Data.color;

        if (IsMaxRarity && IsMaxLevel)
        {
            txtLevel.text = "MAX level";
        }
    }

    /// <summary>
    /// The section is hidden when the entry for the current level has no upgrade stats. Otherwise
    /// the current entry and the next entry are passed to the stat part.
    /// </summary>
    private void SetPartLevelUpStat()
    {
        var curEquipLevelUp = EquipService.GetELevelUp(_equipSavedData.ingame_id, _equipSavedData.level);

        if (curEquipLevelUp.upgradeStats.Count <= 0)
        {
            levelUpStatContain.SetActive(false);
            return;
        }

        // The next entry stays null at max level, so no level beyond the cap is requested.
        IUpgradeable nextEquipLevelUp = null;
        if (!IsMaxLevel)
        {
            nextEquipLevelUp = EquipService.GetELevelUp(_equipSavedData.ingame_id, _equipSavedData.level + 1);
        }

        levelUpStat.Init(_equipSavedData, curEquipLevelUp, nextEquipLevelUp);
        levelUpStat.SetUniqueEquipStat(EquipmentData);
        levelUpStatContain.SetActive(true);
    }

    /// <summary>
    /// Builds one line for each set tier (2, 4 and 6 pieces) that has stats. Set lines are shown
    /// only when the item's SetID exists in the content set data.
    /// </summary>
    private void Set()
    {
        var setId = EquipmentData.SetID;
        // setNumber 2 gives a line that starts "2 <set name> Set ", and each modifier of that tier
        // is then appended after a space.
        StringBuilder GetSet(int setNumber, string setName)
        {
            StringBuilder setStr = new StringBuilder();
            setStr.Append($"{setNumber} {setName} Set ");
            var modifier =
                EquipService.GetEquipSetStat(setNumber, setId);
            foreach (var stat in modifier.Modifiers)
            {
                var statDef = Content.GetStatDefinition(stat.StatID);
                // The single stat ID checked here is formatted from its base value; every other
                // stat uses the regular formatter.
                if (stat.StatID != 11)
                {
                    setStr.Append(" " + CharacterDataHelper.GetStatStr(stat, statDef));
                }
                else
                {
                    setStr.Append(" "+CharacterDataHelper.GetStatStrByBaseValue(stat, statDef));
                }
            }

            setStr.AppendLine();
            return setStr;
        }

        if (!Content.Storage.EquipSetDatas.ContainsKey(setId))
        {
            setContain.SetActive(false);
            return;
        }

        var set = EquipService.GetEquipSet(setId);
        // The StringBuilder returned by GetSet is turned into a string by the concatenation. A
        // tier with no stats adds nothing.
        var strSetString = string.Empty;
        if (set.Upgrade2Stats.Count > 0)
        {
            strSetString += GetSet(2, set.Data.Name);
        }

        if (set.Upgrade4Stats.Count > 0)
        {
            strSetString += GetSet(4, set.Data.Name);
        }

        if (set.Upgrade6Stats.Count > 0)
        {
            strSetString += GetSet(6, set.Data.Name);
        }

        txtSetStat.text = strSetString;
        setContain.SetActive(true);
    }

    /// <summary>
    /// Fills two texts in step: each stat adds one line to the stat column and one line to the
    /// unlock column, so the rows line up.
    /// </summary>
    private void SetRarity()
    {
        var rarities = EquipService.GetERarties(_equipSavedData.ingame_id);
        // The section is hidden when the item has no rarity tiers, or when the first tier has no
        // upgrade stats.
        if (rarities == null || rarities.Count <= 0)
        {
            rarityUpContain.SetActive(false);
            return;
        }

        if (rarities[0].upgradeStats.Count <= 0)
        {
            rarityUpContain.SetActive(false);
            return;
        }

        rarityUpContain.SetActive(true);

        StringBuilder listStatRarityUp = new StringBuilder();
        StringBuilder listStatUnlockRarityUp = new StringBuilder();
        foreach (var rarity in rarities)
        {
            var listRarityUpStat = EquipService.GetStat(rarity);
            if (listRarityUpStat != null)
            {
                foreach (var stat in listRarityUpStat.Modifiers)
                {
                    var statDef = Content.GetStatDefinition(stat.StatID);
                    if (statDef != null)
                    {
                        // A tier counts as unlocked when the saved rarity is at least that tier's
                        // RarityID. For example, saved rarity 2 unlocks tiers 1 and 2 but not tier
                        // 3.
                        bool isUnlocked = _equipSavedData.rarity >= rarity.EquipRarityData.RarityID;
                        var statStr = CharacterDataHelper.GetStatStr(stat, statDef);

                        // A locked stat keeps the default color and its label names the rarity to
                        // reach. An unlocked stat and its "Reached" label use that rarity's color.
                        if (!isUnlocked)
                        {
                            IRarity rarityData = RarityService.GetRarity(rarity.EquipRarityData.RarityID);
                            string hexColor = ColorUtility.ToHtmlStringRGB(rarityData.Data.color);
                            listStatRarityUp.Append(statStr);
                            listStatRarityUp.AppendLine();
                            listStatUnlockRarityUp.Append(
                                $"<color=#{hexColor}> <sprite=4 color=#{hexColor}> Reach {rarityData.Data.Name} to unlock");
                        }
                        else
                        {
                            IRarity rarityData = RarityService.GetRarity(rarity.EquipRarityData.RarityID);
                            string hexColor = ColorUtility.ToHtmlStringRGB(rarityData.Data.color);
                            listStatRarityUp.Append($"<color=#{hexColor}>" + statStr);
                            listStatRarityUp.AppendLine();
                            listStatUnlockRarityUp.Append($"<color=#{hexColor}>(Reached {rarityData.Data.Name})");
                        }

                        // Each stat adds exactly one line break here, which matches the one
                        // AppendLine for that stat in the stat column.
                        listStatUnlockRarityUp.AppendLine();
                    }
                }
            }
        }

        txtStatRarityUp.text = listStatRarityUp.ToString();
        txtStatRarityUnlock.text = listStatUnlockRarityUp.ToString();

        // The max-level title replaces the unlock title only when both rarity and level are at
        // their maximum.
        bool isMaxRarity = IsMaxRarity && IsMaxLevel;
        goRarityUnlockTitle.SetActive(!isMaxRarity);
        goRarityMaxlevelTitle.SetActive(isMaxRarity);
    }

    /// <summary>
    /// Restarts the particle burst and sweeps the shiny effect from 0 to 1 over 1.1 seconds.
    /// </summary>
    private void PlayLevelUpVfx()
    {
        if (upgradeEffect.isPlaying)
        {
            // Stopping first lets quick repeated level-ups restart the burst.
            upgradeEffect.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
        upgradeEffect.Play(true);
        
        shinyEffect.location = 0;
        // Kills any earlier sweep that targets this panel. SetTarget below makes the new tween one
        // that this call can find next time.
        DOTween.Kill(this);
        var unused=DOVirtual.Float(0, 1, 1.1f, v => { shinyEffect.location = v; })
            .SetTarget(this);
    }

    /// <summary>
    /// TurnOff is passed as the callback of the equip post.
    /// </summary>
    private void OnClickEquipNormalItem()
    {
        VmListHero.PostEquipItem(Properties.equipSavedData, TurnOff).Forget();
    }

    private void OnClickUnEquip()
    {
        VmListHero.PostUnEquipItem(Properties.equipSavedData, TurnOff).Forget();
    }

    protected virtual void OnClickSwapWeapon()
    {
    }

    /// <summary>
    /// The equip service decides first whether the level-up can go ahead. Only a true status leads
    /// to the server post; a false status shows an "Insufficient Item" toast.
    /// </summary>
    private void OnClickLevelUp()
    {
        EquipService.EquipLevelUp(Properties.equipSavedData, (status) =>
        {
            if (status)
            {
                VmListHero.PostLevelUpItem(Properties.equipSavedData, (newData) =>
                {
                    // The server's returned model replaces the stored one before the events are
                    // dispatched, so listeners receive the leveled data.
                    Properties.equipSavedData = newData;
                    APIEventManager.Dispatcher.PostEvent(EventID.SuccessLevelUpEquipment, Properties.equipSavedData);
                    APIEventManager.Dispatcher.PostEvent(EventID.UserInventoryItemUpdate, null);
                    PlayLevelUpVfx();
                    // IsMaxLevel still reads the previous _equipSavedData here, because ReloadData
                    // runs after this check.
                    if (!IsMaxLevel)
                    {
                        levelUpStat.LevelUpAnim();
                    }

                    // Rebuilds every section and the button visibility from the new data.
                    ReloadData(Properties.equipSavedData);
                }).Forget();
            }
            else
            {
                ToastNew.Show("Insufficient Item", 1.5f);
            }
        });
    }

    /// <summary>
    /// Closes this panel before opening the fuse panel for the same saved item.
    /// </summary>
    private void OnClickFuse()
    {
        TurnOff();
        PanelM.Open<FuseItemPanel>().Setup(Properties.equipSavedData);
    }
}
