/*
 * Fills a detail panel for one owned inventory item from its saved id and count.
 */
using CombatSystem.Core;
using CombatSystem.Content;
using UnityEngine;
using TMPro;

public class PanelGameItemDetail : MonoBehaviour
{
    [SerializeField] private PartItemUpgradeMat partItemUpgardeMat;
    [SerializeField] private TMP_Text txtName;
    [SerializeField] private TMP_Text txtDescription;
    [SerializeField] private TMP_Text txtAmount;
    private ContentManager content
    {
        get { return ContentManager.Instance; }
    }
    private IRarityService rarityService
    {
        get { return ServiceManager.Instance.GetService<IRarityService>(); }
    }
    public void Init(SavedInventoryItem saveData)
    {
        IGameItem gameItem = content.GetGameItem(saveData.id);

        // An unknown id returns before any field is written, so the panel keeps whatever it showed
        // before.
        if(gameItem == null)
        {
            return;
        }

        partItemUpgardeMat.Init(saveData);
        txtName.text = gameItem.Name;
        txtDescription.text = gameItem.Description;

        IRarityData rarityData = rarityService.GetRarityData((int)gameItem.Rarity);
        // The name colour follows the item's rarity only when the rarity service returns data for
        // it; otherwise the previous colour stays.
        if(rarityData != null)
        {
            txtName.color = rarityData.color;
        }    


        // For example, a count of 3 shows "Own: 3".
        txtAmount.text = $"Own: {saveData.count}";
    }

}
