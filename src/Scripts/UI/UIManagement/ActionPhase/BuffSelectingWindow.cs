/*
 * Data handed to the buff selecting window. It carries the buffs on offer, those already
 * collected, level and experience progress, a callback for the chosen buff, and a reroll payment
 * config with limits, prices, counts and request callbacks. SetBossGuild attaches a boss guild
 * dungeon config and turns on isShowAds in the same call.
 */
using System;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;
using deVoid.UIFramework;
using deVoid.Utils;
using LanguageSystem;
using LevelEditor.Core;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BuffSelectingWindowPayingConfig
{
    public string rerollID;
    public int rerollLimit;
    public bool allowAdsReroll;
    public bool allowGemReroll;
    public string adsItemName;
    public int rerollAdPrice;
    public int rerolGemPrice;
    public int currentRerolled;
    public int currentWatchAdRerolled;
    /// <summary>
    /// These actions stay null unless the caller assigns them.
    /// </summary>
    public Action OnRerollRequested;
    public Action OnReqestWatchAd;
}

[Serializable]
public class BuffSelectingWindowProperties : WindowProperties
{
    public BuffSelectingWindowPayingConfig rerollPaymentConfig;

    public Action<IDungeonBuffConfig> selectBuffCallback;
    public IDungeonBuffConfig[] buffs;
    public IDungeonBuffConfig[] collectedBuffs;
    public int currentLevel;
    public float currentLevelProgress;
    public float currentMaxLevelProgress;
    public bool showExpProgressBar;
    public int playingCharacterId;
    public IBossGuildDungeonConfig bossGuildConfig;
    public bool isShowAds = false;

    /// <summary>
    /// rerollPaymentConfig, playingCharacterId and bossGuildConfig are not set here and keep null
    /// or 0 until assigned separately. isShowAds stays false until SetBossGuild is called. showExp
    /// is stored as showExpProgressBar.
    /// </summary>
    public BuffSelectingWindowProperties(IDungeonBuffConfig[] buffs, IDungeonBuffConfig[] collectedBuffs,
        int currentLevel, float currentLevelProgress, float currentMaxLevelProgress, bool showExp,
        Action<IDungeonBuffConfig> selectBuffCallback)
    {
        this.selectBuffCallback = selectBuffCallback;
        this.buffs = buffs;
        this.collectedBuffs = collectedBuffs;
        this.currentLevel = currentLevel;
        this.currentLevelProgress = currentLevelProgress;
        this.currentMaxLevelProgress = currentMaxLevelProgress;
        this.showExpProgressBar = showExp;
    }

    public void SetBossGuild(IBossGuildDungeonConfig confg)
    {
        isShowAds = true;
        this.bossGuildConfig = confg;
    }
}
