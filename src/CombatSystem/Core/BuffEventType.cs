namespace CombatSystem.Core
{
    public enum BuffEventType
    {
        /// <Summary>
        /// Cookie1: Wait
        /// </Summary>
        None, //0

        /// <Summary>
        /// Cookie1: Wait
        /// </Summary>
        Immediately,

        /// <Summary>
        /// Cookie1: Wait
        /// </Summary>
        BuffEnd,

        /// <Summary> Will trigger after the option added 
        /// Cookie1: IntervalTime
        /// </Summary>
        DelayTrigger,

        /// <Summary> Will trigger after the option added.
        /// Cookie1: Wait
        /// </Summary>
        BuffAdded,

        /// <Summary>Will trigger after the option lost.
        /// Cookie1: Wait
        /// </Summary>
        BuffLost,

        /// <Summary>Will trigger @BuffAdded(if buff type in condition) .
        /// Cookie1: Wait
        /// Cookie2: BuffConditionType(enum)
        /// Cookie3: BuffType(id in data)
        /// Cookie4: BuffLevel(id in data)
        /// </Summary>
        BuffTypeAdd,

        /// <Summary>Will trigger @BuffLost(if buff type in condition)  .
        /// Cookie1: Wait
        /// Cookie2: BuffConditionType(enum)
        /// Cookie3: BuffType(id in data)
        /// Cookie4: BuffLevel(id in data)
        /// </Summary>
        BuffTypeLost,

        /// <Summary>Will trigger after damaged succeed.
        /// Cookie1: Wait
        /// </Summary>
        GotHurt,

        /// <Summary>Will trigger after damaged by crit.
        /// Cookie1: Wait
        /// </Summary>
        GotCrit,

        /// <Summary>Will trigger after defense. (in Buff UI system this may be interpret as "Dodge")
        /// Cookie1: Wait
        /// </Summary>
        Blocked,

        /// <Summary>Will trigger after dodge.
        /// Cookie1: Wait
        /// </Summary>
        Evaded,

        /// <Summary>Will trigger the event after decreasing hp over 30%.
        /// Cookie1: PercentHP
        /// Cookie2: Damage type
        /// </Summary>
        GotVitalHit,

        /// <Summary>Will trigger after sending a damage.
        /// Cookie1: Wait
        /// </Summary>
        Attack,

        /// <Summary>Will trigger after range attack hit a character
        /// Cookie1: Wait
        /// </Summary>
        RangeAttackHit,
        
        /// <Summary>AttackMissed
        /// Cookie1: Wait
        /// </Summary>
        AttackMissed,
        
        /// <Summary>Will trigger criting enemy succeed.
        /// Cookie1: Wait
        /// </Summary>
        AttackCrit,

        /// <Summary>Kill
        /// Cookie1: Wait
        /// </Summary>
        Kill,

        /// <Summary>Will trigger killed enemy by crit.
        /// Cookie1: Wait
        /// </Summary>
        KillCrit,

        /// <Summary>Kill char
        /// Cookie1: Wait
        /// </Summary>
        KillPlayer,

        /// <Summary>Kill char by crit
        /// Cookie1: Wait
        /// </Summary>
        KillPlayerCrit,

        /// <Summary>TookDmgPercent
        /// Cookie1: Wait
        /// </Summary>
        TookDmgPercent,

        /// <Summary>Tick
        /// Cookie1: TickTime
        /// </Summary>
        Tick,

        /// <Summary>Trigger when buff added with stack.
        /// Cookie1: AmountToAdd
        /// </Summary>
        BuffAddWithStack,
        
        /// <Summary>Trigger when cast skill.
        /// Cookie1: Skill Slot Require
        /// </Summary>
        CastSkill,
        
        /// <Summary>Trigger when you levelUp
        /// Cookie1: Wait
        /// </Summary>
        NewLevel,
        
        /// <Summary> trigger when receive damage and die
        ///  Cookie1: Wait
        /// </Summary>
        OnCharacterDie,
        
        /// <Summary> Trigger when a melee normal attack hit 
        /// Cookie1: Wait
        /// Cookie2: Percentage chance for trigger
        /// </Summary>
        MeleeAttackHit, 

        /// <Summary> Trigger when cast a normal attack
        /// Cookie1: Cast Time
        /// </Summary>
        NormalAttackTriggerCast,
    }
}
