/*
 * Shows a normal inventory item's name, description, owned count and material part, with the name
 * colored by the item's rarity.
 */
using UnityEngine;
using TMPro;
using CombatSystem.Content;

public class NormalItemInfoPanel : BasePanel
{
    [SerializeField] private PartItemUpgradeMat partItemUpgardeMat;
    [SerializeField] private TMP_Text txtName;
    [SerializeField] private TMP_Text txtDescription;
    [SerializeField] private TMP_Text txtAmount;

    public void Setup(SavedInventoryItem saveData)
    {
        var item = ContentManager.Instance.GetGameItem(saveData.id);
        // An unknown ID returns early, so the panel keeps whatever it showed before.
        if (item == null)
        {
            return;
        }

        partItemUpgardeMat.Init(saveData);
        txtName.text = item.Name;
        txtDescription.text = item.Description;

        // The name keeps its current color when no rarity data is found for the item's rarity.
        var rarityData = CombatSystem.Core.ServiceManager.Instance
            .GetService<CombatSystem.Core.IRarityService>()
            .GetRarityData((int)item.Rarity);
        if (rarityData != null)
        {
            txtName.color = rarityData.color;
        }

        txtAmount.text = $"Own: {saveData.count}";
    }
}
