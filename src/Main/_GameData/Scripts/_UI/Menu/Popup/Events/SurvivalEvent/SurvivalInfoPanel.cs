/*
 * Survival event info panel that adds no members to BaseEventInfoPanel.
 */
using LevelEditor.Core;
using UI;
using UnityEngine;

public class SurvivalInfoPanel : BaseEventInfoPanel
{
}
