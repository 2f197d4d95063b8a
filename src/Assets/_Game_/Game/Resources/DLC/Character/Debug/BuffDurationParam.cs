/*
 * A plain value type that bundles an active flag, a spell and a duration, set by its constructor.
 */
using CombatSystem.GamePlay;
using UnityEngine;

public struct BuffDurationParam
{
    public bool isActive;
    public Spell spell;
    public float duration;
    public BuffDurationParam(bool isActive, Spell spell, float duration)
    {
        this.isActive = isActive;
        this.spell = spell;
        this.duration = duration;
    }
}
