/*
 * Displays one inventory grid entry as either an equipment item or a game item, tracks whether it
 * is highlighted, and reports clicks. UpdateContent hides both item views and shows the one that
 * matches the data. It restores the highlight from the shared Context selection, or in extract
 * mode from the item's own IsChoose flag. A click records the item as the Context selection,
 * clears the equipment's new flag on the server, then invokes the Context callback.
 */
using System;
using Coffee.UIExtensions;
using DG.Tweening;
using FancyScrollView;
using UnityEngine;
using UnityEngine.UI;

public class InventoryCell : FancyGridViewCell<InventoryItemData, InventoryContext>
{
    [SerializeField] HeroEquipmentItem heroEquipItem;
    [SerializeField] PartItemUpgradeMat gameItem;
    [SerializeField] Button btnClick;
    [SerializeField] Image imgChoose;
    [SerializeField] Image imgNotify;

    [Header("Vfx level up")]
    [SerializeField] ParticleSystem vfxLevelUp;
    [SerializeField] ShinyEffectForUGUI vfxShiny;

    public InventoryItemData Data;
    public HeroEquipmentItem HeroEquipItem => heroEquipItem;
    public PartItemUpgradeMat GameItem => gameItem;
    private bool isExtractMode => InventoryWindow.IsExtractMode;
    public override void Initialize()
    {
        base.Initialize();
        btnClick.onClick.AddListener(ClickAsync);
    }

    public override void UpdateContent(InventoryItemData itemData)
    {
        Data = itemData;
        bool clickFirst = false;
        if (!isExtractMode)
        {
            if (Context.SelectedData == null)
            {
                // With nothing selected yet, the cell at index 0 clicks itself so the first item
                // becomes the selection; this click runs at the end, after the views have been
                // filled for the new data.
                if (Index == 0)
                    clickFirst = true;
            }
            else
            {
                // An empty cell never shows the highlight, even when it matches the selection.
                bool isActive = Context.SelectedData == itemData && !IsEmpty();
                ActiveChoose(isActive);
            }
        }
        else
        {
            //reload by saved state
            ActiveChoose(Data.IsChoose);
        }

        heroEquipItem.gameObject.SetActive(false);
        gameItem.gameObject.SetActive(false);
        imgNotify.gameObject.SetActive(false);
        //init through type
        if (itemData.EquipmentSaveData != null)
        {
            heroEquipItem.gameObject.SetActive(true);
            heroEquipItem.InitForInventory(itemData.EquipmentSaveData);
            imgNotify.gameObject.SetActive(itemData.EquipmentSaveData.IsNew);
        }
        else
        {
            // An id of -1 marks no game item, so with no equipment either, the cell stays blank.
            if (itemData.GameItemSaveData.id != -1)
            {
                gameItem.gameObject.SetActive(true);
                gameItem.Init(itemData.GameItemSaveData);
                imgNotify.gameObject.SetActive(itemData.GameItemSaveData.isNew);
            }
        }
        if (clickFirst)
            ClickAsync();
    }

    public void ActiveChoose(bool isActive)
    {
        imgChoose.gameObject.SetActive(isActive);
        // Writing IsChoose back into the data lets extract mode restore highlights when cells are
        // reused for other items.
        Data.IsChoose = isActive;
    }

    public void ActiveChoose()
    {
        ActiveChoose(!Data.IsChoose);
    }
    public void ReloadData(EquipmentDataModel data)
    {
        heroEquipItem.InitForInventory(data);
    }
    async private void ClickAsync()
    {
        // The selection is recorded before the empty check, so clicking an empty cell still
        // replaces the previous selection but fires no callback.
        Context.SelectedData = Data;
        if (IsEmpty()) return;

        if (heroEquipItem.gameObject.activeSelf)
        {
            if (heroEquipItem.SavedData.is_new)
            {
                // The local flag is cleared only after the request completes; callers of this
                // async void method do not wait for it.
                await APIManager.Data.EquipmentViewModel.PostEquipIsNew(heroEquipItem.SavedData.id, false);
                heroEquipItem.SavedData.is_new = false;
            }
        }
        imgNotify.gameObject.SetActive(false);
        Context.OnCellClicked?.Invoke(this);
    }
    public bool IsEmpty()
    {
        return Data.EquipmentSaveData == null && Data.GameItemSaveData.id == -1;
    }

    public void PlayLevelUpVfx()
    {
        if (vfxLevelUp.isPlaying)
        {
            vfxLevelUp.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
        vfxLevelUp.Play(true);
        vfxShiny.location = 0;
        heroEquipItem.ImgIcn.material = vfxShiny.effectMaterial;

        // Killing tweens targeted at this cell cancels any unfinished shine sweep before a new one
        // runs location from 0 to 1 over 1.1 seconds.
        DOTween.Kill(this);
        DOVirtual.Float(0, 1, 1.1f, v => vfxShiny.location = v).SetTarget(this);
    }
}
