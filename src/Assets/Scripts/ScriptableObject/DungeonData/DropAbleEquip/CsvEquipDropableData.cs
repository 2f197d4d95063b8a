/*
 * Settable properties that implement IEquipDropableData. Item ids, limits, rarities, rarity
 * percents and drop percents are each kept as one string, beside a minimum drop level, first-time
 * fields and ids.
 */
using CombatSystem.Core;
using UnityEngine;

public class CsvEquipDropableData : IEquipDropableData {
    public string ItemIds { get; set; }
    public string LimitAmounts { get; set; }
    public string Rarities { get; set; }
    public string PercentRarities { get; set; }
    public string DropPercents { get; set; }
    public int MinLevelDrop { get; set; }
    public bool IsFirstTimeArchive { get; set; }
    public int LevelFirstTimeArchive { get; set; }
    public int DungeonId { get; set; }
    public int ID { get; set; }
}
