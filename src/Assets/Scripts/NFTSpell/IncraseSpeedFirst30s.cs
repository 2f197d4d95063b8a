/*
 * Behaves as IncraseAvade does, except that statModifierID reports 6.
 */
using UnityEngine;
using CombatSystem.GamePlay;
using CombatSystem.Content;
using CombatSystem.Core;

public class IncraseSpeedFirst30s : IncraseAvade
{
    public override int statModifierID => 6;
    public IncraseSpeedFirst30s(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner) 
    {
    }
}
