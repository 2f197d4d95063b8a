/*
 * Settable properties that implement IAchivementData: one achievement's key, id, type,
 * description, reward id and amount, points and order.
 */
using CombatSystem.Core;
using UnityEngine;


public class CsvAchivementData :IAchivementData
{
    public int Key { get; set; }
    public string Id { get; set; }

    public AchivementType AchivementType { get; set; }
    public string Description { get; set; }
    public int RewardId { get; set; }
    public int RewardAmount { get; set; }
    public int AchivementPoint { get; set; }
    public int IdOrder { get; set; }
}
