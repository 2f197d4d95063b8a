/*
 * Configures IncreaseStatLower30HP for stat ID 5, with the bonus written to the flat BaseBonus.
 */
using CombatSystem.Core;
using UnityEngine;

public class IncreaseCritRateLower30HP : IncreaseStatLower30HP
{
    public override int statModifierID => 5;

    public override bool isFlat => true;

    public IncreaseCritRateLower30HP(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner) { }
}
