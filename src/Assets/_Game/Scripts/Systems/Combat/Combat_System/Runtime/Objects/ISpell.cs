using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    /// <summary>
    /// Represents a Champion Spell. Object Spells inherit from this class.
    /// </summary>
    public interface ISpell : IUpdate, ISpellBehavior
    {
        /// <summary>
        /// Spell's owner.
        /// </summary>
        IAttackableUnit Owner { get; }

        IEquipment Equipment { get; }

        /// <summary>
        /// Spell's state.
        /// </summary>
        SpellState State { get; }

        /// <summary>
        /// Spell's status.
        /// </summary>
        SpellStatus Status { get; }
        /// <summary>
        /// Spell's data
        /// </summary>
        ISpellData SpellData { get; }

        /// <summary>
        /// Current hit stack of the spell
        /// </summary>
        IHitStack HitStack { get; }

        /// <summary>
        ///  Current used active time.
        /// </summary>
        float CurrentActiveTime { get; }

        /// <summary>
        /// Current used cooldown time.
        /// </summary>
        float CurrentCooldown { get; set; }

        /// <summary>
        ///  Current used cast time.
        /// </summary>
        float CurrentCastTime { get; }

        /// <summary>
        /// Current used channel time.
        /// </summary>
        float CurrentChannelTime { get; }

        /// <summary>
        /// Current used reloaded time.
        /// </summary>
        float CurrentReloadTime { get; }

        /// <summary>
        /// Spell's scripts
        /// </summary>
        List<ISpellScript> SpellScripts { get; }

        float PhysicDamageBonusFlat { get; }

        float PhysicBonusDamagePercent { get; }

        bool HasElectroEffect { get; }

        bool HasBurnEffect { get; }

        bool HasIceEffect { get; }

        bool HasToxicEffect { get; }

        bool ProjectileCanBounce { get; set; }

        bool ProjectileCanPierceWall { get; set; }

        int? MaxProjectileBounceTime { get; set; }

        int? MaxWallProjectilePierceTime { get; set; }
        /// <summary>
        /// Vfx khi chaneling
        /// </summary>
        List<int> ChannelingVfxIds { get; }

        /// <summary>
        /// Vfx khi cast
        /// </summary>
        List<int> CastingVfxIds { get; }

        /// <summary>
        /// Vfx khi hit
        /// </summary>
        List<int> HitVfxIds { get; }

        /// <summary>
        /// Vfx khi launch viên đạn, magic wand
        /// </summary>
        List<int> LaunchProjectileVfxIds { get; }

        /// <summary>
        /// VFx khi viên đạn bay, magic wand
        /// </summary>
        List<int> ProjectileVfxIds { get; }

        /// <summary>
        /// Vfx khi viên đạn trúng target
        /// </summary>
        List<int> ProjectileHitVfxIds { get; }

        /// <summary>
        /// Vfx khi hit aoe
        /// </summary>
        List<int> AoeVfxIds { get; }

        /// <summary>
        /// vfx khi dash
        /// </summary>
        List<int> DashVfxIds { get; }


        /// <summary>
        /// Element Attack buff modifier
        /// </summary>
        int ElectroAttackModifier { get; set; }

        /// <summary>
        /// Melee Fury attack buff modifier
        /// </summary>
        int MeleeFuryAttackModifier { get; set; }

        /// <summary>
        /// This is the buff effect visual for:
        /// 1. Dual Sword : 2 - 3rd attack of the normal
        /// 2. Gatling Gun : 4 - 5th attack of the normal
        /// When normal attack logic completed it will be remove
        /// </summary>
        ICollection<int> NormalAttackModifiers { get; }

        /// <summary>
        /// Buff to add cast phase
        /// </summary>
        ICollection<int> CastBuffIds { get; }

        /// <summary>
        /// Buff to add to channel phase
        /// </summary>
        ICollection<int> ChannelBuffIds { get; }

        /// <summary>
        /// Buff to add to hit phase
        /// </summary>
        ICollection<int> HitBuffIds { get; }
        /// <summary>
        /// Number of ammo to reload
        /// </summary>
        int CurrentAmmo { get; set; }

        /// <summary>
        /// Calculation to use damage with the dagger nft
        /// </summary>
        bool UseNormalAttackDamageLogic { get; set; }

        bool IsAoeMiss { get; set; }
        bool IsProjectileMiss { get; set; }

        /// <summary>
        /// Validate the target is able to be chosen as target of this spell
        /// </summary>
        bool ValidateTarget(IAttackableUnit target);

        /// <summary>
        /// Execute the spell to the target
        /// </summary>
        bool Execute(IAttackableUnit unit, Vector3 direct);

        bool CanBeInteracted();

        void AddScript(ISpellScript newScript);

        void RemoveScript(ISpellScript script);

        void SetFlag(string flagName, bool value);

        void Active();

        void Disable();

        void Lock();
        void Unlock();

        void SwitchState(SpellState newState);

        void SetStatus(SpellStatus newStatus);

        System.Threading.Tasks.Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, float recoil = 0f, int ricochetTime = 0);

        System.Threading.Tasks.Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, SpellProjectileFlyType overrideFlyType, Vector3 position, ICastInfo castInfo, int ricochetTime = 0);

        void ApplyVfxForProjectile(ISpellProjectile projectile, int[] projectileHitVfx);

        void SetOwner(IAttackableUnit owner);

        void SetEquipment(IEquipment equipment);

        void PaySpellCost();

        void PayAmmo();
        void ApplyEffect(ICastInfo castInfo, IAttackableUnit target, ISpellProjectile projectile, IEnumerable<int> buffs);
        void ApplyEffectBunk(ICastInfo castInfo, IAttackableUnit target, ISpellProjectile projectile, IEnumerable<int> buffs);

        void ResetSpell();

        void Interrupt();

        float GetSpellTotalDamage();
        float GetSpellPhysicDamage();
        float GetSpellMagicDamage();
        float GetCoolDown();
        float GetReloadTime();
        float GetCastTime();

        void SetCurrentCooldown(float cooldown);
        float GetCastRange();
        void TriggerAutoReload();
        int GetMaxAmmo();

        float GetAnimationCastCancelPoint();


        Vector3 GetActorPosition();

        /// <summary>
        /// Add buffs to target
        /// </summary>
        /// <param name="buffs"></param>
        /// <param name="target"></param>
        void ApplyBuff(IEnumerable<IBuffAddData> buffs, IAttackableUnit owner, IAttackableUnit target);

        /// <summary>
        /// Add buffs by using ids to target
        /// </summary>
        void ApplyBuffs(IEnumerable<int> buffIds, IAttackableUnit owner, IAttackableUnit target);

        /// <summary>
        /// Play vfx with id , position and rotation
        /// </summary>
        void PlayVfx(int vfxID, Vector3 position, Quaternion rotation, IGraphicObject from, IGraphicObject projectile = null, IGraphicObject target = null);

        /// <summary>
        /// Play sfx at the position
        /// </summary>
        /// <param name="playSfxID"> sound id</param>
        /// <param name="position"> position </param>
        void PlaySfx(int playSfxID, Vector3 position, IGameObject target = null);

        void PlayVfxs(IEnumerable<int> vfxIDs, Vector3 position, Quaternion rotation, IGraphicObject from, IGraphicObject projectile = null, IGraphicObject target = null);

        /// <summary>
        /// Get Nearest target based on target filter and the range of the spell
        /// </summary>
        IAttackableUnit FindNearestTarget(Vector3 position, float range, bool useRaycast, TargetFilter filter, List<IGameObject> exceptions = null);

        IAttackableUnit FindNearestTarget(Vector3 position, TargetFilter filter, float range,bool useRaycast, Vector3 direct, float angle, List<IGameObject> exceptions = null);

        IEnumerable<int> GetListEffectBuffByPhase(IEnumerable<int> buffIds, ISpell spell, ApplyEffectType applyEffectType);

        IEnumerable<int> GetAllBuffs(ISpellData spellData);
        IEnumerable<int> GetAllBuffs(ISpell spell);

        void TakeUpgrade(object[] value);
        void AddPhysicDamageBonus(float value);
        void AddPhysicBaseDamagePercent(float value);

        ISpellIndicatorConfig GetSpellIndicatorConfig();

        bool AbleToCast(IAttackableUnit actor);
        bool AbleToExecuteWhenStunned();
    }
}
