/*
 * A Unity asset holding one passive spell's settings, created from the
 * ScriptableContent/NFTSpellData menu and read through INFTPassiveSpellData; field: SerializeField
 * makes Unity serialize each auto-property's backing field so it can be edited in the Inspector.
 */
using CombatSystem.GamePlay;
using UnityEngine;


[CreateAssetMenu(fileName = "NFTSpellData", menuName = "ScriptableContent/NFTSpellData", order = 0)]
public class NFTSpellPassiveData : ScriptableObject, INFTPassiveSpellData
{
    [field: SerializeField]
    public int ID { get; set; }
    [field: SerializeField]
    public string Description { get; set; }
    [field: SerializeField]
    public string Name { get; set; }
    [field: SerializeField]
    public string IconPath { get; set; }
    [field: SerializeField]
    public string TriggerConditionDesc { get; set; }
    /// <summary>
    /// IncraseAvade and IncreaseDefWhenTakeDamage read only this rarity value, multiplied by 0.01.
    /// </summary>
    [field: SerializeField]
    public int sRarityValue { get; set; }
    [field: SerializeField]
    public int ssRarityValue { get; set; }
    [field: SerializeField]
    public int ssrRarityValue { get; set; }
    [field: SerializeField]
    public int ssrpRarityValue { get; set; }
    [field: SerializeField]
    public PassiveTriggerCondition TriggerCondition { get; set; }
    [field: SerializeField]
    public bool isUpdate { get; set; }
    
}
