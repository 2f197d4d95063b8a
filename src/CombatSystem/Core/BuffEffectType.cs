namespace CombatSystem.Core
{
    public enum BuffEffectType
    {
        None,
        Damage, //Cookie1: Damage Element, Cookie2: DecreaseByHpPercent, Cookie3: MajorCauseType

        Heal, //Cookie2: IncreaseByHpPercent, Cookie3: MajorCauseType
        SummonNpc, //Cookie1: Summon npc ID
        Reloading, //vfx: reloading
        ResistBuff, //Cookie1: BuffID to Resist
        ResistBuffType, //Cookie1: BuffType to Resist
        StatAdjust, //Cookie1: Stat ID to Adjust, Cookie2: Value to Adjust, Cookie3: Adjust type (0: Flat, 1: Percent)
        CastSkill, //Cookie1: SkillID to Cast
        Undead, //Cookie1: On Death Percent
        Cooldown, //Cookie1: Cooldown per skill id, Cookie2: Cushion time per skill id, Cookie4: weaponSpellType
        ModelSwap, //Cookie1: BonusID to swap
        Knock, //Cookie1: Knock type onAdded,...
        AddBuff, //Cookie1: Buff ID, Cookie2: delay
        Aura, //Cookie1: Aura ID to Summon
        SkillSwap, //Cookie1: Skill Gun ID to Swap, Cookie2: InputType to Swap, Cookie3: weaponSpellType
        Invisible,
        CastBullet, //Cookie1: Skill Gun ID to Cast Bullet with
        AddNewSpell, //Cookie1: Skill ID to Add
        WeaponAttachment, //Cookie1: External Bone Part, Cookie2: External Body Part, Cookie3: Turn Off While In Gun Mode
        NormalAttackVfxAttachment, //Cookie1: External Bone Part, Cookie2: External Body Part, Cookie3: Turn Off While In Gun Mode
        KnockBack, //Distance Knock Back
        Stun, 
        UpgradeSpell = 22,
    }
}
