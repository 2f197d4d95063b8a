/*
 * Configures IncreaseStatLower30HP for stat ID 6, with the bonus written to the flat BaseBonus.
 */
using CombatSystem.Core;
using UnityEngine;

public class IncreaseSpeedWhenLower30HP : IncreaseStatLower30HP
{
    public override int statModifierID => 6;

    public override bool isFlat => true;

    public IncreaseSpeedWhenLower30HP(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner) { }
}
