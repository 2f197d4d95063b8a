/*
 * Contract for a combat unit that can be damaged, healed, buffed, killed and made to cast spells.
 * It combines game-object, graphics, per-frame, fixed-step and passive-extension roles. Character,
 * monster and stat data arrive through separate Load methods. Spells live in a byte-keyed slot
 * dictionary and can be looked up by slot or ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IAttackableUnit : IGameObject, IGraphicObject, IUpdate, IFixedUpdate, IPassiveExtension
    {
        #region Variables

        /// <summary>
        /// IsDead is read-only, while the other life-state switches below are settable from
        /// outside.
        /// </summary>
        bool IsDead { get; }
        bool IsForcedDie { get; set; }
        bool IsUndying { get; set; }
        bool GodMode { get; set; }
        bool OneShotKill { get; set; }
        bool UnlimitedSpellBullet { get; set; }

        ICharacterStats Stats { get; }
        ICharacterBuff CharacterBuff { get; }
        ICharacterStatus Status { get; }
        ICharacterData CharData { get; }
        IMonsterData MonsterData { get; }
        ISpellCaster SpellCaster { get; }
        ICharacterHeadUI HeadUI { get; }
        /// <summary>
        /// The only component here with a setter, so the NFT spell component can be swapped.
        /// </summary>
        ICharacterNFTSpell CharacterNFTSpell { get; set; }
        ISpellVisualizer SpellVisualizer { get; }
        ISpell NormalAttackSpell { get; }
        
        /// <summary>
        /// Keyed by a byte slot, the same key type that GetSpellBySlot and the slot overload of
        /// AddSpell take; a byte allows at most 256 slots.
        /// </summary>
        Dictionary<byte, ISpell> Spells { get; }
        ISpell CurrentSpell { get; set; }

        #endregion

        /// <summary>
        /// Needs only a DamageType, so it can be asked before a full IDamageInfo is built.
        /// </summary>
        bool CanTakeDamage(DamageType damageType);

        void TakeDamage(IDamageInfo damageInfo);

        /// <summary>
        /// One resistance method per DamageType value; each maps a float damage to a float.
        /// </summary>
        float ResistPhysicDamage(float physicDamage);

        float ResistMagicDamage(float magicDamage);

        void TakeHeal(IHealInfo healInfo);
        
        /// <summary>
        /// Receives the spell separately even though IBuffInfo also carries SpellSource.
        /// </summary>
        void TakeBuff(IBuffInfo buffInfo, ISpell spell);

        /// <summary>
        /// Ends a buff by its ID rather than by an IBuff instance.
        /// </summary>
        void EndBuff(int buffId);

        void Die(ICharacterDieParameter dieParameter);

        void AddStatModifier(ICharacterStatModifier statModifier);

        void RemoveStatModifier(ICharacterStatModifier statModifier);
        
        void DashToDirection(IDashParameter parameter, bool force = false);

        void StopDashing();

        void ApplySoftLockRotation(Vector3 angles, float time);

        void Initialize();

        void LoadCharacterData(ICharacterData characterData);
        
        void LoadMonsterData(IMonsterData monsterData);

        void LoadCharacterStats(ICharacterStatsData characterStats);

        void ApplyHUDConfig(IHudConfig hudConfig);

        /// <summary>
        /// Takes spell IDs, while the AddSpell overloads take either an ID or an ISpell.
        /// </summary>
        void InitializeSpells(int[] spellIDs);

        bool CanCast(ISpell spell);

        void Cast(ISpell spell, IAttackableUnit unit, Vector3 direct);
        
        void HoldCastingSpell(ISpell spell, IAttackableUnit unit, Vector3 direct);

        void CancelCurrentSpell();

        ISpell GetSpellBySlot(byte slot);

        ISpell GetSpellByID(int spellID);

        IEnumerable<ISpell> GetActiveSlotSpells();

        bool AddSpell(int spellID);

        bool RemoveSpell(int spellID);

        void RemoveAllSpells();

        bool HasSpell(int spellID);

        /// <summary>
        /// allowReplace has no default, so every caller of these two overloads states it
        /// explicitly.
        /// </summary>
        bool AddSpell(byte slot, ISpell spell, bool allowReplace);

        bool AddSpell(ISpell spell, bool allowReplace);

        void ActiveBehaviorTree(bool isActive);
    }
}
