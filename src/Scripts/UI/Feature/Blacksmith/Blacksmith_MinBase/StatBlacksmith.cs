/*
 * Shows a current and a next text pair for blacksmith upgrades. Init stores the saved item and its
 * data. SetMaxLevel then shows the level caps of the current and next rarity, or hides the object
 * when data is missing or rarity is already max. SetStat writes any two strings.
 */
using CombatSystem.Core;
using CombatSystem.Content;
using TMPro;
using UnityEngine;

public class StatBlacksmith : MonoBehaviour
{
    [SerializeField] private TMP_Text txtCurStat;
    [SerializeField] private TMP_Text txtNextStat;
    
    EquipmentDataModel SavedData;
    IEquipmentData Data;
    IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();
    /// <summary>
    /// Reads SavedData, so it is safe only after the null check in SetMaxLevel.
    /// </summary>
    bool IsMaxRarity => rarityService.IsMaxRarity(SavedData.rarity);

    public void Init(EquipmentDataModel savedData, IEquipmentData data)
    {
        SavedData = savedData;
        Data = data;
    }

    public void SetMaxLevel()
    {
        if (SavedData == null || Data == null || IsMaxRarity)
        {
            gameObject.SetActive(false);
            return;
        } 
        int curLevel = rarityService.GetRarityData(SavedData.rarity).MaxLevelUnlock;
        // For example, rarity 2 with a cap of 30 and rarity 3 with a cap of 40 show "Max lv.30"
        // and "Max lv.40".
        int nextLevel = rarityService.GetRarityData(SavedData.rarity + 1).MaxLevelUnlock;

        txtCurStat.text = $"Max lv.{curLevel}";
        txtNextStat.text = $"Max lv.{nextLevel}";
    }

    /// <summary>
    /// Set stat string
    /// </summary>
    public void SetStat(string curStat, string nextStat)
    {
        // Null inputs become empty text.
        txtCurStat.text = curStat ?? "";
        txtNextStat.text = nextStat ?? "";
    }
}
