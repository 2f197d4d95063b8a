/*
 * Configures IncreaseStatLower30HP for stat ID 2, with the bonus written as a percent (isFlat
 * false).
 */
using CombatSystem.Core;
using UnityEngine;

public class IncreaseAttackLower30HP : IncreaseStatLower30HP
{
    public override int statModifierID => 2;

    public override bool isFlat => false;

    public IncreaseAttackLower30HP(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner) {}
}
