/*
 * Declares the result properties used for racing event runs. They add no fields and pass every
 * argument straight to GameResultWindowProperties, so a GameResultWindow handles them like the
 * base type.
 */
using System;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using DarkTonic.MasterAudio;
using deVoid.UIFramework;
using Doozy.Runtime.UIManager.Containers;
using EnhancedUI.EnhancedScroller;
using Helper.Singleton;
using LevelEditor.Core;
using RacingEvent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CombatSystem.Databases.MusicDatabase;
using static CombatSystem.Databases.SceneManagerDatabase;
using static CombatSystem.Databases.SoundDatabase;

[Serializable]
public class RacingEventGameResultWindowProperties : GameResultWindowProperties
{

    /// <summary>
    /// The three callbacks default to null; the base window invokes them with null checks, so an
    /// omitted one is skipped when its button is pressed.
    /// </summary>
    public RacingEventGameResultWindowProperties(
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
