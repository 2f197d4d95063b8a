/*
 * Settable properties that implement ICoinDropableData: dungeon, floor and record ids, plus the
 * coin drop count and coin amount with their offsets and min/max bounds.
 */
using CombatSystem.Core;
using UnityEngine;

public class CsvCoinDropableData : ICoinDropableData
{
    public int DungeoFloor { get; set; }
    public int CoinDropNumber { get; set; }
    public int CoinDropOffset { get; set; }
    public int CoinAmount { get; set; }
    public float CoinAmountOffset { get; set; }
    public int CoinAmountMin { get; set; }
    public int CoinAmountMax { get; set; }
    public int DungeonId { get; set; }
    public int ID { get; set; }
}
