/*
 * Fills a small reward tile from an ItemRewardData. It turns the item ID into a string and picks
 * an icon path from content data and a frame path from the rarity service, both by the ID's
 * category. It then loads the two sprites one after the other and formats the quantity. Any
 * failure is logged and swallowed, and fields not yet assigned keep what they showed before.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using Cysharp.Threading.Tasks;
using CombatSystem.GamePlay;
using CombatSystem.Core;

public class ItemUISmallReward : MonoBehaviour
{
    [SerializeField] private Image imgFrame;
    [SerializeField] private Image imgIcon;
    [SerializeField] private TMP_Text txtQuantity;

    /// <summary>
    /// The icon is awaited before the frame, so a failed icon load leaves both sprites and the
    /// quantity unchanged.
    /// </summary>
    public async UniTask LoadData(ItemRewardData data)
    {
        try
        {
            string strItemID = data.ItemID.ToString();
            var iconPath = GetItemIconPath(strItemID);
            var rarityPath = GetRarityIconPath(strItemID, data.ItemRarity);
            imgIcon.sprite = await GraphicLoader.Instance.LoadSpriteAsync(iconPath);
            imgFrame.sprite = await GraphicLoader.Instance.LoadSpriteAsync(rarityPath);
            txtQuantity.text = data.ItemValue.FormatTokenSemicolon();
        }
        catch (Exception e)
        {
            Logger.LogException(e);
            Debug.LogError(e.Message);
        }
    }

    private IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();
    /// <summary>
    /// Equipment and game items both use the equipment frame and characters use the hero frame. An
    /// unknown rarity, or an ID in none of the three categories, gives an empty path.
    /// </summary>
    private string GetRarityIconPath(string itemId, int rarityId)
    {
        var rarity = rarityService.GetRarityData(rarityId);
        if (rarity == null) return "";
        string path = "";
        if (GameItemIDHelper.IsEquipmentId(itemId))
        {
            path = rarity.EquipIconPath;
        }
        else if (GameItemIDHelper.IsGameItemId(itemId))
        {
            path = rarity.EquipIconPath;
        }
        else if (GameItemIDHelper.IsCharacterId(itemId))
        {
            path = rarity.HeroIconPath;
        }
        return path;
    }

    /// <summary>
    /// Categories are checked in the order equipment, game item, character, and the first match
    /// wins. An ID in none of them gives an empty path.
    /// </summary>
    private string GetItemIconPath(string itemId)
    {
        string path = "";
        if(GameItemIDHelper.IsEquipmentId(itemId))
        {
            path = CombatSystem.Content.ContentManager.Instance.GetEquipmentData(itemId.ConvertFromString()).IconPath;
        }
        else if(GameItemIDHelper.IsGameItemId(itemId))
        {
            var data = CombatSystem.Content.ContentManager.Instance.GetGameItem(itemId.ConvertFromString());
            rarityService.GetRarityData((int)data.Rarity);
            path = data.IconPath;
        }
        else if(GameItemIDHelper.IsCharacterId(itemId))
        {
            path = CombatSystem.Content.ContentManager.Instance.GetCharacterData(itemId.ConvertFromString()).IconPath;
        }
        return path;
    }
}
