/*
 * Serializable pair of a controller name and a spell indicator prefab, storable in
 * Unity-serialized fields.
 */
using System;
using CombatSystem.GamePlay;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public struct SpellIndicatorControllerInfo
{
    public string controllerName;
    public BaseSpellIndicator indicatorPrefab;
}
