/*
 * Displays one piece of equipment as a UI tile with icon, rarity frame, stars, level text,
 * equipped tag and grayscale state, and reports the item's saved data through OnSelect when
 * clicked. Each Init method sets the tile up for one screen. Those that take saved data look up
 * static data by ingame_id, then await the icon load and then the rarity sprite load before
 * setting tags, stars and grayscale, so those last steps can finish a frame or more after the call
 * returns. The _isDestroy flag set in OnDestroy makes pending sprite loads drop their result, and
 * OnDisable kills every tween that targets this component.
 */
using CombatSystem.Core;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using CombatSystem.GamePlay;
using CombatSystem.Content;
using Coffee.UIExtensions;
using TMPro;

public class HeroEquipmentItem : MonoBehaviour
{
    [SerializeField] protected Image imgIcon;
    [SerializeField] protected Image imgRarity;
    [SerializeField] protected Image imgEmpty;
    [SerializeField] protected Button btnChoose;
    [SerializeField] protected GameObject equippedTag;
    [SerializeField] protected GameObject goNotify;
    [SerializeField] protected GameObject starContainer;
    [SerializeField] protected GameObject partFrameAvatar;
    [SerializeField] protected Sprite[] sprEmptys;
    [SerializeField] protected ShinyEffectForUGUI shinyEffect;
    [SerializeField] protected TMP_Text txtLevel;

    [Header("Grayscale")]
    [SerializeField] protected Material matGrayscale;
    [SerializeField] protected Material matDefault;

    public EquipmentDataModel SavedData;
    public IEquipmentData Data;

    public HandleEquipNotify handleEquipNotify;

    private StarsHandle starHandle;
    private FrameAvatarHandle frameAvatarHandle;

    public Action<EquipmentDataModel> OnSelect;
    private bool _isDestroy;
    private bool _isEquipped;

    /// <summary>
    /// Asks the shared user inventory whether any character wears SavedData; SetFrameAvatar reads
    /// this.
    /// </summary>
    private bool IsEquipedByAnyChar
    {
        get { return equipInventory.IsEquipByAnyChar(SavedData); }
    }
    private ScriptableUserEquipInventory equipInventory
    {
        get { return UserInventoryManager.Instance.EquipInventoryData; }
    }

    private ContentManager content
    {
        get { return ContentManager.Instance; }
    }
    private IRarityService rarityService
    {
        get { return ServiceManager.Instance.GetService<IRarityService>(); }
    }

    public Button BtnChoose
    {
        get { return btnChoose; }
    }

    private StarsHandle StarsHandle
    {
        get
        {
            return starHandle ?? new StarsHandle(starContainer);
        }
    }
    private FrameAvatarHandle FrameAvatarHandle
    {
        get
        {
            return frameAvatarHandle ?? new FrameAvatarHandle(partFrameAvatar);
        }
    }
    public Image ImgIcn
    {
        get { return imgIcon; }
    }
    public bool IsEquipped
    {
        get { return _isEquipped; }
    }

    /// <summary>
    /// Hooks the click before any Init runs. The seven empty-slot sprites are read by fixed index,
    /// so sprEmptys must hold at least seven entries or Awake throws.
    /// </summary>
    private void Awake()
    {
        btnChoose.onClick.AddListener(OnSelectItem);
        dicSprite.Add(EquipmentType.Weapon, sprEmptys[0]);
        dicSprite.Add(EquipmentType.Gloves, sprEmptys[1]);
        dicSprite.Add(EquipmentType.Boots, sprEmptys[2]);
        dicSprite.Add(EquipmentType.Armor, sprEmptys[3]);
        dicSprite.Add(EquipmentType.Necklace, sprEmptys[4]);
        dicSprite.Add(EquipmentType.Backpack, sprEmptys[5]);
        dicSprite.Add(EquipmentType.Hat, sprEmptys[6]);

        _isDestroy = false;
    }
    private void OnDestroy()
    {
        btnChoose.onClick.RemoveAllListeners();
        OnSelect = null;
        _isDestroy = true;
    }
    /// <summary>
    /// Stops the notify handler and kills tweens that target this component, which includes the
    /// endless shine loop started by ShinyLoop.
    /// </summary>
    private void OnDisable()
    {
        if (handleEquipNotify != null)
        {
            handleEquipNotify.OnDisable();
        }
        DOTween.Kill(this);
    }

    public void ProcessChangeEquip(bool isEquipped)
    {
        equippedTag.SetActive(isEquipped);
    }

    /// <summary>
    /// A null savedData shows an empty slot: icon, rarity, level and tag are hidden, zero stars are
    /// shown, and nothing is loaded. Otherwise the equipped tag shows whether heroData wears the
    /// item, and a new notify handler is created and enabled for it.
    /// </summary>
    public async void InitForHeroInventory(EquipmentDataModel savedData, HeroDataModel heroData = null)
    {
        this.SavedData = savedData;
        imgIcon.gameObject.SetActive(SavedData != null);
        imgRarity.gameObject.SetActive(SavedData != null);
        equippedTag.SetActive(SavedData != null);

        if (SavedData == null)
        {
            StarsHandle.Active(0);
            txtLevel.gameObject.SetActive(false);
            return;
        }

        txtLevel.gameObject.SetActive(true);
        txtLevel.text = $"lv{SavedData.level}";

        Data = content.GetEquipmentData(SavedData.ingame_id);

        // The icon and rarity sprites load one after the other; because the method is async void,
        // callers cannot await its completion.
        await SetIcon();

        await SetRarity();

        _isEquipped = equipInventory.IsEquipedByChar(savedData, heroData);
        equippedTag.SetActive(_isEquipped);
        handleEquipNotify = new HandleEquipNotify(SavedData, goNotify, false, EquipmentType.Undefined);
        handleEquipNotify.OnEnable();

        StarsHandle.Active(SavedData.rarity);
        SetGrayscale(false);
    }
    /// <summary>
    /// Takes the static data from the caller instead of looking it up by ingame_id.
    /// </summary>
    public async void InitInEquipmentSlot(EquipmentDataModel savedData, IEquipmentData data)
    {
        SavedData = savedData;
        this.Data = data;

        await SetIcon();

        await SetRarity();

        equippedTag.SetActive(false);

        StarsHandle.Active(SavedData.rarity);
        btnChoose.enabled = false;

        SetGrayscale(false);

        txtLevel.text = $"lv{SavedData.level}";
    }
    /// <summary>
    /// Inventory variant that also shows the avatar frame when any character wears the item.
    /// </summary>
    public async void InitForInventory(EquipmentDataModel savedData)
    {
        SavedData = savedData;
        Data = content.GetEquipmentData(SavedData.ingame_id);

        await SetIcon();

        await SetRarity();

        equippedTag.SetActive(false);

        StarsHandle.Active(SavedData.rarity);
        SetFrameAvatar();
        SetGrayscale(false);

        txtLevel.text = $"lv{SavedData.level}";
    }
    /// <summary>
    /// Fuse-panel variant drawn in grayscale. The button is disabled after SetGrayscale because
    /// SetGrayscale(true) leaves the button's state unchanged.
    /// </summary>
    public async void InitForFusePanel(EquipmentDataModel savedData)
    {
        SavedData = savedData;
        Data = content.GetEquipmentData(SavedData.ingame_id);

        await SetIcon();

        await SetRarity();

        equippedTag.SetActive(false);

        StarsHandle.Active(SavedData.rarity);
        SetGrayscale(true);
        btnChoose.enabled = false;

        txtLevel.text = $"lv{SavedData.level}";
    }

    /// <summary>
    /// Shows a reward preview from raw ids with no saved data, so the level is fixed at lv1 and the
    /// rarity comes from rarityId. Unlike the other Init methods it returns a Task, so callers can
    /// await the sprite loads.
    /// </summary>
    public async Task InitForReward(int id, int rarityId) {
        Data = content.GetEquipmentData(id);

        StarsHandle.Active(rarityId);

        txtLevel.text = $"lv{1}";

        // The shine is reset to 0 first so a reused tile shows no leftover shine; only rarity ids
        // of 4 or more start the looping sweep.
        if(shinyEffect != null) {
            shinyEffect.location = 0;
            if(rarityId >= 4) {
                ShinyLoop();
            }
        }

        await SetIcon();

        await SetRarity(rarityId);
    }

    /// <summary>
    /// Only the false case touches the button: false re-enables it, so a caller that wants a
    /// disabled button must disable it after this call.
    /// </summary>
    public void SetGrayscale(bool isGrayscale)
    {
        if (!isGrayscale)
        {
            btnChoose.enabled = true;
        }

        Material mat = isGrayscale ? matGrayscale : matDefault;
        imgRarity.material = mat;
        imgIcon.material = mat;
    }

    /// <summary>
    /// Tweens the shine location from 0 to 1 over 1.5 seconds and repeats without end (-1 loops);
    /// SetTarget(this) lets DOTween.Kill(this) in OnDisable stop it.
    /// </summary>
    private void ShinyLoop()
    {
        shinyEffect.location = 0;

        DOVirtual.Float(0, 1, 1.5f, (v) =>
        {
            shinyEffect.location = v;
        })
        .SetLoops(-1)
        .SetTarget(this);
    }
    /// <summary>
    /// The destroy check after the await keeps a late load from writing to a destroyed Image, and a
    /// null sprite keeps the previous icon.
    /// </summary>
    private async Task SetIcon()
    {
        Sprite sprite = await GraphicLoader.Instance.LoadSpriteAsync(Data.IconPath);

        if(_isDestroy) {
            return;
        }

        if (sprite != null)
        {
            imgIcon.sprite = sprite;
        }
    }
    private async Task SetRarity()
    {
        await SetRarity(SavedData.rarity);
    }

    /// <summary>
    /// Gets the rarity's equip icon path from the rarity service, then applies the same destroy and
    /// null checks as SetIcon.
    /// </summary>
    private async Task SetRarity(int rarityId) {
        //rarity mark
        IRarityData rarityData = rarityService.GetRarityData(rarityId);
        Sprite sprRarity = await GraphicLoader.Instance.LoadSpriteAsync(rarityData.EquipIconPath);

        if(_isDestroy) {
            return;
        }

        if (sprRarity != null)
        {
            imgRarity.sprite = sprRarity;
        }
    }


    /// <summary>
    /// Shows the frame if any character wears the item, or if the last InitForHeroInventory found
    /// it equipped on its hero.
    /// </summary>
    public void SetFrameAvatar()
    {
        FrameAvatarHandle.SetActive(IsEquipedByAnyChar || _isEquipped);
    }

    /// <summary>
    /// An empty tile shows imgEmpty with the current icon sprite and grays the rarity frame only;
    /// the icon's material is left unchanged.
    /// </summary>
    public void SetEmpty(bool isEmpty)
    {
        imgEmpty.gameObject.SetActive(isEmpty);
        imgIcon.gameObject.SetActive(!isEmpty);
        imgEmpty.sprite = imgIcon.sprite;

        Material mat = isEmpty ? matGrayscale : matDefault;
        imgRarity.material = mat;
    }
    public void SetLevel(int level)
    {
        txtLevel.text = $"lv{level}";
    }

    private void OnSelectItem()
    {
        OnSelect?.Invoke(SavedData);
    }

    private Dictionary<EquipmentType, Sprite> dicSprite = new Dictionary<EquipmentType, Sprite>();
}

/// <summary>
/// Thin wrapper that shows or hides the avatar frame object.
/// </summary>
public class FrameAvatarHandle
{
    public GameObject go;
    public FrameAvatarHandle(GameObject go)
    {
        this.go = go;
    }

    public void SetActive(bool isActive)
    {
        go.SetActive(isActive);
    }
}
