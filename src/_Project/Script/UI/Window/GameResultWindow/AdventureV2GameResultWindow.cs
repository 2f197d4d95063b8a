/*
 * Extends the standard result window for Adventure V2 runs by also showing the challenge id and a
 * rank. The properties subclass adds challengeId and rank, but its constructor does not take them,
 * so they must be assigned after construction. The window reads them after the base setup has
 * applied the shared result fields.
 */
using System;
using CombatSystem.Content;
using DarkTonic.MasterAudio;
using deVoid.UIFramework;
using Doozy.Runtime.UIManager.Containers;
using EnhancedUI.EnhancedScroller;
using Helper.Singleton;
using LevelEditor.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CombatSystem.Databases.MusicDatabase;
using static CombatSystem.Databases.SceneManagerDatabase;
using static CombatSystem.Databases.SoundDatabase;

[Serializable]
public class AdventureV2GameResultWindowProperties : GameResultWindowProperties
{
    public int challengeId;
    public int rank;

    public AdventureV2GameResultWindowProperties(
        int playedCharacterId,
        bool isGameWon,
        int floorPassed,
        float damageGain,
        float time,
        RewardGameItemData[] rewardItems,
        RewardEquipmentData[] rewardEquipments,
        Action goToHomeCallback = null,
        Action retryCallback = null,
        Action goToUpgradeHero = null) : base(playedCharacterId, isGameWon, floorPassed,
        damageGain, time, rewardItems, rewardEquipments, goToHomeCallback, retryCallback, goToUpgradeHero)
    {
    }
}

public class AdventureV2GameResultWindow : GameResultWindow
{
    private AdventureV2GameResultWindowProperties windowProperties;

    [SerializeField]
    private RankComponent rankComponent;

    [SerializeField]
    private TMP_Text txtChallenge;

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();

        // A direct cast, so properties of another type throw instead of giving null; the check
        // below catches only absent properties.
        windowProperties = (AdventureV2GameResultWindowProperties)Properties;

        if (windowProperties == null) return;
        this.txtChallenge.text = windowProperties.challengeId.ToString();

        rankComponent.SetRank(windowProperties.rank);
    }
}
