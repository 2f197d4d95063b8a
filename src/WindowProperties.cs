/*
 * Carries the spells and stats handed to the hero detail window, which reads stats to fill its
 * list.
 */
using CombatSystem.Core;
using deVoid.UIFramework;
using static ModifiedGridListView;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class HeroMoreDetailWindowProperties : WindowProperties
{
    public ISpellData[] spells;
    public IStat[] stats;

    public HeroMoreDetailWindowProperties(
        ISpellData[] spells,
        IStat[] stats)
    {
        this.spells = spells;
        this.stats = stats;
    }
}
