/*
 * Runs one data-driven spell as a state machine that its owner unit drives. Execute(unit,
 * direction) turns targeting input into castInfo, and Execute() then starts a channel or a cast.
 * OnUpdate advances the current state each frame through the channel, cast, dash, cooldown and
 * reload timers. Reaching the cast point fires OnSpellCast, which starts dashes, launches
 * projectiles, runs area queries and applies damage, heal, buff or custom actions; projectile and
 * dash callbacks come back into this class to apply hit effects. Attached ISpellScript objects get
 * the same lifecycle calls, and castInfo, ammo, the casted and interrupted flags and the cached
 * calculated values are state these phases share in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using Med.SafeValue;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Most members are virtual, so a subclass can replace one step, such as damage, targeting or
    /// projectile creation, and keep the state flow set by Execute, OnUpdate and the phase
    /// handlers.
    /// </summary>
    public class Spell : ISpell, IUpdate, ISpellBehavior
    {
        /// <summary>
        /// Timers and counters are held in SafeFloat and SafeInt, and the class reaches them
        /// through the float and int properties below, which read and write .Value.
        /// </summary>
        private SafeFloat currentCooldown;
        private SafeFloat currentActiveTime;
        private SafeFloat currentCastTime;
        private SafeFloat currentChannelTime;
        private SafeFloat currentReloadTime;

        private SafeInt currentAmmo;

        /// <summary>
        /// Looked up once in the constructor from SpellData.ProjectileDataID. LaunchProjectiles
        /// writes the owner's bounce and pierce overrides into this object before each spawn, and a
        /// null value makes LaunchProjectiles create nothing.
        /// </summary>
        protected IProjectileData projectileData;
        /// <summary>
        /// Spell-level damage modifiers: AddPhysicDamageBonus and AddPhysicBaseDamagePercent add to
        /// them, and GetSpellPhysicDamage reads them.
        /// </summary>
        private SafeFloat physicDamageBonusFlat;
        private SafeFloat physicBonusDamagePercent;

        public IAttackableUnit Owner { get; protected set; }
        public IEquipment Equipment { get; protected set; } = null;
        /// <summary>
        /// Targeting result of the last accepted Execute(unit, direction). The channel, cast, dash,
        /// projectile and indicator code all read it later, so it has to be set before Execute()
        /// starts a phase.
        /// </summary>
        public ICastInfo castInfo;
        /// <summary>
        /// State is the spell's place in the cast cycle, changed by SwitchState; Status is its
        /// availability, changed through SetStatus. CanBeInteracted and AbleToCast check both.
        /// </summary>
        public SpellState State { get; protected set; }
        public SpellStatus Status { get; protected set; }
        public ISpellData SpellData { get; protected set; }
        public IHitStack HitStack { get; protected set; }
        /// <summary>
        /// Seconds of cooldown left. CooldownUpdate counts it down to zero and then returns the
        /// spell to Ready.
        /// </summary>
        public float CurrentCooldown
        {
            get => currentCooldown.Value;
            set => currentCooldown.Value = value;
        }

        /// <summary>
        /// Seconds since the current cast or channel began. UpdateRangeIndicator advances it and
        /// compares it with indicator start times, and ResetTimer sets it back to zero.
        /// </summary>
        public float CurrentActiveTime
        {
            get => currentActiveTime.Value;
            protected set => currentActiveTime.Value = value;
        }

        /// <summary>
        /// Elapsed cast time. CastingUpdate clamps it to the calculated cancel point.
        /// </summary>
        public float CurrentCastTime
        {
            get => currentCastTime.Value;
            protected set => currentCastTime.Value = value;
        }

        /// <summary>
        /// Elapsed channel time. It is clamped to ChannelDuration and compared with MinChannelTime
        /// when Execute is called again mid-channel.
        /// </summary>
        public float CurrentChannelTime
        {
            get => currentChannelTime.Value;
            protected set => currentChannelTime.Value = value;
        }

        /// <summary>
        /// Progress toward the next ammo load. StartReload sets it back to zero after each load.
        /// </summary>
        public float CurrentReloadTime
        {
            get => currentReloadTime.Value;
            protected set => currentReloadTime.Value = value;
        }

        /// <summary>
        /// Attached scripts. Every lifecycle hook calls them in insertion order.
        /// </summary>
        public List<ISpellScript> SpellScripts { get; protected set; }

        /// <summary>
        /// Rounds in the magazine. The value matters only when CalculatedMaxAmmo is above zero,
        /// because PayAmmo and the cast gate in Execute ignore ammo otherwise.
        /// </summary>
        public int CurrentAmmo
        {
            get => currentAmmo.Value;
            set => currentAmmo.Value = value;
        }

        /// <summary>
        /// Copied from the data. It makes an active-slot spell run the normal-attack hit
        /// follow-ups, and it lets GetMaxAmmo apply the weapon_ammo_bonus stat.
        /// </summary>
        public bool UseNormalAttackDamageLogic { get; set; }
        /// <summary>
        /// Both are set to true by Execute and at the start of each area or launch. IsAoeMiss is
        /// cleared once an area effect lands on a valid unit, and IsProjectileMiss once a
        /// projectile hit is accepted.
        /// </summary>
        public bool IsAoeMiss { get; set; }
        public bool IsProjectileMiss { get; set; }
        /// <summary>
        /// Set by OnSpellPostCast so that CastingUpdate fires OnSpellCast at most once per cast.
        /// FinishCast and Interrupt clear it.
        /// </summary>
        protected bool casted = false;
        /// <summary>
        /// Set by Interrupt and checked by ChannelingUpdate and CastingUpdate, which stop advancing
        /// while it is set. SwitchState clears it when the spell enters Ready.
        /// </summary>
        protected bool interrupted = false;
        /// <summary>
        /// Game time (Time.time) after which ReadyUpdate may start an automatic reload.
        /// TriggerAutoReload moves it forward on every ammo payment.
        /// </summary>
        private SafeFloat nextReloadTime;
        /// <summary>
        /// CastingUpdate recomputes these each frame from the data and attack speed, so an attack
        /// speed change during a cast takes effect at once.
        /// </summary>
        private SafeFloat calculatedCastCancelPoint;
        private SafeFloat calculatedCastTime;
        /// <summary>
        /// ReloadingUpdate recomputes this on every reload frame from GetReloadTime.
        /// </summary>
        private SafeFloat calculatedReloadTime;
        /// <summary>
        /// Magazine size cached by CalculateCache on each Execute and by TriggerAutoReload.
        /// Reloads, ammo payment and ResetSpell compare against this cache, not against a fresh
        /// GetMaxAmmo.
        /// </summary>
        private SafeInt calculatedMaxAmmo;
        /// <summary>
        /// Index of the next RangeIndicatorConfig entry to show. ResetVariables sets it to zero on
        /// each Execute.
        /// </summary>
        private SafeInt activatedSpellIndicator;
        /// <summary>
        /// Effect id lists for each phase, copied per instance by InitializeListVfx. PlayVfxs plays
        /// the ids of a list in order.
        /// </summary>
        public List<int> ChannelingVfxIds { get; protected set; }
        public List<int> CastingVfxIds { get; protected set; }
        public List<int> HitVfxIds { get; protected set; }
        public List<int> LaunchProjectileVfxIds { get; protected set; }
        public List<int> ProjectileVfxIds { get; protected set; }
        public List<int> ProjectileHitVfxIds { get; protected set; }
        public List<int> AoeVfxIds { get; protected set; }
        public List<int> DashVfxIds { get; protected set; }

        /// <summary>
        /// Buff id collections built by InitializeListBuffs. GetAllBuffs(ISpell) copies them into
        /// castInfo.AffectBuffs, and GetListEffectBuffByPhase matches ids against them.
        /// </summary>
        public ICollection<int> NormalAttackModifiers { get; protected set; }
        public ICollection<int> CastBuffIds { get; protected set; }
        public ICollection<int> ChannelBuffIds { get; protected set; }
        public ICollection<int> HitBuffIds { get; protected set; }

        /// <summary>
        /// Spell-level overrides for bouncing and wall piercing. A null limit makes
        /// CanSpellProjectileBounce and CanSpellProjectilePierceWall use the projectile data's own
        /// limit.
        /// </summary>
        public bool ProjectileCanBounce { get; set; } = false;
        public bool ProjectileCanPierceWall { get; set; } = false;
        public int? MaxProjectileBounceTime { get; set; } = null;
        public int? MaxWallProjectilePierceTime { get; set; } = null;
        public int ElectroAttackModifier { get; set; } = -1;
        public int MeleeFuryAttackModifier { get; set; } = -1;
        /// <summary>
        /// Element flags set by name through SetFlag. HasElectroEffect changes the order in which
        /// ApplyAoe hands hits to its callback.
        /// </summary>
        public bool HasElectroEffect { get; protected set; } = false;
        public bool HasBurnEffect { get; protected set; } = false;
        public bool HasIceEffect { get; protected set; } = false;
        public bool HasToxicEffect { get; protected set; } = false;
        public float PhysicDamageBonusFlat
        {
            get => physicDamageBonusFlat.Value;
            protected set => physicDamageBonusFlat.Value = value;
        }

        public float PhysicBonusDamagePercent
        {
            get => physicBonusDamagePercent.Value;
            protected set => physicBonusDamagePercent.Value = value;
        }

        protected float NextReloadTime
        {
            get => nextReloadTime.Value;
            set => nextReloadTime.Value = value;
        }

        protected float CalculatedCastCancelPoint
        {
            get => calculatedCastCancelPoint.Value;
            set => calculatedCastCancelPoint.Value = value;
        }

        protected float CalculatedCastTime
        {
            get => calculatedCastTime.Value;
            set => calculatedCastTime.Value = value;
        }

        protected float CalculatedReloadTime
        {
            get => calculatedReloadTime.Value;
            set => calculatedReloadTime.Value = value;
        }

        protected int CalculatedMaxAmmo
        {
            get => calculatedMaxAmmo.Value;
            set => calculatedMaxAmmo.Value = value;
        }

        protected int ActivatedSpellIndicator
        {
            get => activatedSpellIndicator.Value;
            set => activatedSpellIndicator.Value = value;
        }

        /// <summary>
        /// Holds whatever CreateProjectileAsync returned last inside LaunchProjectiles, which can
        /// be null.
        /// </summary>
        protected ISpellProjectile spellProjectile;

        /// <summary>
        /// The data fields are set first because LoadAdditionalData, InitializeListVfx and
        /// InitializeListBuffs read SpellData. These virtual calls run from a base constructor, so
        /// any override executes before the derived constructor body. Disable posts a
        /// SpellStatusChanged event before HitStack exists, so a listener must not use HitStack at
        /// that moment.
        /// </summary>
        public Spell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null)
        {
            SpellScripts = new List<ISpellScript>();
            Owner = owner;
            SpellData = data;
            CurrentCooldown = 0;
            CurrentCastTime = 0;
            CurrentActiveTime = 0;
            CurrentChannelTime = 0;
            // Starts from the raw MaxAmmoCount rather than GetMaxAmmo, so a stat-based magazine
            // bonus shows up only once ammo is refilled from CalculatedMaxAmmo.
            CurrentAmmo = data.MaxAmmoCount;
            UseNormalAttackDamageLogic = data.UseNormalAttackLogic;
            projectileData =
                ContentManager.Instance.GetProjectileData(SpellData.ProjectileDataID);
            Equipment = equipment;
            LoadAdditionalData(data);
            InitializeListVfx(data);
            InitializeListBuffs(data);
            Disable();
            HitStack = new HitStack(SpellData.HitStackData, this);
        }

        /// <summary>
        /// Each list is a fresh copy of its data array, and a null array becomes an empty list, so
        /// later code can enumerate the lists without null checks. ProjectileVfxIds does not come
        /// from the data and starts empty; LaunchProjectiles plays whatever it holds on each
        /// spawned projectile.
        /// </summary>
        protected virtual void InitializeListVfx(ISpellData spellData)
        {
            ChannelingVfxIds = spellData.ChannelingVfxIDs?.ToList() ?? new List<int>();
            CastingVfxIds = spellData.CastingVfxIDs?.ToList() ?? new List<int>();
            HitVfxIds = spellData.HitVfxIDs?.ToList() ?? new List<int>();
            ProjectileVfxIds = new List<int>();

            ProjectileHitVfxIds = spellData.ProjectileHitVfxIDs?.ToList() ?? new List<int>();
            LaunchProjectileVfxIds = spellData.LaunchProjectileVfxIDs?.ToList() ?? new List<int>();
            AoeVfxIds = spellData.AoeVfxIDs?.ToList() ?? new List<int>();
            DashVfxIds = spellData.DashVfxIDs?.ToList() ?? new List<int>();
        }

        /// <summary>
        /// Builds four separate lists from the data arrays, treating null as empty. Adding or
        /// removing ids on this spell therefore does not write back into the data arrays.
        /// </summary>
        protected virtual void InitializeListBuffs(ISpellData spellData)
        {
            List<int> normalAttackModifiers = new List<int>();
            if (spellData.NormalAttackBuffs != null)
            {
                normalAttackModifiers.AddRange(SpellData.NormalAttackBuffs);
            }

            NormalAttackModifiers = normalAttackModifiers;


            List<int> castBuffIds = new List<int>();
            if (spellData.CastBuffIds != null)
            {
                castBuffIds.AddRange(spellData.CastBuffIds);
            }

            CastBuffIds = castBuffIds;


            List<int> channelBuffIds = new List<int>();
            if (spellData.ChannelBuffIds != null)
            {
                channelBuffIds.AddRange(spellData.ChannelBuffIds);
            }

            ChannelBuffIds = channelBuffIds;

            List<int> hitBuffIds = new List<int>();
            if (spellData.HitBuffIds != null)
            {
                hitBuffIds.AddRange(spellData.HitBuffIds);
            }

            HitBuffIds = hitBuffIds;
        }

        /// <summary>
        /// Place to init script and additional
        /// </summary>
        /// <param name="newScript"></param>
        public virtual void AddScript(ISpellScript newScript)
        {
            // Scripts run in insertion order. Adding the same script twice makes it receive every
            // hook twice.
            SpellScripts.Add(newScript);
        }

        public virtual void RemoveScript(ISpellScript script)
        {
            // List.Remove deletes only the first matching entry and does nothing when the script
            // is absent.
            SpellScripts.Remove(script);
        }
        /// <summary>
        /// Empty hook called from the constructor after SpellData and projectileData are set and
        /// before the vfx and buff lists exist.
        /// </summary>
        protected virtual void LoadAdditionalData(ISpellData data)
        {

        }
        /// <summary>
        /// A non-null Equipment switches GetCoolDown to the weapon_skill_cd_rate stat.
        /// </summary>
        public void SetEquipment(IEquipment equipment)
        {
            Equipment = equipment;
        }
        /// <summary>
        /// Replaces the owner without touching castInfo or the timers. Stat-based values are read
        /// from the new owner the next time they are calculated.
        /// </summary>
        public virtual void SetOwner(IAttackableUnit owner)
        {
            Owner = owner;
        }

        public virtual void Active()
        {
            SetStatus(SpellStatus.Activated);
        }

        public virtual void Disable()
        {
            SetStatus(SpellStatus.Disabled);
        }

        public virtual void Lock()
        {
            SetStatus(SpellStatus.Locked);
        }

        /// <summary>
        /// Unlock sets Activated whatever the status was before Lock, so a spell that was Disabled
        /// comes back Activated. SetStatus still ignores the call while the status is
        /// LockedByDebuff.
        /// </summary>
        public virtual void Unlock()
        {
            SetStatus(SpellStatus.Activated);
        }

        public virtual void TakeUpgrade(object[] value)
        {
            //Do nothing
        }

        /// <summary>
        /// Check interact conditions
        /// </summary>
        /// <returns></returns>
        public virtual bool CanBeInteracted()
        {
            // Only Active-type spells in Activated status respond. Ready starts a cast or channel,
            // Channeling allows an early finish, WaitForCast releases the waiting cast, and Reload
            // is accepted here even though Execute casts from it only when ForceFullReload is
            // false. Casting, Dashing, Cooldown and the other states reject input.
            if (SpellData.SpellType == SpellType.Active && Status == SpellStatus.Activated)
            {
                switch (State)
                {
                    case SpellState.Ready:
                    case SpellState.Channeling:
                    case SpellState.WaitForCast:
                    case SpellState.Reload:
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves targeting into a new castInfo and then calls Execute(). It returns false for a
        /// cooldown, for an out-of-range unit, or for a Target-type spell with no target. It
        /// returns true once castInfo is stored, even if Execute() then starts nothing, for example
        /// while Channeling before MinChannelTime.
        /// </summary>
        public virtual bool Execute(IAttackableUnit unit, Vector3 castDirect)
        {
            var direct = castDirect;
            IsAoeMiss = true;
            IsProjectileMiss = true;
            
            // PreHit runs before the cooldown check, so it happens on every attempt, including
            // rejected ones.
            HitStack.PreHit();

            if (State == SpellState.Cooldown) return false;

            //process check range to cast
            if (unit != null
                && (SpellData.CastingTypeFlags == CastingType.Target || SpellData.CastingTypeFlags == CastingType.Location))
            {
                // Compares squared distances to avoid a square root: with CastRange 5 the limit is
                // 25, so a unit 6 away (36) is rejected. The equality test on CastingTypeFlags
                // matches only when Target or Location is the sole flag set.
                if ((unit.Position - GetActorPosition()).sqrMagnitude > Mathf.Pow(SpellData.CastRange, 2))
                {
                    return false;
                }
            }

            //process target with casting type is CastingType.Target
            if (unit == null && SpellData.CastingTypeFlags == CastingType.Target)
            {
                // A Target-type spell with no unit needs AutoFindTarget. The nearest unit passing
                // TargetFilterFlags within CastRange is then used, and if none is found the cast
                // is rejected.
                if (SpellData.AutoFindTarget == false)
                {
                    return false;
                }
                unit = FindNearestTarget(GetActorPosition(), SpellData.CastRange, SpellData.UseRaycastFindTarget, SpellData.TargetFilterFlags);
                if (unit == null) return false;
            }

            //process cast info
            ICastInfo newCastInfo = new CastInfo();
            newCastInfo.From = Owner;
            // Self and SelfDirection spells replace any passed unit with the owner, so picking
            // another unit still targets the caster.
            if ((SpellData.CastingTypeFlags & (CastingType.Self | CastingType.SelfDirection)) != 0)
            {
                if (unit == null)
                {
                    unit = Owner;
                }
                else if (unit != null && unit != Owner)
                {
                    unit = Owner;
                }
            }

            //if no cast direct make it
            if (direct.sqrMagnitude == 0)
            {
                // With no input direction, the code aims at the nearest valid unit when
                // AutoFindTarget is on, and otherwise uses the owner's FaceDirection when
                // UseFaceDirectionDefault is set. If neither applies, the direction stays zero.
                IAttackableUnit target = FindNearestTarget(GetActorPosition(), SpellData.CastRange, SpellData.UseRaycastFindTarget, SpellData.TargetFilterFlags);
                if (SpellData.AutoFindTarget && target != null)
                {
                    direct = (target.Position - GetActorPosition()).normalized;
                }

                if (direct.sqrMagnitude == 0 && SpellData.UseFaceDirectionDefault)
                {
                    direct = Owner.FaceDirection;
                }
            }

            // CastDirection can still be zero here. StartCast and StartChannel turn the owner to
            // it when ForceFaceToDirect is set.
            newCastInfo.CastDirection = direct;

            // Self and Target spells aim at the unit's position. A SelfDirection spell then
            // overwrites TargetPosition with the owner's position.
            if (unit != null && (SpellData.CastingTypeFlags & (CastingType.Self | CastingType.Target)) != 0)
            {
                newCastInfo.TargetPosition = unit.Position;
            }

            if ((SpellData.CastingTypeFlags & (CastingType.SelfDirection)) != 0)
            {
                newCastInfo.TargetPosition = Owner.Position;
            }


            // Location spells pick a ground point. With input, castDirect is scaled by CastRange
            // times its own length, so the distance is CastRange times the squared input length:
            // length 0.5 with range 8 gives 2 units, and full-length input gives 8. Without input,
            // the nearest target's position is used, or, if there is none and
            // UseFaceDirectionDefault is set, a point along the derived direction.
            if (SpellData.CastingTypeFlags == CastingType.Location)
            {
                if (castDirect.sqrMagnitude == 0)
                {
                    IAttackableUnit target = null;
                    if (SpellData.AutoFindTarget)
                    {
                        target = FindNearestTarget(GetActorPosition(), SpellData.CastRange, SpellData.UseRaycastFindTarget, SpellData.TargetFilterFlags);
                    }

                    if (target == null)
                    {
                        if (SpellData.UseFaceDirectionDefault)
                        {
                            newCastInfo.TargetPosition = GetActorPosition() + direct * (SpellData.CastRange * direct.magnitude);
                        }
                    }
                    else
                    {
                        newCastInfo.TargetPosition = target.Position;
                    }
                }
                else
                {
                    newCastInfo.TargetPosition = GetActorPosition() + castDirect * (SpellData.CastRange * castDirect.magnitude);
                }
            }

            // AffectSelfOnly sends every effect to the owner whatever unit was resolved.
            if (SpellData.TargetFilterFlags == TargetFilter.AffectSelfOnly)
            {
                newCastInfo.Target = Owner;
            }
            else
            {
                newCastInfo.Target = unit;
            }

            // Damage is fixed at targeting time from the owner's current attack stat and the
            // spell's bonuses, so a later stat change does not alter hits that carry this
            // castInfo.
            newCastInfo.Damage = GetSpellTotalDamage(); //tinh damage cua skill

            // ToList freezes the buff set for this cast: cast, channel and hit ids in that order,
            // with duplicates kept. Phase handlers later narrow it with GetListEffectBuffByPhase.
            newCastInfo.AffectBuffs = GetAllBuffs(this).ToList();

            // The field is replaced on every accepted call, including a second press during
            // Channeling, so later phases see the newest targeting.
            castInfo = newCastInfo;

            Execute();
            return true;
        }

        /// <summary>
        /// Moves the cycle on from the current state. With a channel phase, Ready starts
        /// channeling, and Channeling past MinChannelTime ends the channel early. Otherwise Ready,
        /// WaitForCast, or Reload without ForceFullReload starts a cast if ammo allows, and any
        /// other case does nothing. CalculateCache and ResetVariables run on every call, even when
        /// no branch is taken.
        /// </summary>
        public virtual void Execute()
        {
            CalculateCache();
            ResetVariables();
            if (SpellHelper.HasChannelPhase(SpellData) && State == SpellState.Ready)
            {
                ResetTimer();
                StartChannel();
            }
            else if (SpellHelper.HasChannelPhase(SpellData) && State == SpellState.Channeling
                     && CurrentChannelTime >= SpellData.MinChannelTime)
            {
                FinishChannel();
            }
            else if ((State == SpellState.Ready ||
                      (State == SpellState.WaitForCast) ||
                      (State == SpellState.Reload && SpellData.ForceFullReload == false)))
            {
                // A CalculatedMaxAmmo of zero or less marks a spell with no magazine, and such a
                // spell always passes. With a magazine, at least one round is needed, so
                // CurrentAmmo 0 is rejected. Casting from Reload abandons the partial reload,
                // because StartCast switches the state to Casting.
                if (CalculatedMaxAmmo <= 0 || ((CalculatedMaxAmmo > 0 && CurrentAmmo > 0))) //can cast
                {
                    ResetTimer();
                    StartCast();
                }
            }
        }

        /// <summary>
        /// Called just before StartChannel or StartCast. It leaves CurrentReloadTime alone;
        /// StartReload resets that timer.
        /// </summary>
        protected virtual void ResetTimer()
        {
            CurrentCastTime = 0;
            CurrentChannelTime = 0;
            CurrentCooldown = 0;
            CurrentActiveTime = 0;
        }

        /// <summary>
        /// Caches the magazine size only. Cast and reload timings are recomputed inside the update
        /// methods.
        /// </summary>
        protected virtual void CalculateCache()
        {
            CalculatedMaxAmmo = GetMaxAmmo();
        }

        protected virtual void ResetVariables()
        {
            ActivatedSpellIndicator = 0;
        }

        #region Find And Validate Target

        /// <summary>
        /// Passes the owner as the filter source to GameController.FindNearestUnit, so TargetFilter
        /// is judged relative to the owner.
        /// </summary>
        public virtual IAttackableUnit FindNearestTarget(Vector3 position, float range, bool useRaycast, TargetFilter filter, List<IGameObject> exceptions = null)
        {
            return GameController.Instance.FindNearestUnit(position,
                new TargetFilterParameter { SourceUnit = Owner, Filter = filter }, range, useRaycast, exceptions);
        }

        /// <summary>
        /// Variant limited to a cone. Its parameter order differs from the overload above: filter
        /// comes before range, followed by a direction and an angle.
        /// </summary>
        public virtual IAttackableUnit FindNearestTarget(Vector3 position, TargetFilter filter, float range,
            bool useRaycast, Vector3 direct, float angle, List<IGameObject> exceptions = null)
        {
            return GameController.Instance.FindNearestUnit(position,
                new TargetFilterParameter { SourceUnit = Owner, Filter = filter }, range, useRaycast, direct, angle,
                exceptions);
        }

        /// <summary>
        /// Used by the area, projectile and dash hit paths to drop units that fail
        /// TargetFilterFlags for this owner.
        /// </summary>
        public virtual bool ValidateTarget(IAttackableUnit target)
        {
            return SpellHelper.IsValidTarget(Owner, target, SpellData.TargetFilterFlags);
        }

        #endregion

        #region ApplyEffect

        /// <summary>
        /// Runs the damage action first. For Champion owners, it then passes the cast damage
        /// truncated to int (162.7 becomes 162) to the owner's CharacterNFTSpell and fires its
        /// attack hook.
        /// </summary>
        protected virtual void ApplyDamageEffect(ISpellActionParameter actionParameter, IEnumerable<int> followingBuffs = null)
        {
            new SpellDamageAction().ExecuteAction(actionParameter);
            object[] atkData = new object[]
            {
                (int)actionParameter.CastInfo.Damage
            };
            if (Owner.CharData.CharacterType == CharacterType.Champion)
            {
                Owner.CharacterNFTSpell.SetAtkAdditionalData(atkData);
                Owner.CharacterNFTSpell.TriggerAtAtk();
            }
  
        }


        /// <summary>
        /// Heal target by actionParameter.CastInfo.Damage
        /// </summary>
        /// <param name="actionParameter"></param>
        /// <param name="followingBuffs"></param>
        protected virtual void ApplyHealEffect(ISpellActionParameter actionParameter, IEnumerable<int> followingBuffs = null)
        {
            new SpellHealAction().ExecuteAction(actionParameter);
        }


        /// <summary>
        /// Sample for create custom action for spell
        /// </summary>
        /// <param name="actionParameter"></param>
        /// <param name="customAction"></param>
        protected virtual void ApplyCustomAction(ISpellActionParameter actionParameter, string customAction)
        {
            // A new action object is created on every call from SpellData.CustomSpellAction. When
            // SpellCreator returns null, nothing happens.
            ISpellAction customSpellAction = SpellCreator.CreateSpellCustomAction(SpellData.CustomSpellAction);
            if (customSpellAction != null)
            {
                customSpellAction.ExecuteAction(actionParameter);
            }
        }
        /// <summary>
        /// Applies the same buff id sequence to each target in the action parameter. The sequence
        /// is enumerated once per target, so a lazy filter from GetListEffectBuffByPhase runs again
        /// for each one.
        /// </summary>
        protected virtual void ApplyBuffEffect(ISpellActionParameter actionParameter, IEnumerable<int> followingBuffs = null)
        {
            foreach (var target in actionParameter.Targets)
            {
                ApplyBuffs(followingBuffs, actionParameter.Owner, target);
            }
        }
        /// <summary>
        /// Effect step for one target. It builds one action parameter whose callback is
        /// OnSpellActionCallback, runs the damage, heal, buff and custom actions in that fixed
        /// order for whichever ActionFlags are set, and then plays hit vfx and sfx at the target.
        /// Callers pass buffs already filtered for the phase.
        /// </summary>
        public virtual void ApplyEffect(ICastInfo castInfo, IAttackableUnit target, ISpellProjectile projectile, IEnumerable<int> buffs)
        {
            ISpellActionParameter actionParameter = new SpellActionParameter(castInfo, this, UseNormalAttackDamageLogic, projectile,
                Owner, target, OnSpellActionCallback);
            if (SpellData.ActionFlags.HasFlag(SpellActionFlag.Damage))
            {
                ApplyDamageEffect(actionParameter);
            }

            if (SpellData.ActionFlags.HasFlag(SpellActionFlag.Heal))
            {
                ApplyHealEffect(actionParameter);
            }

            if (SpellData.ActionFlags.HasFlag(SpellActionFlag.Buff))
            {
                ApplyBuffEffect(actionParameter, buffs);
            };

            if (SpellData.ActionFlags.HasFlag(SpellActionFlag.Custom))
            {
                ApplyCustomAction(actionParameter, SpellData.CustomSpellAction);
            }

            if (SpellHelper.HasHitVfx(this))
            {
                PlayVfxs(HitVfxIds, target.Position, target.Rotation, Owner, projectile, target);
            }

            if (SpellHelper.HasHitSfx(SpellData))
            {
                PlaySfx(SpellData.HitSfxID, target.Position, target);
            }
        }

        public virtual void ApplyEffectBunk(ICastInfo castInfo, IAttackableUnit target, ISpellProjectile projectile, IEnumerable<int> buffs)
        {
        }
        /// <summary>
        /// Groups callback entries by ActionType, then handles all Damage entries before all Heal
        /// entries. Entries of other types are grouped but not dispatched.
        /// </summary>
        protected virtual void OnSpellActionCallback(IEnumerable<ISpellActionCallbackParameters> parameters)
        {
            Dictionary<SpellActionType, List<ISpellActionCallbackParameters>> processMap = new Dictionary<SpellActionType, List<ISpellActionCallbackParameters>>();
            foreach (var actionMetadata in parameters)
            {
                if (processMap.ContainsKey(actionMetadata.ActionType))
                {
                    processMap[actionMetadata.ActionType].Add(actionMetadata);
                }
                else
                {
                    processMap.Add(actionMetadata.ActionType, new List<ISpellActionCallbackParameters>{actionMetadata});
                }
            }

            if (processMap.ContainsKey(SpellActionType.Damage))
            {
                OnSpellDamageActionCallback(processMap[SpellActionType.Damage]);
            }

            if (processMap.ContainsKey(SpellActionType.Heal))
            {
                OnSpellHealActionCallback(processMap[SpellActionType.Heal]);
            }
        }

        private void OnSpellHealActionCallback(IEnumerable<ISpellActionCallbackParameters> parameter)
        {
        }

        /// <summary>
        /// Active-slot spells run the normal-attack follow-ups only when UseNormalAttackDamageLogic
        /// is set; normal-attack-slot spells always run them. Other slot types do nothing here.
        /// </summary>
        protected virtual void OnSpellDamageActionCallback(IEnumerable<ISpellActionCallbackParameters> parameters)
        {
            switch (SpellData.SpellSlotType)
            {
                case SpellSlotType.ActiveSlot:
                {
                    if (UseNormalAttackDamageLogic)
                    {
                        NormalAttackDamageActionCallback(parameters);
                    }

                    break;
                }
                case SpellSlotType.NormalAttackSlot:
                {
                    NormalAttackDamageActionCallback(parameters);
                    break;
                }
            }
        }

        /// <summary>
        /// Picks the melee or ranged follow-up from the owner's AttackType. Any other attack type
        /// gets no follow-up.
        /// </summary>
        protected virtual void NormalAttackDamageActionCallback(IEnumerable<ISpellActionCallbackParameters> parameters)
        {
            switch (Owner.CharData.AttackType)
            {
                case AttackType.Range:
                    {
                        RangedNormalAttackDamageActionCallback(parameters);
                        break;
                    }
                case AttackType.Melee:
                    {
                        MeleeNormalAttackDamageActionCallback(parameters);
                        break;
                    }
            }
        }

        /// <summary>
        /// Each Damage entry must be a SpellDamageActionCallbackParameters. The normal-attack
        /// modifiers are copied once and applied as buffs to every hit target, and after the loop a
        /// single MeleeAttackHit buff event carries all hit targets. A missed entry returns at
        /// once, so later entries get no modifiers and no MeleeAttackHit event is raised for that
        /// batch.
        /// </summary>
        protected virtual void MeleeNormalAttackDamageActionCallback(IEnumerable<ISpellActionCallbackParameters> parameters)
        {
            List<int> data = new List<int>(NormalAttackModifiers);

            List<IAttackableUnit> listTargetHit = new List<IAttackableUnit>();
            foreach (var actionCallbackParameters in parameters)
            {
                var processParameter = (SpellDamageActionCallbackParameters)actionCallbackParameters;

                if (processParameter.IsMissed)
                {
                    return;
                }
                listTargetHit.Add(processParameter.Target);

                ISpellActionParameter actionParameter = new SpellActionParameter(new CastInfo()
                    {
                        From = Owner,
                        Target = processParameter.Target,
                    }, this, UseNormalAttackDamageLogic, actionCallbackParameters.Projectile,
                    Owner, actionCallbackParameters.Target, null);
                 ApplyBuffEffect(actionParameter, data);

            }

            GameplayHelper.TriggerBuffEventProcess(
                new ProcessBuffEventInfo(Owner, BuffEventType.MeleeAttackHit),
                new ProcessBuffEventTriggerData(Owner, listTargetHit, this, null, null));
        }

        /// <summary>
        /// For each hit entry, raises a RangeAttackHit buff event carrying a fresh cast info and
        /// the projectile, then applies the normal-attack modifiers to that target. The event comes
        /// before the modifiers. As in the melee path, the first missed entry stops processing of
        /// the rest.
        /// </summary>
        protected virtual void RangedNormalAttackDamageActionCallback(IEnumerable<ISpellActionCallbackParameters> parameters)
        {
            List<int> data = new List<int>(NormalAttackModifiers);
            foreach (var actionCallbackParameters in parameters)
            {
                var processParameter = (SpellDamageActionCallbackParameters)actionCallbackParameters;

                if (processParameter.IsMissed)
                {
                    return;
                }

                ICastInfo processCastInfo = (new CastInfo()
                {
                    From = Owner,
                    Target = processParameter.Target,
                });
                ISpellProjectile processNormalAttackSpellProjectile = actionCallbackParameters.Projectile;
                ISpellActionParameter actionParameter = new SpellActionParameter(processCastInfo, this, UseNormalAttackDamageLogic, actionCallbackParameters.Projectile,
                    Owner, actionCallbackParameters.Target, null);
                GameplayHelper.TriggerBuffEventProcess(
                    new ProcessBuffEventInfo(Owner, BuffEventType.RangeAttackHit),
                    new ProcessBuffEventTriggerData(Owner, actionCallbackParameters.Target, this,
                        processCastInfo, processNormalAttackSpellProjectile
                    ));

                ApplyBuffEffect(actionParameter, data);
            }
        }

        #endregion

        #region Update UpdateStates

        /// <summary>
        /// OnSpellChanneling runs on every channel frame, so channel areas and OnChannel effects
        /// repeat each frame instead of happening once. Time is clamped to ChannelDuration: with
        /// duration 2 and 1.98 elapsed, a 0.05 frame gives 2, which finishes the channel.
        /// </summary>
        protected virtual void ChannelingUpdate(float deltaTime)
        {
            if (interrupted)
            {
                return;
            }

            CurrentChannelTime = Mathf.Min(SpellData.ChannelDuration, CurrentChannelTime + deltaTime);
            OnSpellChanneling();
            if (CurrentChannelTime >= SpellData.ChannelDuration)
            {
                FinishChannel();
            }
        }

        /// <summary>
        /// When SpellHelper reports auto reload, a reload starts once Time.time passes
        /// NextReloadTime and the magazine is not full. PayAmmo sets NextReloadTime to now plus
        /// AutoReloadTime, so each shot pushes the reload back: with AutoReloadTime 1.5 and a last
        /// shot at 10 s, the reload starts on the first Ready frame at or after 11.5 s.
        /// </summary>
        protected virtual void ReadyUpdate(float deltaTime)
        {
            if (SpellHelper.HasAutoReload(SpellData))
            {
                if (UnityEngine.Time.time >= NextReloadTime && CurrentAmmo < CalculatedMaxAmmo)
                {
                    StartReload();
                }
            }
        }

        /// <summary>
        /// Both points are recomputed each frame. With AnimationCastPoint 0.3, cancel point 0.5,
        /// UseAttackCastPoint and attack speed 2, effects fire at 0.15 s and the cast ends at 0.25
        /// s. Time is clamped to the cancel point, so OnSpellCast can fire only when the cast point
        /// is at or below it. If both are reached in one frame, OnSpellCast runs before FinishCast.
        /// </summary>
        protected virtual void CastingUpdate(float deltaTime)
        {
            if (interrupted)
            {
                return;
            }

            CalculatedCastCancelPoint = GetAnimationCastCancelPoint();
            CalculatedCastTime = GetCastTime();
            CurrentCastTime = Mathf.Min(CalculatedCastCancelPoint, CurrentCastTime + deltaTime);
            if (CurrentCastTime >= CalculatedCastTime && casted == false)
            {
                OnSpellCast();
            }

            if (CurrentCastTime >= CalculatedCastCancelPoint)
            {
                FinishCast();
            }
        }

        //reload done here
        protected virtual void ReloadingUpdate(float deltaTime)
        {
            // Each time progress reaches the reload time, StartReload zeroes the timer and
            // OnSpellAmmoLoaded adds AmmoPerReload. Once the magazine is full, the next frame
            // calls FinishReload. With max 6, ammo 0, 2 per load and a reload time of 1.5, three
            // loads land about 1.5 s apart and the fourth check finishes. The frame that completes
            // a load does not advance the timer.
            if (CurrentAmmo >= CalculatedMaxAmmo)
            {
                FinishReload();
                return;
            }

            CalculatedReloadTime = GetReloadTime();

            if (CurrentReloadTime >= CalculatedReloadTime)
            {
                StartReload();
                OnSpellAmmoLoaded();
                return;
            }
            else
            {
                    
                CurrentReloadTime = UnityEngine.Mathf.Min(CalculatedReloadTime, CurrentReloadTime + deltaTime); 
                OnSpellReloading();
            }
        }

        protected virtual void DashingUpdate(float deltaTime)
        {
        }

        private void CooldownUpdate(float deltaTime)
        {
            // The countdown pauses while the game is complete or its state is not Running.
            // Otherwise it clamps at zero and returns the spell to Ready on the frame it gets
            // there.
            if(GameController.Instance && GameController.Instance.CompleteGame || GameController.Instance.GameControllerStates.CurrentStates != GameStates.Running) return;
            CurrentCooldown = Mathf.Max(0, CurrentCooldown - deltaTime);
            if (CurrentCooldown <= 0)
            {
                FinishCooldown();
            }
        }

        protected virtual void UpdateRangeIndicator(float deltaTime)
        {
            // When IsIndicatorRotate is set, a rotate event is posted on every frame of the phase,
            // even after all indicators have been shown. Entries are shown in array order, at most
            // one per frame: with start times 0 and 0.3 and a first frame of 0.5 s, the first
            // shows on that frame and the second on the next. Each entry waits for the one before
            // it.
            if (SpellData.RangeIndicatorConfig == null || SpellData.RangeIndicatorConfig.Length == 0)
            {
                return;
            }

            if (SpellData.IsIndicatorRotate)
            {
                APIEventManager.Dispatcher.PostEvent(EventID.TriggerRotateSpellIndicator, this);
            }

            if (ActivatedSpellIndicator >= SpellData.RangeIndicatorConfig.Length)
            {
                return;
            }

            CurrentActiveTime += deltaTime;
            if (CurrentActiveTime >= SpellData.RangeIndicatorConfig[ActivatedSpellIndicator].StartTime)
            {
                TriggerSpellIndicatorEventData eventData = new TriggerSpellIndicatorEventData(
                    SpellData.RangeIndicatorConfig[ActivatedSpellIndicator], castInfo, SpellData, Owner);
                APIEventManager.Dispatcher.PostEvent(EventID.TriggerShowSpellIndicator, eventData);
                ActivatedSpellIndicator++;
            }
        }
        /// <summary>
        /// Scripts update before the state handler, and HitStack updates after it on every frame,
        /// whatever the state. Indicators advance in Channeling, Casting, Dashing and Unknown.
        /// WaitForCast has no handler, so it holds until Execute is called.
        /// </summary>
        public virtual void OnUpdate(float deltaTime)
        {
            foreach (var script in SpellScripts)
            {
                script.OnUpdate(deltaTime);
            }
            switch (State)
            {
                case SpellState.Ready:
                    ReadyUpdate(deltaTime);
                    break;
                case SpellState.Channeling:
                    ChannelingUpdate(deltaTime);
                    UpdateRangeIndicator(deltaTime);
                    break;
                case SpellState.Casting:
                    CastingUpdate(deltaTime);
                    UpdateRangeIndicator(deltaTime);
                    break;
                case SpellState.Dashing:
                    DashingUpdate(deltaTime);
                    UpdateRangeIndicator(deltaTime);
                    break;
                case SpellState.Cooldown:
                    CooldownUpdate(deltaTime);
                    break;
                case SpellState.Reload:
                    ReloadingUpdate(deltaTime);
                    break;
                case SpellState.Unknown:
                    UpdateRangeIndicator(deltaTime);
                    break;
            }

            HitStack.OnUpdate(deltaTime);
        }

        #endregion

        #region SpellStateChanged

        /// <summary>
        /// Transitions are not checked, and re-entering the same state still posts
        /// SpellStateChanged, as StartReload does between ammo loads. Entering Ready clears
        /// interrupted, which lets the spell channel or cast again after Interrupt.
        /// </summary>
        public virtual void SwitchState(SpellState newState)
        {
            SpellState oldState = State;
            State = newState;
            if (newState == SpellState.Ready)
            {
                interrupted = false;
            }
            APIEventManager.Dispatcher.PostEvent(EventID.SpellStateChanged,
                new SpellStateChangesParameter(this, oldState, newState));
        }

        /// <summary>
        /// LockedByDebuff holds once set: every later call returns before changing anything or
        /// posting an event, so Active, Disable, Lock and Unlock have no effect. Within this class,
        /// only this method assigns Status.
        /// </summary>
        public virtual void SetStatus(SpellStatus newStatus)
        {
            if (Status == SpellStatus.LockedByDebuff)
            {
                return;
            }
            SpellStatus oldStatus = Status;
            Status = newStatus;
            APIEventManager.Dispatcher.PostEvent(EventID.SpellStatusChanged,
                new SpellStatusChangesParameter(this, oldStatus, newStatus));
        }

        /// <summary>
        /// Fills the magazine to the cached maximum and posts an ammo event whose old and new
        /// counts are both the new count. It then returns to Ready and runs the reload-done hooks.
        /// </summary>
        public virtual void FinishReload()
        {
            CurrentAmmo = CalculatedMaxAmmo;
            APIEventManager.Dispatcher.PostEvent(EventID.MainWeaponSpellAmmoChange,
                (object)new SpellAmmoChangeEventData(this, CurrentAmmo, CurrentAmmo, CalculatedMaxAmmo, false));
            SwitchState(SpellState.Ready);
            OnSpellReloadDone();
        }

        /// <summary>
        /// Used both to start a reload and to restart the timer after each ammo load, so the reload
        /// animation replays on every load.
        /// </summary>
        protected virtual void StartReload()
        {
            CurrentReloadTime = 0;
            SwitchState(SpellState.Reload);
            if (!string.IsNullOrEmpty(SpellData.ReloadAnimation))
            {
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(SpellData.ReloadAnimation, 1);
            }
        }

        protected virtual void FinishCooldown()
        {
            SwitchState(SpellState.Ready);
        }

        /// <summary>
        /// An empty magazine skips the cooldown and leaves the state unchanged, so FinishCast can
        /// start a reload instead. The cooldown length is read from GetCoolDown at this moment.
        /// </summary>
        protected virtual void StartCooldown()
        {
            if (CalculatedMaxAmmo > 0 && CurrentAmmo == 0)
            {
                return;
            }
            CurrentCooldown = GetCoolDown();
            SwitchState(SpellState.Cooldown);
        }

        protected virtual string GetCastAnimation() => SpellData.CastAnimation;

        protected virtual void SetCurrentOwnerSpell()
        {
            Owner.CurrentSpell = this;
        }

        /// <summary>
        /// Marks the owner's current spell, zeroes the cast time, enters Casting and runs the
        /// pre-cast hooks, then handles animation, facing and locks. With UseAttackCastPoint, the
        /// animation speed is multiplied by attack speed to match GetCastTime's division: attack
        /// speed 1.5 with CastAnimationSpeed 1 plays at 1.5. The locks added here are removed by
        /// FinishCast or Interrupt under the same data flags, so those flags must not change
        /// mid-cast.
        /// </summary>
        protected virtual void StartCast()
        {
            SetCurrentOwnerSpell();

            CurrentCastTime = 0;
            SwitchState(SpellState.Casting);
            OnSpellPreCast();

            if (!string.IsNullOrEmpty(GetCastAnimation()))
            {
                //Owner Total Stat
                float atkSpeed = Owner.Stats.GetBaseStat(BaseStatDefinitions.attack_spd).Total;
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(GetCastAnimation(),
                    (SpellData.UseAttackCastPoint ? atkSpeed : 1) * SpellData.CastAnimationSpeed);
            }

            if (SpellData.ForceFaceToDirect)
            {
                Owner.SetRotation(new Vector3(0, GameHelper.Angle(castInfo.CastDirection), 0));
            }

            if (SpellData.CastCancelMovement)
            {
                Owner.StopMovement();
                Owner.Status.LockMovement.AddModifier(true);
            }

            if (SpellData.CastLockRotation)
            {
                Owner.Status.LockRotation.AddModifier(true);
            }

            if (SpellData.SpellSlotType == SpellSlotType.NormalAttackSlot)
            {
                Owner.CharacterNFTSpell.TriggerAtNormalAtk();
            }
        }

        protected virtual bool CheckForDashing() => SpellHelper.HasDashPhase(SpellData);

        /// <summary>
        /// Without a dash phase, the finish animation plays and the cooldown starts here; with one,
        /// OnSpellStopDashing does both when the dash ends. An empty magazine then switches to
        /// Reload. The soft rotation lock is applied before the cast's movement and rotation locks
        /// are released.
        /// </summary>
        protected virtual void FinishCast()
        {
            bool checkForDashing = CheckForDashing();
            if (!checkForDashing)
            {
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(SpellData.FinishCastAnimation, SpellData.FinishCastAnimationSpeed);
                StartCooldown();
                
            }
            casted = false;
            if (CalculatedMaxAmmo > 0 && CurrentAmmo == 0)
            {
                StartReload();
            }

            if (SpellData.AfterCastSoftLockRotationTime > 0)
            {
                Owner.ApplySoftLockRotation(Owner.Rotation.eulerAngles, SpellData.AfterCastSoftLockRotationTime);
            }

            if (SpellData.CastCancelMovement)
            {
                Owner.Status.LockMovement.RemoveModifier(true);
            }

            if (SpellData.CastLockRotation)
            {
                Owner.Status.LockRotation.RemoveModifier(true);
            }
        }

        #endregion
        
        #region Calculate Aoe Effect

        protected virtual float GetSpellAoeCircleRadius() => SpellData.AoeCircleRadius;

        /// <summary>
        /// Sweeps a sphere of the given radius downward from the position and returns the raw hits.
        /// GetAttackableUnits filters them down to units.
        /// </summary>
        protected IEnumerable<RaycastHit> GetAoeCircleHit(Vector3 position, float radius)
        {
            return Physics.SphereCastAll(position, radius, Vector3.down, LayerMask.GetMask("ColliderDetector"));
        }

        /// <summary>
        /// Lazy filter over the circle hits. It keeps colliders whose horizontal angle from the
        /// direction is within angle on either side; ApplyAoe passes half of AoeConeAngle, so a
        /// 90-degree cone keeps hits within 45 degrees left or right. As an iterator, it runs the
        /// sphere query when the result is enumerated, not when it is created.
        /// </summary>
        protected IEnumerable<RaycastHit> GetAoeConeHit(Vector3 position, float radius, float angle, Vector3 direction)
        {
            IEnumerable<RaycastHit> hits = GetAoeCircleHit(position, radius);
            foreach (var hit in hits)
            {
                if (Math.Abs(Vector3.SignedAngle((hit.collider.transform.position - position), direction, Vector3.up)) <= angle)
                {
                    yield return hit;
                }
            }
        }

        /// <summary>
        /// Casts a box with the given half extents and rotation from the position along the given
        /// direction.
        /// </summary>
        protected IEnumerable<RaycastHit> GetAoeRectHit(Vector3 position, Vector3 haftRectSize, Vector3 direction, Quaternion rotation)
        {
            return Physics.BoxCastAll(position, haftRectSize, direction, rotation,
                LayerMask.GetMask("ColliderDetector"));
        }

        /// <summary>
        /// The rect case always casts upward with the given rotation, ignoring direction. An
        /// unknown aoe type throws NotImplementedException.
        /// </summary>
        protected IEnumerable<RaycastHit> GetAoeHit(SpellAoeType aoeType, Vector3 position, Vector3 direction, float radius, float angle, Vector3 rectHaftSize, Quaternion rectRotation)
        {
            switch (aoeType)
            {
                case SpellAoeType.AoeCircle:
                    return GetAoeCircleHit(position, radius);
                case SpellAoeType.AoeCone:
                    return GetAoeConeHit(position, radius, angle, direction);
                case SpellAoeType.AoeRect:
                    return GetAoeRectHit(position, rectHaftSize, Vector3.up, rectRotation);
                default:
                    throw new NotImplementedException($"Aoe type {aoeType} not implemented");
            }
        }
        
        /// <summary>
        /// Moves the area by AoeOffset in the cast frame: z along the normalized direction, y
        /// straight up, and x along Cross(direction, up). For direction (0,0,1) that side axis is
        /// (-1,0,0), so a positive x moves the area to the left of the facing. The side axis is not
        /// normalized, so its length follows the direction's horizontal length.
        /// </summary>
        public virtual void ApplyAoe(Vector3 position, Vector3 direction, Action<IEnumerable<IAttackableUnit>> callback = null)
        {
            Vector3 haftUDirect = Vector3.Cross(direction, Vector3.up);
            Vector3 tempOffset = SpellData.AoeOffset.z * direction.normalized + SpellData.AoeOffset.x * haftUDirect + SpellData.AoeOffset.y * Vector3.up;
            Vector3 aoePosition = position + tempOffset;
            var hitResult = GetAoeHit(SpellData.AoeType, aoePosition, direction, GetSpellAoeCircleRadius(), SpellData.AoeConeAngle / 2, SpellData.AoeRectSizes / 2, Quaternion.LookRotation(direction, Vector3.up));

            
            // For melee normal attacks with the electro flag, hits are sorted nearest first by
            // squared distance from the unshifted position, and the callback receives them in that
            // order.
            if (HasElectroEffect
                && (SpellData.SpellSlotType == SpellSlotType.NormalAttackSlot)
                && (Owner.CharData.AttackType == AttackType.Melee))
            {
                hitResult = hitResult.OrderBy(hit =>
                {
                    return Vector3.SqrMagnitude(hit.transform.position - position);
                });
            }

            // The callback receives a lazy sequence, and each enumeration runs the unit filter
            // over the hits again.
            var result = GetAttackableUnits(hitResult);
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// Null or invalid units are skipped, and IsAoeMiss ends false once one unit gets
        /// ApplyEffect. The buffs are filtered for the given phase separately for each target.
        /// HitStack.Hit(true) runs once per area, whether or not anything was hit.
        /// </summary>
        public virtual void ApplyAoeEffect(ICastInfo castInfo, IEnumerable<IAttackableUnit> targets, ISpellProjectile projectile, ApplyEffectType applyEffectType)
        {
            IsAoeMiss = true;
            foreach (var target in targets)
            {
                if (target == null || ValidateTarget(target) == false)
                {
                    continue;
                }
                ApplyEffect(castInfo, target, projectile, GetListEffectBuffByPhase(castInfo.AffectBuffs, this, applyEffectType));
                IsAoeMiss = false;
            }
            HitStack.Hit(true);
        }

        /// <summary>
        /// Keeps hits whose collider carries an ICollisionDetector that points at an
        /// IAttackableUnit. A unit can appear once for each such collider that was hit.
        /// </summary>
        private IEnumerable<IAttackableUnit> GetAttackableUnits(IEnumerable<RaycastHit> hits)
        {
            foreach (var hit in hits)
            {
                if (hit.collider.TryGetComponent<ICollisionDetector>(out var detector) && detector.ColliderCallback is IAttackableUnit)
                {
                    yield return detector.ColliderCallback as IAttackableUnit;
                }
            }
        }
        #endregion

        #region Process Projectile

        protected virtual float GetLaunchProjectileDelayEmission() => SpellData.DelayPerEmission;
        protected virtual int GetProjectilesPerLaunch() => SpellData.ProjectilePerLaunch;

        /// <summary>
        /// This is async void, so the caller, OnSpellCast, resumes at the first await that does not
        /// complete at once. Later cast steps and OnSpellPostCast can therefore run before all
        /// projectiles exist. Scripts are notified even when projectileData is null.
        /// </summary>
        public virtual async void LaunchProjectiles()
        {
            foreach (var script in SpellScripts)
            {
                script.LaunchProjectiles();
            }
            if (projectileData == null)
            {
                return;
            }

            int projectilePerLaunch = GetProjectilesPerLaunch();
            // Recoil is a yaw offset in degrees for each projectile. A fixed spread starts at
            // minus half the total and adds RecoilPerProjectileLaunch from the second projectile
            // on: 10 degrees and 3 projectiles give -15, -5 and 5. UseRandomRecoil instead draws
            // each angle between -10 and 10, and zero recoil fires every projectile straight.
            var recoil = -SpellData.RecoilPerProjectileLaunch * projectilePerLaunch / 2f;
            var delayTimeSpan = TimeSpan.FromSeconds(GetLaunchProjectileDelayEmission());
            IsProjectileMiss = true;

            for (int i = 0; i < projectilePerLaunch; ++i)
            {
                if (SpellData.RecoilPerProjectileLaunch == 0)
                {
                    recoil = 0;
                }
                else if (SpellData.UseRandomRecoil)
                {
                    recoil = UnityEngine.Random.Range(-SpellData.RecoilPerProjectileLaunch,
                        SpellData.RecoilPerProjectileLaunch);
                }
                else if (i > 0)
                {
                    recoil += SpellData.RecoilPerProjectileLaunch;
                }
                // The owner's stat overrides are written into projectileData itself before each
                // spawn, so they stay on that data object after the launch.
                if (Owner.Stats.overrideBounce != null)
                    projectileData.CanBounce = (bool) Owner.Stats.overrideBounce;
                
                if (Owner.Stats.overrideBounceLimit != null)
                {
                    projectileData.BounceTimeLimitation = (int) Owner.Stats.overrideBounceLimit;
                }

                if (Owner.Stats.overridePierce != null)
                    projectileData.CanPierceWall = (bool) Owner.Stats.overridePierce;
                if (Owner.Stats.overridePierceLimit != null)
                    projectileData.ThroughWallTimeLimitation = (int) Owner.Stats.overridePierceLimit;
                var projectile =
                    await CreateProjectileAsync(projectileData, recoil);
                // The emission delay follows each created projectile, including the last. A null
                // projectile skips the delay but is still stored as spellProjectile.
                if (projectile != null)
                {
                    ApplyVfxForProjectile(projectile, ProjectileVfxIds.ToArray());
                    if (delayTimeSpan.TotalMilliseconds > 0)
                    {
                        await UniTask.Delay(delayTimeSpan);
                    }
                }
                spellProjectile = projectile;
            }
        }

        /// <summary>
        /// Spawns at an explicit position with yaw 0 and a chosen fly type, for callers that place
        /// projectiles themselves. Speed and lifetime add the owner's bullet_speed and
        /// bullet_lifetime stats: a data speed of 10 plus 2 gives 12.
        /// </summary>
        public virtual async Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, SpellProjectileFlyType overrideFlyType, Vector3 position,
            ICastInfo castInfo, int ricochetTime = 0)
        {
            float bulletExtraSpd = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed).Total;
            float bulletExtraLifeTime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime).Total;

            var processData = new CreateProjectileData()
            {
                Data = data,
                LifeTime = data.LifeTime + bulletExtraLifeTime,
                Speed = data.Speed + bulletExtraSpd,
                TurnRate = data.TurnRate
            };
            var newProjectile = await GameSpawnManager.Instance.CreateSpellProjectile(processData, position.x, position.y,
                    position.z, 0);
            newProjectile.CastInfo = castInfo;
            newProjectile.StartDirection = castInfo.CastDirection.normalized;
            newProjectile.Target = castInfo.Target;
            newProjectile.TargetPosition = castInfo.TargetPosition;
            newProjectile.StartPosition = position;
            newProjectile.OriginSpell = this;
            newProjectile.RicochetTime = ricochetTime;
            newProjectile.AllowHitSameTarget = data.AllowHitSameTarget;
            newProjectile.AllowBounce = data.CanBounce;
            newProjectile.AllowPierceWall = data.CanPierceWall;
            newProjectile.Rotation = GameHelper.RotationFromDirection(castInfo.CastDirection);
            newProjectile.LoadProjectileScript(data.ProjectileScript, overrideFlyType);

            if (SpellHelper.HasLaunchVfxIds(this))
            {
                PlayVfxs(LaunchProjectileVfxIds, position, Quaternion.identity, Owner, newProjectile, castInfo.Target);
            }

            if (SpellHelper.HasLaunchSfxId(SpellData))
            {
                PlaySfx(SpellData.LaunchProjectileSfxID, position);
            }
            
            
            return newProjectile;
        }

        /// <summary>
        /// Plays the ids at the projectile's current pose, attached to the projectile and with no
        /// target. A null projectile is ignored.
        /// </summary>
        public void ApplyVfxForProjectile(ISpellProjectile projectile, int[] projectileVfxs)
        {
            if (projectile == null)
            {
                return;
            }
            PlayVfxs(projectileVfxs, projectile.Position, projectile.Rotation, Owner, projectile, null);
        }

        /// <summary>
        /// Uses the same side-axis convention as ApplyAoe, plus an extra push of offsetByCastDirect
        /// along the start direction. For direction (0,0,1), offset (0.5, 1, 0.2) and
        /// OffsetByCastDirect 1, the result is (-0.5, 1, 1.2).
        /// </summary>
        protected virtual Vector3 GetProjectileOffsetPosition(Vector3 startDirection, Vector3 projectileStartPositionOffset, float offsetByCastDirect)
        {
            Vector3 haftUDirect = Vector3.Cross(startDirection, Vector3.up);
            Vector3 tempOffset = projectileStartPositionOffset.z * startDirection.normalized +
                                 projectileStartPositionOffset.x * haftUDirect +
                                 projectileStartPositionOffset.y * Vector3.up;

            return startDirection * offsetByCastDirect + tempOffset;
        }

        /// <summary>
        /// Returns null when the owner is missing or dead, so callers must handle null. Rotating
        /// the cast direction by the recoil angle around the up axis gives StartDirection, and the
        /// spawn yaw is the owner's yaw plus the recoil.
        /// </summary>
        public virtual async Task<ISpellProjectile> CreateProjectileAsync(IProjectileData data, float recoil = 0,
            int ricochetTime = 0)
        {

            if (Owner == null || Owner.IsDead)
            {
                return null;
            }
            
            float projectileY = Owner.Rotation.eulerAngles.y + recoil;
            Vector3 startDirection =
                Quaternion.AngleAxis(recoil, Vector3.up) * castInfo.CastDirection.normalized;
            Vector3 offsetPosition = GetProjectileOffsetPosition(startDirection,
                ArrayDataHelper.GetVector3(SpellData.ProjectileStartPositionOffset), SpellData.OffsetByCastDirect);
            Vector3 initPosition = Owner.Position + offsetPosition;
            float bulletExtraSpd = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_speed).Total;
            float bulletExtraLifeTime = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.bullet_lifetime).Total;

            var processData = new CreateProjectileData()
            {
                Data = data,
                LifeTime = data.LifeTime + bulletExtraLifeTime,
                Speed = data.Speed + bulletExtraSpd,
                TurnRate = data.TurnRate
            };
            var newProjectile = await GameSpawnManager.Instance.CreateSpellProjectile(processData, initPosition.x, initPosition.y,
                    initPosition.z, projectileY);
            newProjectile.CastInfo = castInfo;
            newProjectile.StartDirection = startDirection;
            newProjectile.Target = castInfo.Target;
            newProjectile.TargetPosition = castInfo.TargetPosition;
            newProjectile.StartPosition = initPosition;
            newProjectile.OriginSpell = this;
            newProjectile.RicochetTime = ricochetTime;
            newProjectile.AllowHitSameTarget = data.AllowHitSameTarget;
            newProjectile.AllowBounce = data.CanBounce;
            newProjectile.AllowPierceWall = data.CanPierceWall;
            newProjectile.Rotation = GameHelper.RotationFromDirection(castInfo.CastDirection);
            newProjectile.LoadProjectileScript(data.ProjectileScript, data.FlyType);

            if (SpellHelper.HasLaunchVfxIds(this))
            {
                PlayVfxs(LaunchProjectileVfxIds, initPosition, Quaternion.identity, Owner, newProjectile, castInfo.Target);
            }

            if (SpellHelper.HasLaunchSfxId(SpellData))
            {
                PlaySfx(SpellData.LaunchProjectileSfxID, initPosition);
            }

            return newProjectile;
        }


        #endregion

        #region Channel Spell

        /// <summary>
        /// Vfx and sfx play at castInfo.TargetPosition, and the pre-channel hooks run before facing
        /// and locks are applied. The locks added here are released in FinishChannel or Interrupt
        /// under the same data flags, so those flags must stay unchanged during a channel.
        /// </summary>
        protected virtual void StartChannel()
        {
            Owner.CurrentSpell = this;
            CurrentChannelTime = 0;
            SwitchState(SpellState.Channeling);
            if (SpellHelper.HasChannelingVfx(this))
            {
                PlayVfxs(ChannelingVfxIds, castInfo.TargetPosition, Owner.Rotation, Owner, null, castInfo.Target);
            }

            if (SpellHelper.HasChannelingSfx(SpellData))
            {
                PlaySfx(SpellData.ChannelSfxID, castInfo.TargetPosition, castInfo.Target);
            }

            if (!string.IsNullOrEmpty(SpellData.ChannelAnimation))
            {
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(SpellData.ChannelAnimation, SpellData.ChannelAnimationSpeed);
            }

            OnSpellPreChannel();

            if (SpellData.ForceFaceToDirect)
            {
                Owner.SetRotation(new Vector3(0, GameHelper.Angle(castInfo.CastDirection), 0));
            }

            if (SpellData.ChannelCancelMovement)
            {
                Owner.StopMovement();
                Owner.Status.LockMovement.AddModifier(true);
            }
            if (SpellData.ChannelLockRotation)
            {
                Owner.Status.LockRotation.AddModifier(true);
            }
        }

        /// <summary>
        /// Releases the channel locks before StartCast can add the cast's own locks. It then either
        /// casts at once, waits in WaitForCast for the next Execute, or starts the cooldown. The
        /// post-channel hooks run last, after StartCast when casting immediately.
        /// </summary>
        protected virtual void FinishChannel()
        {
            if (SpellData.ChannelCancelMovement)
            {
                Owner.Status.LockMovement.RemoveModifier(true);
            }
            if (SpellData.ChannelLockRotation)
            {
                Owner.Status.LockRotation.RemoveModifier(true);
            }
            if (SpellData.CastImmediatelyAfterChannel)
            {
                StartCast();
            }
            else if (SpellData.CastAfterChannel)
            {
                this.SwitchState(SpellState.WaitForCast);
            }
            else
            {
                StartCooldown();
            }

            OnSpellPostChanneling();
        }

        #endregion

        #region SpellEvents

        public virtual void OnSpellProjectileCollideHitExit(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        {
            
        }

        public virtual void OnSpellProjectileTriggerHitExit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            
        }

        /// <summary>
        /// Physical collisions only matter for obstacles, where they drive bouncing. Unit hits
        /// arrive through the trigger path.
        /// </summary>
        public virtual void OnSpellProjectileCollideHit(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellProjectileCollideHit(hitObject, other, projectile);
            }

            var hitCallObject = hitObject.ColliderCallback.GetGameObject();
            if (hitCallObject is IObstacle)
            {
                ProjectileCollideObstacle(hitCallObject as IObstacle, other, projectile);
                return;
            }
        }

        public virtual void OnSpellProjectileCollideHitStay(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        {
            
        }

        public virtual void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            
        }

        /// <summary>
        /// Scripts see every trigger first. A unit hit is then handled as a character hit, and an
        /// obstacle hit can stop the projectile or count a wall pass.
        /// </summary>
        public virtual void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellProjectileTriggerHit(hitObject, projectile);
            }

            var hitCallObject = hitObject.ColliderCallback.GetGameObject();
            if (hitCallObject == null)
            {
                return;
            }

            if (hitCallObject is IAttackableUnit)
            {
                ProjectileHitCharacter(hitCallObject as IAttackableUnit, projectile);
                return;
            }

            if (hitCallObject is IObstacle)
            {
                ProjectileHitObstacle(hitCallObject as IObstacle, projectile);
            }
        }

        public virtual void OnSpellProjectileMove(ISpellProjectile projectile)
        {
        }

        #region Project Event

        /// <summary>
        /// Without bounce permission, this leaves the projectile alone. Reaching
        /// BounceTimeLimitation, unless it is -1, kills and removes the projectile and plays hit
        /// effects. Otherwise the bounce count goes up and StartDirection is reflected about the
        /// first contact normal: moving (1,0,0) into a wall with normal (-1,0,0) gives (-1,0,0).
        /// </summary>
        protected virtual void ProjectileCollideObstacle(IObstacle obstacle, Collision other, ISpellProjectile projectile)
        {
            if (!CanSpellProjectileBounce(projectile))
            {
                return;
            }

            if (projectile.BounceTime >= projectile.Data.BounceTimeLimitation
                && projectile.Data.BounceTimeLimitation != -1)
            {
                projectile.SetDie();
                GameSpawnManager.Instance.RemoveObject(projectile);
                PlayProjectileHitObstacleVfxs(obstacle, projectile);
                return;
            }

            projectile.BounceTime++;
            var contactPoint = other.GetContact(0);
            var normal = contactPoint.normal;
            var newDirection = Vector3.Reflect(projectile.StartDirection, normal);
            projectile.StartDirection = newDirection;
        }

        /// <summary>
        /// Only obstacles with PreventBulletGoThrough matter, and dead projectiles are ignored. A
        /// projectile that cannot pierce is killed and removed, and plays hit vfx and sfx. One that
        /// can pierce has WallThroughTime raised, and CanSpellProjectilePierceWall checks that
        /// count at the next wall.
        /// </summary>
        protected virtual void ProjectileHitObstacle(IObstacle obstacle, ISpellProjectile projectile)
        {
            if (!projectile.IsAlive())
            {
                return;
            }
            
            if (obstacle.PreventBulletGoThrough)
            {
                if (!CanSpellProjectilePierceWall(projectile))
                {
                    projectile.SetDie();
                    
                    GameSpawnManager.Instance.RemoveObject(projectile);
                    
                    PlayProjectileHitObstacleVfxs(obstacle, projectile);
                    if (SpellHelper.HasProjectileHitSfx(SpellData))
                    {
                        PlaySfx(SpellData.ProjectileHitSfxID, projectile.Position, projectile);
                    }

                    return;
                }

                projectile.WallThroughTime++;
            }
        }

        protected virtual void PlayProjectileHitObstacleVfxs(IObstacle obstacle, ISpellProjectile projectile)
        {
            if (SpellHelper.HasProjectileHitVfx(this))
            {
                PlayVfxs(ProjectileHitVfxIds, projectile.Position, projectile.Rotation, Owner, projectile, obstacle);
            }
        }

        protected virtual void PlayProjectileHitCharacterVfxs(IAttackableUnit character, ISpellProjectile projectile)
        {
            if (SpellHelper.HasProjectileHitVfx(this))
            {
                PlayVfxs(ProjectileHitVfxIds, projectile.Position, projectile.Rotation, Owner, projectile, character);
            }
        }

        /// <summary>
        /// Invalid targets and dead projectiles are ignored. A unit already in CollidedObjects is
        /// skipped unless AllowHitSameTarget is set, and each unit is recorded once. With
        /// OnProjectileHit in AOEApplyType the hit becomes an area around the projectile; otherwise
        /// only the struck unit gets the effect, and only if OnProjectileHit is in ApplyEffectType.
        /// </summary>
        protected virtual void ProjectileHitCharacter(IAttackableUnit character, ISpellProjectile projectile)
        {
            if (!ValidateTarget(character) || !projectile.IsAlive()) return;

            if (!projectile.AllowHitSameTarget && projectile.CollidedObjects.Contains(character))
            {
                return;
            }

            if (!projectile.CollidedObjects.Contains(character))
            {
                projectile.CollidedObjects.Add(character);
            }

            PlayProjectileHitCharacterVfxs(character, projectile);
            if (SpellHelper.HasProjectileHitSfx(SpellData))
            {
                PlaySfx(SpellData.ProjectileHitSfxID, projectile.Position, projectile);
            }
            if (SpellData.AOEApplyType.HasFlag(SpellAOEApplyType.OnProjectileHit))
            {
                if (SpellHelper.HasAoeVfx(this))
                {
                    PlayVfxs(AoeVfxIds, projectile.Position, projectile.Rotation, Owner, projectile, character);
                }
                if (SpellHelper.HasAoeSfx(SpellData))
                {
                    PlaySfx(SpellData.AoeSfxID, projectile.Position, projectile);
                }
                if (SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnAOE))
                {
                    ApplyAoe(projectile.Position, projectile.FaceDirection, (targets) =>
                        {
                            ApplyAoeEffect(projectile.CastInfo, targets, projectile,
                                ApplyEffectType.OnAOE | ApplyEffectType.OnProjectileHit); ;
                        }
                    );
                }
            }
            else if (SpellHelper.IsValidTarget(projectile.CastInfo.From, character, SpellData.TargetFilterFlags) && SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnProjectileHit))
            {
                ApplyEffect(projectile.CastInfo, character, projectile,
                    GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnProjectileHit));
            }

            // HitTargetTimeLimitation -1 means no limit; with 3, the projectile is removed on its
            // third counted hit. Every accepted hit marks the spell as not missed and feeds the
            // hit stack, even when no effect flag applied.
            projectile.UnitHitCount++;
            if (projectile.Data.HitTargetTimeLimitation != -1 && projectile.UnitHitCount >= projectile.Data.HitTargetTimeLimitation)
            {
                GameSpawnManager.Instance.RemoveObject(projectile);
            }
            IsProjectileMiss = false;
            
            HitStack.Hit(true);
        }

        #endregion

        #endregion

        #region Dash Handler

        protected virtual bool UseForcedDash() => false;

        /// <summary>
        /// The dash runs on the dash target, which is the owner or castInfo.Target depending on
        /// DashSelfUseOnly. The parameter's callbacks bring control back through
        /// OnSpellStartDashing, OnSpellDashing and OnSpellStopDashing.
        /// </summary>
        public virtual void StartDashing()
        {
            SwitchState(SpellState.Dashing);
            var target = GetDashTarget();
            target.DashToDirection(CreateDashParameter(), UseForcedDash());
            if (SpellHelper.HasDashVfx(this))
            {
                PlayVfxs(DashVfxIds, target.Position, target.Rotation, Owner, null, castInfo.Target);
            }

            if (SpellHelper.HasDashSfx(SpellData))
            {
                PlaySfx(SpellData.DashSfxID, target.Position, target);
            }
        }

        /// <summary>
        /// Direction, speed and distances are handed over as delegates, so they are computed when
        /// the dash invokes them, not when the parameter is built.
        /// </summary>
        protected virtual IDashParameter CreateDashParameter()
        {
            return new DashParameter()
            {
                UseCalculatedDistance = UseDashCalculatedDistance(),
                GetDirection = GetDashDirection,
                GetSpeed = GetDashSpeed,
                GetEstimateDistance = GetDashEstimateDistance,
                GetCalculatedDistance = GetCalculateDistance,
                Animation = SpellData.DashAnimation,
                FaceToDirection = SpellData.ForceFaceToDirect,
                DashVulnerable = SpellData.DashVulnerable,
                DashColliding = SpellData.DashColliding,
                OnStartDashing = OnSpellStartDashing,
                OnDashing = OnSpellDashing,
                OnStopDashing = OnSpellStopDashing,
                DashLayerIndex = SpellData.DashLayer,
                DashMetaData = new DashMetaData()
            };
        }

        protected virtual bool UseDashCalculatedDistance() => SpellData.UseCalculatedDashDistance;

        protected virtual IAttackableUnit GetDashTarget()
        {
            if (!SpellData.DashSelfUseOnly)
            {
                return castInfo.Target;
            }

            return Owner;
        }
        /// <summary>
        /// Flattens the cast direction without renormalizing it, so a tilted direction gets
        /// shorter: (0, 0.6, 0.8) becomes (0, 0, 0.8). That shortens the estimated end point in
        /// GetCalculateDistance by the same factor.
        /// </summary>
        protected virtual Vector3 GetDashDirection()
        {
            Vector3 direct = castInfo.CastDirection;
            direct.y = 0;
            return direct;
        }

        protected virtual float GetDashSpeed() => SpellData.DashSpeed;

        protected virtual float GetDashEstimateDistance() => SpellData.DashDistance;

        /// <summary>
        /// Projects the estimated end point from the dash target and asks GameplayHelper for the
        /// final position, given the target's radius and obstacle mask. It returns the distance
        /// from the start to that position.
        /// </summary>
        protected virtual float GetCalculateDistance()
        {
            var unit = GetDashTarget();
            return (GameplayHelper.GetDashFinalPosition(unit.Position,
                unit.Position + GetDashDirection() * GetDashEstimateDistance(),
                unit.MoveController.CharacterRadius,
                unit.MoveController.GetObstacleLayerMask()) - unit.Position).magnitude;
        }

        #endregion

        protected virtual bool CheckForLaunchProjectile() => SpellData.ProjectilePerLaunch != 0;

        #region Spell Script Interface

        /// <summary>
        /// Fires once per cast at the cast point. It runs scripts, dash, projectile launch, casting
        /// vfx and sfx, the start-of-cast area and the single-target OnCast effect, then
        /// OnSpellPostCast, which pays cost and ammo. The single-target effect needs a non-null
        /// target that is valid for castInfo.From.
        /// </summary>
        public virtual void OnSpellCast()
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellCast();
            }

            if (CheckForDashing())
            {
                StartDashing();
            }
            if (CheckForLaunchProjectile())
            {
                LaunchProjectiles();
            }
            if (SpellHelper.HasCastingVfx(this))
            {
                PlayVfxs(CastingVfxIds, GetCastPosition(castInfo), Quaternion.identity, Owner, null, castInfo.Target);
            }

            if (SpellHelper.HasCastingSfx(SpellData))
            {
                PlaySfx(SpellData.CastSfxID, GetCastPosition(castInfo), castInfo.Target);
            }

            if (SpellData.AOEApplyType.HasFlag(SpellAOEApplyType.OnStartCast))
            {
                if (SpellHelper.HasAoeVfx(this))
                {
                    PlayVfxs(AoeVfxIds, GetCastPosition(castInfo), GameHelper.RotationFromDirection(castInfo.CastDirection), Owner, null, castInfo.Target);
                }

                if (SpellHelper.HasAoeSfx(SpellData))
                {
                    PlaySfx(SpellData.AoeSfxID, GetCastPosition(castInfo), castInfo.Target);
                }

                if (SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnAOE))
                {
                    ApplyAoe(GetCastPosition(castInfo), GetCastDirection(castInfo), (target) =>
                    {
                        ApplyAoeEffect(castInfo, target, null, ApplyEffectType.OnCast | ApplyEffectType.OnAOE);
                    });
                }
            }

            if (castInfo.Target != null && SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnCast) && SpellHelper.IsValidTarget(castInfo.From, castInfo.Target, SpellData.TargetFilterFlags))
            {
                ApplyEffect(castInfo, castInfo.Target, null, GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnCast));
            }

            OnSpellPostCast();
        }






        /// <summary>
        /// Called on every channel frame. Channel areas are centred on castInfo.TargetPosition
        /// through GetCastPosition and use the channel-phase buffs.
        /// </summary>
        public virtual void OnSpellChanneling()
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellChanneling();
            }

            if (SpellData.AOEApplyType.HasFlag(SpellAOEApplyType.OnChanneling) && SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnAOE))
            {
                ApplyAoe(GetCastPosition(castInfo), castInfo.CastDirection, (target) =>
                {
                    ApplyAoeEffect(castInfo, target, null, ApplyEffectType.OnAOE | ApplyEffectType.OnChannel); ;
                });
            }



            if (castInfo.Target != null && SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnChannel) && SpellHelper.IsValidTarget(castInfo.From, castInfo.Target, SpellData.TargetFilterFlags))
            {
                ApplyEffect(castInfo, castInfo.Target, null, GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnChannel));
            }
        }

        /// <summary>
        /// Ammo is paid after the cast effects, so the last round still fires. The
        /// NormalAttackTriggerCast buff event is raised only when this spell is the owner's normal
        /// attack spell.
        /// </summary>
        public virtual void OnSpellPostCast()
        {
            casted = true;
            PaySpellCost();
            PayAmmo();
            foreach (var script in SpellScripts)
            {
                script.OnSpellPostCast();
            }

            if (this == Owner.NormalAttackSpell)
            {
                GameplayHelper.TriggerBuffEventProcess(
                    new ProcessBuffEventInfo(Owner, BuffEventType.NormalAttackTriggerCast),
                    new ProcessBuffEventTriggerData(Owner, this, null, null));
            }
        }

        public virtual void OnSpellPostChanneling()
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellPostChanneling();
            }
        }

        public virtual void OnSpellPreCast()
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellPreCast();
            }
        }

        public virtual void OnSpellPreChannel()
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellPreChannel();
            }
        }

        /// <summary>
        /// The projectile is removed before the interruption check, so an interrupted arrival just
        /// disappears. Otherwise an arrival area and a direct OnProjectileReached effect on
        /// projectile.Target can both apply.
        /// </summary>
        public virtual void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellProjectileReachedDestination(isInterrupted, projectile);
            }

            GameSpawnManager.Instance.RemoveObject(projectile);
            if (isInterrupted)
            {
                return;
            }

            if (SpellData.AOEApplyType.HasFlag(SpellAOEApplyType.OnProjectileReachTarget))
            {
                if (SpellHelper.HasAoeVfx(this))
                {
                    PlayVfxs(AoeVfxIds, projectile.Position, projectile.Rotation, Owner, projectile, null);
                }

                if (SpellHelper.HasAoeSfx(SpellData))
                {
                    PlaySfx(SpellData.AoeSfxID, projectile.Position, projectile);
                }

                if (SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnAOE))
                {
                    ApplyAoe(projectile.Position, projectile.FaceDirection, (target) =>
                    {
                        ApplyAoeEffect(projectile.CastInfo, target, projectile,
                            ApplyEffectType.OnAOE | ApplyEffectType.OnProjectileReached);
                    });
                }

            }

            if (projectile.Target != null && SpellHelper.IsValidTarget(projectile.CastInfo.From, projectile.Target, SpellData.TargetFilterFlags)
                && SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnProjectileReached))
            {
                ApplyEffect(projectile.CastInfo, projectile.Target, projectile,
                    GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnProjectileReached));
            }
        }

        /// <summary>
        /// Clears timers and indicator progress and refills ammo from the last cached maximum.
        /// State and Status are left unchanged.
        /// </summary>
        public virtual void ResetSpell()
        {
            ResetTimer();
            ResetVariables();
            CurrentAmmo = CalculatedMaxAmmo;
        }
        #endregion

        #region Interrupt
        /// <summary>
        /// Stops a dash in progress and clears the cast, finish and channel animation triggers. It
        /// releases the locks of a running channel or cast, sets interrupted so the update handlers
        /// stop advancing, and starts the cooldown. interrupted stays set until the spell next
        /// enters Ready.
        /// </summary>
        public virtual void Interrupt()
        {
            Debug.Log("interrupppppppttt");
            if (State == SpellState.Dashing)
            {
                var target = SpellData.DashSelfUseOnly ? Owner : castInfo.Target;
                target.AnimationController.ResetTriggerAnimation(SpellData.DashAnimation);
                target.StopDashing();
                target.MoveController.Clear();
            }

            Owner.AnimationController.ResetTriggerAnimation(SpellData.CastAnimation);
            Owner.AnimationController.ResetTriggerAnimation(SpellData.FinishCastAnimation);
            Owner.AnimationController.ResetTriggerAnimation(SpellData.ChannelAnimation);

            if (State == SpellState.Channeling)
            {
                if (SpellData.ChannelCancelMovement)
                {
                    Owner.Status.LockMovement.RemoveModifier(true);
                }

                if (SpellData.ChannelLockRotation)
                {
                    Owner.Status.LockRotation.RemoveModifier(true);
                }
            }
            else if (State == SpellState.Casting)
            {
                if (SpellData.CastCancelMovement)
                {
                    Owner.Status.LockMovement.RemoveModifier(true);
                }

                if (SpellData.CastLockRotation)
                {
                    Owner.Status.LockRotation.RemoveModifier(true);
                }
            }
            casted = false;
            interrupted = true;
            StartCooldown();
        }

        #endregion

        #region Spell Cost

        /// <summary>
        /// Empty hook called from OnSpellPostCast before ammo is paid.
        /// </summary>
        public virtual void PaySpellCost()
        {

        }
        /// <summary>
        /// Refreshes the magazine cache and schedules the automatic reload AutoReloadTime seconds
        /// from now.
        /// </summary>
        public void TriggerAutoReload()
        {
            CalculatedMaxAmmo = GetMaxAmmo();
            NextReloadTime = Time.time + SpellData.AutoReloadTime;
        }
        /// <summary>
        /// Spells without a magazine pay nothing. Otherwise ammo drops by AmmoConsumePerCast, with
        /// a floor of zero, unless the owner has UnlimitedSpellBullet: 3 rounds paying 2 leave 1,
        /// and 1 paying 2 leaves 0. An empty normal-attack magazine fires the owner's reload hook,
        /// and the ammo event reports the old and new counts.
        /// </summary>
        public virtual void PayAmmo()
        {
            if (CalculatedMaxAmmo <= 0)
            {
                return;
            }

            TriggerAutoReload();

            int oldAmmoCount = CurrentAmmo;
            if (!Owner.UnlimitedSpellBullet)
                CurrentAmmo = Mathf.Max(0, CurrentAmmo - SpellData.AmmoConsumePerCast);
            if (CurrentAmmo <= 0 && SpellData.SpellSlotType == SpellSlotType.NormalAttackSlot)
            {
                Owner.CharacterNFTSpell.TriggerAtReload();
            }

            APIEventManager.Dispatcher.PostEvent(EventID.MainWeaponSpellAmmoChange,
                (object)new SpellAmmoChangeEventData(this, oldAmmoCount, CurrentAmmo, CalculatedMaxAmmo, false));
        }
        #endregion

        #region Calculate

        protected virtual Vector3 GetCastPosition(ICastInfo castInfo) => castInfo.TargetPosition;

        protected virtual Vector3 GetCastDirection(ICastInfo castInfo) => castInfo.CastDirection;
        #region Stats
        /// <summary>
        /// Physical plus magic damage. The magic part here is zero, so a subclass adds magic damage
        /// by overriding GetSpellMagicDamage.
        /// </summary>
        public virtual float GetSpellTotalDamage()
        {
            return GetSpellPhysicDamage() + GetSpellMagicDamage();
        }

        /// <summary>
        /// Adds the flat bonuses to the scaled attack, then applies the percent bonus. With
        /// SpellPhysicDamageBonus 10, flat bonus 5, atk 100, multiplier 1.2 and percent 20, the
        /// result is (15 + 120) × 1.2 = 162.
        /// </summary>
        public float GetSpellPhysicDamage()
        {
            float ownerBaseAtk = Owner.Stats.GetBaseStat(BaseStatDefinitions.atk).Total;
            return ((SpellData.SpellPhysicDamageBonus + PhysicDamageBonusFlat) + ownerBaseAtk * SpellData.SpellBasePhysicDamageMultiply) * (1f + PhysicBonusDamagePercent / 100f);
        }

        public virtual float GetSpellMagicDamage()
        {
            return 0;
        }

        /// <summary>
        /// Spells that cannot reduce cooldown use the raw value. Equipment spells scale by
        /// weapon_skill_cd_rate. Spells without equipment divide by attack speed when
        /// UseAttackCastPoint is set and otherwise scale by hero_skill_cd_rate. With a base of 10,
        /// attack speed 2 gives 5, and a rate of 0.2 gives 8.
        /// </summary>
        public virtual float GetCoolDown()
        {
            if (SpellData.CanReduceCooldown == false)
            {
                return SpellData.Cooldown;
            }

            float cooldown = SpellData.Cooldown;
            if (Equipment == null)
            {
                if (SpellData.UseAttackCastPoint)
                {
                    cooldown /= Owner.Stats.GetBaseStat(BaseStatDefinitions.attack_spd).Total;
                }
                else
                {
                    cooldown *= 1 - Owner.Stats.GetBaseStat(BaseStatDefinitions.hero_skill_cd_rate).Total;
                }
            }
            else
            {
                cooldown *= 1 - Owner.Stats.GetBaseStat(BaseStatDefinitions.weapon_skill_cd_rate).Total;
            }


            return cooldown;
        }

        /// <summary>
        /// ReloadTimePerAmmo 2 with reload_spd 0.25 gives 1.5 seconds per load.
        /// </summary>
        public virtual float GetReloadTime()
        {
            return SpellData.ReloadTimePerAmmo * (1 - Owner.Stats.GetBaseStat(BaseStatDefinitions.reload_spd).Total);
        }

        /// <summary>
        /// With UseAttackCastPoint, an AnimationCastPoint of 0.4 divided by attack speed 2 gives
        /// 0.2; otherwise the raw cast point is used.
        /// </summary>
        public virtual float GetCastTime()
        {
            float castTime = SpellData.AnimationCastPoint;
            if (SpellData.UseAttackCastPoint)
            {
                castTime /= Owner.Stats.GetBaseStat(BaseStatDefinitions.attack_spd).Total;
            }

            return castTime;
        }

        /// <summary>
        /// Zero or negative input is stored as zero; in Cooldown state, the next CooldownUpdate
        /// then returns the spell to Ready.
        /// </summary>
        public void SetCurrentCooldown(float cooldown)
        {
            if (cooldown <= 0f)
                CurrentCooldown = 0;
            else
                CurrentCooldown = cooldown;
        }
        

        #endregion

        /// <summary>
        /// Scaled the same way as GetCastTime, so the cast point and cancel point keep their ratio
        /// as attack speed changes.
        /// </summary>
        public virtual float GetAnimationCastCancelPoint()
        {
            var cancelTime = SpellData.AnimationCastCancelPoint;
            if (SpellData.UseAttackCastPoint)
            {
                float atkSpeed = Owner.Stats.GetBaseStat(BaseStatDefinitions.attack_spd).Total;
                cancelTime /= atkSpeed;
            }
            return cancelTime;
        }

        /// <summary>
        /// The weapon_ammo_bonus multiplier applies only under normal-attack damage logic:
        /// MaxAmmoCount 6 with a bonus of 1.4 gives 8.4, which rounds to 8. A MaxAmmoCount of zero
        /// or less leaves the spell without a magazine.
        /// </summary>
        public virtual int GetMaxAmmo()
        {
            float weaponAmmoBonus = 1;
            if (UseNormalAttackDamageLogic)
            {
                weaponAmmoBonus = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.weapon_ammo_bonus).Total;
            }

            return Mathf.RoundToInt(SpellData.MaxAmmoCount * weaponAmmoBonus);
        }

        #endregion

        #region Reloading Spell Process

        public virtual void OnSpellReloading()
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellReloading();
            }
        }

        /// <summary>
        /// Adds one load, clamped to the cached maximum: max 6, ammo 5 and 2 per load give 6. The
        /// event's last argument is true here to mark a reload step, while PayAmmo passes false.
        /// </summary>
        public virtual void OnSpellAmmoLoaded()
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellAmmoLoaded();
            }
            var oldAmmoCount = CurrentAmmo;
            CurrentAmmo = Mathf.Min(CalculatedMaxAmmo, CurrentAmmo + SpellData.AmmoPerReload);
            APIEventManager.Dispatcher.PostEvent(EventID.MainWeaponSpellAmmoChange,
                (object)new SpellAmmoChangeEventData(this, oldAmmoCount, CurrentAmmo, CalculatedMaxAmmo, true));
        }

        /// <summary>
        /// The reload sound plays before the scripts are notified.
        /// </summary>
        public virtual void OnSpellReloadDone()
        {
            if (SpellHelper.HasReloadSfx(SpellData))
            {
                PlaySfx(SpellData.ReloadSfxID, Owner.Position, Owner);
            }

            foreach (var script in SpellScripts)
            {
                script.OnSpellReloadDone();
            }
        }
        #endregion

        #region Vfx
        public virtual void PlayVfx(int vfxID, Vector3 position, Quaternion rotation,
            IGraphicObject from, IGraphicObject projectile = null, IGraphicObject target = null)
        {
            VfxManager.Instance.VisualizeVfx(vfxID, position, rotation, from, projectile, target);
        }

        /// <summary>
        /// Plays every id at the same pose and with the same attachments, in list order.
        /// </summary>
        public virtual void PlayVfxs(IEnumerable<int> vfxIDs, Vector3 position, Quaternion rotation,
            IGraphicObject from, IGraphicObject projectile = null, IGraphicObject target = null)
        {
            foreach (var vfxID in vfxIDs)
            {
                PlayVfx(vfxID, position, rotation, from, projectile, target);
            }
        }

        #endregion

        #region Buffs
        /// <summary>
        /// Resolves each id through ContentManager. An id with no data becomes null, and ApplyBuff
        /// skips it.
        /// </summary>
        public virtual void ApplyBuffs(IEnumerable<int> buffIds, IAttackableUnit owner, IAttackableUnit target)
        {
            var buffs = new List<IBuffAddData>();
            foreach (var buffId in buffIds)
            {
                buffs.Add(ContentManager.Instance.GetSpellBuffAddData(buffId));
            }

            ApplyBuff(buffs, owner, target);
        }

        /// <summary>
        /// BuffAddType picks the receiver: Owner gives the buff to the caster, Target to the hit
        /// unit, and Both to each. When the target is the owner, Both applies the buff to the owner
        /// twice. Other types are ignored.
        /// </summary>
        public virtual void ApplyBuff(IEnumerable<IBuffAddData> buffs, IAttackableUnit owner,
            IAttackableUnit target)
        {
            foreach (var buff in buffs)
            {
                if (buff == null)
                {
                    continue;
                }

                switch (buff.BuffAddType)
                {
                    case SpellBuffAddType.Owner:
                        {
                            ApplyBuff(buff, owner, owner);
                            break;
                        }
                    case SpellBuffAddType.Target:
                        {
                            ApplyBuff(buff, owner, target);
                            break;
                        }
                    case SpellBuffAddType.Both:
                        {
                            ApplyBuff(buff, owner, owner);
                            ApplyBuff(buff, owner, target);
                            break;
                        }
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Async void. A positive Delay is in seconds and is converted to milliseconds (0.5 becomes
        /// 500 ms). The parameters are built before the wait, and the buff is applied afterwards
        /// whatever happened to the spell in the meantime.
        /// </summary>
        protected virtual async void ApplyBuff(IBuffAddData buffData, IAttackableUnit from,
            IAttackableUnit target)
        {
            var takeBuffParameters = new TakeBuffParameters(buffData.BuffID, from, target, this);
            if (buffData.Delay > 0)
            {
                await UniTask.Delay(TimeSpan.FromMilliseconds(1000 * buffData.Delay));
            }

            GameplayHelper.TriggerTakeBuffAction(takeBuffParameters);
        }

        #endregion

        #region Sfx
        public virtual void PlaySfx(int playSfxID, Vector3 position, IGameObject target = null)
        {
            // Missing play data is ignored. The sound attaches to target only when the data asks
            // for it; otherwise it plays at position.
            var sfxPlayData = ContentManager.Instance.GetSfxPlayData(playSfxID);
            if (sfxPlayData == null)
            {
                return;
            }

            SfxManager.Instance.PlaySfx(sfxPlayData.SfxID, new SfxPlayParameters()
            {
                AttachGameObject = sfxPlayData.AttachToObject ? target : null,
                Position = position,
                Delay = sfxPlayData.Delay,
                Duration = sfxPlayData.Duration,
                Loop = sfxPlayData.Loop,
                Pitch = sfxPlayData.Pitch,
                Volume = sfxPlayData.Volume
            });
        }
        #endregion

        public virtual float GetCastRange() => SpellData.CastRange;
        #region Dash Event

        public virtual void OnSpellStartDashing(IDashMetadata dashMetadata)
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellStartDashing(dashMetadata);
            }
        }

        /// <summary>
        /// Ends the dash cycle: scripts first, then the finish animation and the cooldown, then an
        /// optional area at the dash target's final position. The area uses the OnCast buff phase
        /// through ApplyDashAoeEffect, so units already hit during the dash are skipped unless
        /// AllowDashHitSameTarget is set.
        /// </summary>
        public virtual void OnSpellStopDashing(IDashMetadata dashMetadata)
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellStopDashing(dashMetadata);
            }

            Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
            Owner.PlayAnimation(SpellData.FinishCastAnimation, SpellData.FinishCastAnimationSpeed);

            StartCooldown();

            if (SpellData.AOEApplyType.HasFlag(SpellAOEApplyType.OnStopDashing))
            {
                var position = SpellData.DashSelfUseOnly ? Owner.Position : castInfo.Target.Position;

                if (SpellHelper.HasAoeVfx(this))
                {
                    PlayVfxs(AoeVfxIds, position, Quaternion.identity, Owner, null, null);
                }

                if (SpellHelper.HasAoeSfx(SpellData))
                {
                    PlaySfx(SpellData.AoeSfxID, position, null);
                }

                if (SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnAOE))
                {
                    var casterPosition = SpellData.DashSelfUseOnly ? Owner.Position : castInfo.Target.Position;
                    ApplyAoe(casterPosition, castInfo.CastDirection, (targets) =>
                    {
                        ApplyDashAoeEffect(castInfo, dashMetadata, targets, null,
                            GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnCast));
                    });
                }
            }
        }
        /// <summary>
        /// Runs while the dash moves. Effects stop once HitCount reaches a non-negative
        /// MaxDashHitCount, but the cap is checked before each area, so one area can overshoot it:
        /// with a cap of 3, HitCount 2 and four units in range, HitCount ends at 6.
        /// </summary>
        public virtual void OnSpellDashing(IDashMetadata dashMetadata)
        {
            foreach (var script in SpellScripts)
            {
                script.OnSpellDashing(dashMetadata);
            }

            if (SpellData.MaxDashHitCount >= 0 && dashMetadata.HitCount >= SpellData.MaxDashHitCount)
            {
                return;
            }

            if (!SpellData.ApplyEffectType.HasFlag(ApplyEffectType.OnDashing))
            {
                return;
            }

            if (SpellData.AOEApplyType.HasFlag(SpellAOEApplyType.WhileDashing))
            {
                var position = SpellData.DashSelfUseOnly ? Owner.Position : castInfo.Target.Position;
                ApplyAoe(position, castInfo.CastDirection, (targets) =>
                {
                    ApplyDashAoeEffect(castInfo, dashMetadata, targets, null,
                        GetListEffectBuffByPhase(castInfo.AffectBuffs, this, ApplyEffectType.OnCast));
                });
            }
        }

        /// <summary>
        /// The dash metadata remembers hit units across calls. A repeat hit is allowed only with
        /// AllowDashHitSameTarget, and every applied hit raises HitCount.
        /// </summary>
        public virtual void ApplyDashAoeEffect(ICastInfo castInfo, IDashMetadata dashMetadata, IEnumerable<IAttackableUnit> targets, ISpellProjectile projectile, IEnumerable<int> buffs)
        {
            foreach (var target in targets)
            {
                if (target == null || ValidateTarget(target) == false)
                {
                    continue;
                }

                if (dashMetadata.ObjectsHit.Contains(target))
                {
                    if (SpellData.AllowDashHitSameTarget == false)
                    {
                        continue;
                    }
                }
                else
                {
                    dashMetadata.ObjectsHit.Add(target);
                }
                dashMetadata.HitCount++;
                ApplyEffect(castInfo, target, projectile, buffs);
            }
        }


        #endregion

        #region List Buff

        /// <summary>
        /// Lazy filter that yields a candidate id once for each phase rule it matches. OnCast draws
        /// on cast buffs, OnChannel on channel buffs, and a projectile hit or arrival, or an area
        /// from a melee owner, on hit buffs. An id counts if it is in the spell's collection or the
        /// data array. So with OnCast|OnAOE for a melee owner, an id in both the cast and hit lists
        /// comes out twice.
        /// </summary>
        public virtual IEnumerable<int> GetListEffectBuffByPhase(IEnumerable<int> buffIds, ISpell spell,
            ApplyEffectType applyEffectType)
        {
            foreach (var buffId in buffIds)
            {
                if (applyEffectType.HasFlag(ApplyEffectType.OnCast) && (spell.CastBuffIds.Contains(buffId) || (spell.SpellData.CastBuffIds?.Contains(buffId) ?? false)))
                {
                    yield return buffId;
                }

                if (applyEffectType.HasFlag(ApplyEffectType.OnChannel) && (spell.ChannelBuffIds.Contains(buffId) || (spell.SpellData.ChannelBuffIds?.Contains(buffId) ?? false)))
                {
                    yield return buffId;
                }
                
                if (((applyEffectType & (ApplyEffectType.OnProjectileReached | ApplyEffectType.OnProjectileHit)) != 0 || (applyEffectType.HasFlag(ApplyEffectType.OnAOE) && spell.Owner.CharData.AttackType == AttackType.Melee)) && (spell.HitBuffIds.Contains(buffId) || (spell.SpellData.HitBuffIds?.Contains(buffId) ?? false)))
                {
                    yield return buffId;
                }
            }
        }

        /// <summary>
        /// Requires all three data arrays to be non-null. Yields cast, then channel, then hit ids,
        /// keeping duplicates.
        /// </summary>
        public virtual IEnumerable<int> GetAllBuffs(ISpellData spellData)
        {
            foreach (var castBuffId in spellData.CastBuffIds)
            {
                yield return castBuffId;
            }

            foreach (var channelBuffId in spellData.ChannelBuffIds)
            {
                yield return channelBuffId;
            }

            foreach (var hitBuffId in spellData.HitBuffIds)
            {
                yield return hitBuffId;
            }
        }

        /// <summary>
        /// Same order over the spell's own collections. Execute uses this form to fill
        /// castInfo.AffectBuffs.
        /// </summary>
        public virtual IEnumerable<int> GetAllBuffs(ISpell spell)
        {
            foreach (var castBuffId in spell.CastBuffIds)
            {
                yield return castBuffId;
            }

            foreach (var channelBuffId in spell.ChannelBuffIds)
            {
                yield return channelBuffId;
            }

            foreach (var hitBuffId in spell.HitBuffIds)
            {
                yield return hitBuffId;
            }
        }

        #endregion

        #region Projectile bounces and ricochet

        public virtual bool CanSpellProjectileBounce(ISpellProjectile projectile)
        {
            // MaxProjectileBounceTime overrides the data limit when set. A limit of -1 means no
            // limit; with a limit of 2, bounce counts 0 and 1 allow another bounce and 2 does not,
            // and any other negative limit forbids bouncing. Permission comes from either the
            // projectile flag or the spell flag.
            int maxBounce = MaxProjectileBounceTime == null
                ? projectile.Data.BounceTimeLimitation
                : MaxProjectileBounceTime.GetValueOrDefault();
            return (projectile.AllowBounce || ProjectileCanBounce) &&
                   ((projectile.BounceTime < maxBounce && maxBounce > -1) || maxBounce == -1);
        }

        public virtual bool CanSpellProjectilePierceWall(ISpellProjectile projectile)
        {
            // Same rules for walls, using WallThroughTime against MaxWallProjectilePierceTime or
            // else ThroughWallTimeLimitation.
            int maxPierce = MaxWallProjectilePierceTime == null
                ? projectile.Data.ThroughWallTimeLimitation
                : MaxWallProjectilePierceTime.GetValueOrDefault();

            return (projectile.AllowPierceWall || ProjectileCanPierceWall) &&
                   ((projectile.WallThroughTime < maxPierce && maxPierce > -1) || maxPierce == -1);
        }

        #endregion

        /// <summary>
        /// Locks or unlocks the owner's other active-slot spells. Unlocking sets them Activated
        /// even if they were Disabled before, and spells that are LockedByDebuff ignore both calls.
        /// </summary>
        protected virtual void LockActiveOtherOwnerSpell(bool shouldLocked)
        {
            foreach ( var spell in Owner.GetActiveSlotSpells())
            {
                if (spell != this)
                {
                    if (shouldLocked)
                    {
                        spell.Lock();
                    }
                    else
                    {
                        spell.Unlock();
                    }
                }
            }
        }

        #region Utils
        /// <summary>
        /// Origin for the range check, target search and direction fallback in Execute. A subclass
        /// can override it to aim from somewhere other than the owner's position.
        /// </summary>
        public virtual Vector3 GetActorPosition() => Owner.Position;
        #endregion

        #region Set Flags
        /// <summary>
        /// The recognized names are toxic, fire, ice and electro; any other name only logs an
        /// error.
        /// </summary>
        public virtual void SetFlag(string flagName, bool value)
        {
            switch (flagName)
            {
                case "toxic":
                    HasToxicEffect = value;
                    return;
                case "fire":
                    HasBurnEffect = value;
                    return;
                case "ice":
                    HasIceEffect = value;
                    return;
                case "electro":
                    HasElectroEffect = value;
                    return;
                default:
                    Debug.LogError("Flag is not handled " + flagName);
                    break;
            }
        }
        #endregion

        #region Add Spell Modifier
        /// <summary>
        /// Bonuses add up across calls and are read at the next damage calculation, which happens
        /// when Execute builds castInfo.
        /// </summary>
        public virtual void AddPhysicDamageBonus(float value)
        {
            PhysicDamageBonusFlat += value;
        }

        public virtual void AddPhysicBaseDamagePercent(float value)
        {
            PhysicBonusDamagePercent += value;
        }
        #endregion

        /// <summary>
        /// Uses GetCastRange, so a subclass's range override shows in the indicator.
        /// </summary>
        public virtual ISpellIndicatorConfig GetSpellIndicatorConfig()
        {
            return new BaseIndicatorConfig(SpellData.SpellIndicatorPath, GetCastRange(), SpellData.AoeConeAngle,
                SpellData.AoeCircleRadius, SpellData.AoeRectSizes);
        }

        #region Condition
        /// <summary>
        /// Status is checked first: Disabled, Locked and LockedByDebuff block the cast. Then
        /// Cooldown blocks, and Reload allows a cast only without ForceFullReload. Every other
        /// state passes, including Casting.
        /// </summary>
        public virtual bool AbleToCast(IAttackableUnit actor)
        {
            switch (Status)
            {
                case SpellStatus.Disabled:
                case SpellStatus.Locked:
                case SpellStatus.LockedByDebuff:
                    return false;
            }

            switch (State)
            {
                case SpellState.Cooldown:
                    return false;
                case SpellState.Reload:
                    return SpellData.ForceFullReload == false;
            }
            return true;
        }

        public virtual bool AbleToExecuteWhenStunned()
        {
            return SpellData.CanExecuteWhenStunned;
        }
        #endregion
    }

}
