/*
 * Carries what the pause window reads: the collected buffs for the skill grid, plus continue and
 * exit callbacks that HideInInspector keeps out of the Inspector.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using deVoid.UIFramework;
using CombatSystem.Content;
using CombatSystem.Core;
using EnhancedUI.EnhancedScroller;
using UnityEngine.Events;
using TMPro;
using LevelEditor.Core;

[Serializable]
public class GamePauseWindowProperties : WindowProperties
{
	public IDungeonBuffConfig[] collectedBuffs;
	public IDungeonRewardConfig[] dungeonRewards;
	[HideInInspector]
	public Action exitCallback;
	[HideInInspector]
	public Action continueCallback;
}
