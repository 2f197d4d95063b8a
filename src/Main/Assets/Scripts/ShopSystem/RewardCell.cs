/*
 * Fills one reward cell from content data. Each public Init looks the id up in ContentManager,
 * writes the amount and the name, then loads the icon and the rarity frame through GraphicLoader,
 * one after the other. When the lookup finds nothing, the cell keeps only its amount text. The
 * frame path comes from the rarity service when one is registered; otherwise no frame is loaded
 * and the frame image is left as it was.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// One reward icon: a game item with its amount, an equipment with its rarity frame, a hero or guild trophies.
public class RewardCell : MonoBehaviour
{
    [SerializeField] private Image imgIcon;
    [SerializeField] private Image imgRarity;
    [SerializeField] private TMP_Text txtAmount;
    [SerializeField] private TMP_Text txtName;
    [SerializeField] private GameObject objClaimed;
    [SerializeField] private Sprite trophySprite;

    /// <summary>
    /// This is null when ServiceManager or its service map is missing, or when IRarityService is
    /// not registered, so GetService is never called for a service that is absent.
    /// </summary>
    private IRarityService RarityService =>
        ServiceManager.Instance != null && ServiceManager.Instance.services != null && ServiceManager.Instance.services.ContainsKey(typeof(IRarityService))
            ? ServiceManager.Instance.GetService<IRarityService>()
            : null;

    private static ContentManager Content => ContentManager.Instance;

    public async UniTask InitGameItem(int id, int count)
    {
        // SetAmount also blanks the name, so the name must be set after it, as every Init here
        // does.
        SetAmount(count.FormatTokenSemicolon());
        var item = Content != null ? Content.GetGameItem(id) : null;
        if (item == null) return;
        SetName(item.Name);
        // The frame uses the item's own rarity, while InitEquip takes the rarity from its caller.
        await SetSprites(item.IconPath, RarityService?.GetRarityData((int)item.Rarity)?.EquipIconPath);
    }

    public async UniTask InitEquip(int id, int rarity)
    {
        SetAmount("");
        var equipment = Content != null ? Content.GetEquipmentData(id) : null;
        if (equipment == null) return;
        SetName(equipment.Name);
        await SetSprites(equipment.IconPath, RarityService?.GetRarityData(rarity)?.EquipIconPath);
    }

    public UniTask InitHero(int id)
    {
        return InitCharacter(id, false);
    }

    public UniTask InitBigHero(int id)
    {
        return InitCharacter(id, true);
    }

    public void SetTrophy(int trophies)
    {
        SetAmount(trophies.FormatTokenSemicolon());
        SetName("Guild Trophy");
        if (imgIcon != null && trophySprite != null) imgIcon.sprite = trophySprite;
    }

    public void SetClaim(bool isClaimed)
    {
        if (objClaimed != null) objClaimed.SetActive(isClaimed);
    }

    private async UniTask InitCharacter(int id, bool big)
    {
        SetAmount("");
        var character = Content != null ? Content.GetCharacterData(id) : null;
        if (character == null) return;
        SetName(character.CharacterName);
        // A big cell shows the avatar and a normal cell shows the icon; both use the hero frame of
        // the character's rarity.
        await SetSprites(big ? character.AvatarPath : character.IconPath, RarityService?.GetRarityData(character.RarityId)?.HeroIconPath);
    }

    private void SetAmount(string amountText)
    {
        if (txtAmount != null) txtAmount.text = amountText;
        SetName("");
    }

    private void SetName(string value)
    {
        if (txtName != null) txtName.text = value ?? "";
    }

    private async UniTask SetSprites(string iconPath, string rarityPath)
    {
        var icon = await LoadSprite(iconPath);
        // Unity's == reports a destroyed object as null. A cell destroyed while a sprite loads,
        // for example when its popup rebuilds, stops here before touching its images.
        if (this == null) return;
        if (icon != null && imgIcon != null) imgIcon.sprite = icon;
        var frame = await LoadSprite(rarityPath);
        if (this == null) return;
        if (frame != null && imgRarity != null) imgRarity.sprite = frame;
    }

    private async UniTask<Sprite> LoadSprite(string path)
    {
        // An empty path or a missing loader gives null without any load. A failed load is logged
        // and also gives null, so SetSprites keeps the current sprite.
        if (string.IsNullOrEmpty(path) || GraphicLoader.Instance == null) return null;
        try
        {
            return await GraphicLoader.Instance.LoadSpriteAsync(path);
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[RewardCell] cannot load '{path}': {e.Message}");
            return null;
        }
    }
}
