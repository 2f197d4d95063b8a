/*
 * Fills one reward cell of an EnhancedScroller: the amount text and claimed mark are set at once,
 * then the icon and frame sprites are loaded one after the other through GraphicLoader and applied
 * only if the cell still exists. A load that fails or has no path leaves that image's current
 * sprite in place. The highlight is switched on its own through TurnOnRewardSlot.
 */
using System;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// A reward slot of a scroller: icon, rarity frame, amount, a claimed mark and a "can claim" highlight.
public class RewardItem : EnhancedScrollerCellView
{
    [SerializeField] private Image imgIcon;
    [SerializeField] private Image imgFrame;
    [SerializeField] private TMP_Text txtAmount;
    [SerializeField] private GameObject objClaimed;
    [SerializeField] private GameObject objRewardSlotOn;

    public async UniTask SetData(string iconPath, string frameOrRarityPath, int amount, bool isClaimed)
    {
        if (txtAmount != null) txtAmount.text = amount.FormatTokenSemicolon();
        if (objClaimed != null) objClaimed.SetActive(isClaimed);
        var icon = await LoadSprite(iconPath);
        // The await can outlive the cell, and Unity's overloaded == makes a destroyed component
        // equal null, so the method stops before touching its images.
        if (this == null) return;
        if (icon != null && imgIcon != null) imgIcon.sprite = icon;
        var frame = await LoadSprite(frameOrRarityPath);
        if (this == null) return;
        if (frame != null && imgFrame != null) imgFrame.sprite = frame;
    }

    public void TurnOnRewardSlot(bool isOn)
    {
        if (objRewardSlotOn != null) objRewardSlotOn.SetActive(isOn);
    }

    private static async UniTask<Sprite> LoadSprite(string path)
    {
        if (string.IsNullOrEmpty(path) || GraphicLoader.Instance == null) return null;
        try
        {
            return await GraphicLoader.Instance.LoadSpriteAsync(path);
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[RewardItem] cannot load '{path}': {e.Message}");
            return null;
        }
    }
}
