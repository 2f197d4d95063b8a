/*
 * Reward slot that shows one game item's icon, a rarity frame and an amount. SetData turns the
 * item id into two texture paths via the content and rarity services, then starts both texture
 * loads without awaiting them. The amount text is set at once, and each image is set when its
 * texture arrives.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopRazerRewardItem : MonoBehaviour
{
    [SerializeField] private RawImage rarityImage;
    [SerializeField] private RawImage iconImage;
    [SerializeField] private TextMeshProUGUI amountText;

    private async void ApplyIconTexture(string iconPath)
    {
        var texture = await GraphicLoader.Instance.LoadTextureAsync(iconPath);
        iconImage.texture = texture;
    }

    private async void ApplyRarityTexture(string rarityPath)
    {
        var texture = await GraphicLoader.Instance.LoadTextureAsync(rarityPath);
        rarityImage.texture = texture;
    }

    private string GetIconPath(string id)
    {
        // The id must be an integer string; int.Parse throws on anything else.
        return ContentManager.Instance.GetGameItem(int.Parse(id)).IconPath;
    }

    private string GetRarirtyPath(string id)
    {
        var gameItem = ContentManager.Instance.GetGameItem(int.Parse(id));
        var rarityData = ServiceManager.Instance.GetService<IRarityService>().GetRarityData((int)gameItem.Rarity);
        // With no rarity data for the item, an empty path is returned instead of failing.
        if (rarityData == null) return string.Empty;
        return rarityData.EquipIconPath;
    }

    public void SetData(string id, int amount)
    {
        // Both loads are async void, so the order in which the two images update is not fixed.
        ApplyIconTexture(GetIconPath(id));
        ApplyRarityTexture(GetRarirtyPath(id));
        amountText.text = amount.ToString();
    }
}
