/// <summary>
/// Names six passive trigger kinds, matching ICharacterNFTSpell's TriggerAt* hooks, plus quest
/// statuses and the settable quest item data contract.
/// </summary>
public enum PassiveTriggerCondition
{
    TakeDamage,

    Reload,

    NormalAtk,

    LevelClear,

    Attack,

    StartGame
}

#region Quest
/// <summary>
/// Opened is 0, so the default QuestStatus is Opened.
/// </summary>
public enum QuestStatus
{
    Opened,

    Complete,

    RewardClaimed,

    Dormant
}

public interface IQuestItemData
{
    QuestStatus Status { get; set; }

    string Name { get; set; }

    int RewardItem { get; set; }

    int RewardItemCount { get; set; }

    int HardPoint { get; set; }

    int Process { get; set; }

    bool IsClaim { get; set; }

    string QuestID { get; set; }
}
#endregion
