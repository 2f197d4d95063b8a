/*
 * Runs a pooled combat character: it holds the stats, buff, status, spell and equipment handlers
 * and drives them each frame while the unit is alive. Spells live in a slot dictionary, and every
 * path that adds a spell moves the normal attack into slot 0 and marks it as using normal-attack
 * damage logic. Incoming damage is taken from virtual HP first, then from real HP, and can lead to
 * Die, which posts events, plays sound, animation and effects, and disables colliders. OnRemoved,
 * Init and Release form the pool lifecycle: removal waits, shrinks the body and releases it to the
 * pool; Release clears buffs, equipment, spells and status; Init resets the death flags for reuse.
 */
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using CombatSystem.Content;
using CombatSystem.Core;
using Helper;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using GameHelper = CombatSystem.GameHelper;
using UnityEngine;
using Sequence = DG.Tweening.Sequence;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Combat character that can be damaged, healed, buffed, cast spells and carry equipment; most
    /// behaviour is handed to the serialized handler components below.
    /// </summary>
    public class AttackableUnit: InGameObject, IAttackableUnit, IEquipmentHolderUnit
    {
        /// <summary>
        /// Source of Stats; the stats must be set up through LoadCharacterStats before damage,
        /// healing or movement speed are read.
        /// </summary>
        [SerializeField] ACharacterStatHandler statHandler;
        [SerializeField] ACharacterBuffHandler buffHandler;
        [SerializeField] ACharacterStatusHandler statusHandler;
        [SerializeField] private SpellCaster   spellCaster;
        [SerializeField] private ASpellVisualizer spellVisualizer;
        [SerializeField] private CharacterHeadUI headUI;
        [SerializeField] bool isVulnerable = false;
        [SerializeField] private Transform weaponHolder;
        /// <summary>
        /// Tween that waits CharData.DelayDeadTime before the shrink starts; killed on a new
        /// removal and on Release so that a stale timer cannot release a reused unit.
        /// </summary>
        private Tween            delayRelease;
        /// <summary>
        /// Tween that shrinks the body into the ground before the pool release; killed in Init so
        /// that a reused unit is not shrunk by an earlier death.
        /// </summary>
        private Tween            shrinkTween;

        /// <summary>
        /// Set once by Die and used as a guard by update, casting, buffs and level-clear handling;
        /// reset only by Init.
        /// </summary>
        public bool IsDead { get; protected set; }
        public bool IsForcedDie { get; set; }
        /// <summary>
        /// When true, ShouldBeDead returns false and Die returns at once, so HP can reach 0 and the
        /// unit stays alive.
        /// </summary>
        public bool IsUndying { get; set; }
        public bool GodMode { get; set; } = false;
        public bool OneShotKill { get; set; } = false;
        public bool UnlimitedSpellBullet { get; set; } = false;
        
        #region Props

        public ICharacterStats Stats => statHandler.CharacterStats;
        public ICharacterNFTSpell CharacterNFTSpell { get; set; }
        public ICharacterBuff CharacterBuff => buffHandler.CharacterBuff;
        public ICharacterStatus Status => statusHandler.CharacterStatus;
        /// <summary>
        /// Spells keyed by slot byte; slot 0 holds the normal attack once one has been added
        /// through any AddSpell overload.
        /// </summary>
        public Dictionary<byte, ISpell> Spells { get; private set; } = new Dictionary<byte, ISpell>();
        public ISpell NormalAttackSpell { get; private set; }
        public ISpell CurrentSpell { get; set; }
        public ICharacterData CharData { get; protected set; }
        public IMonsterData MonsterData { get; protected set; }
        public ISpellCaster SpellCaster => spellCaster;
        public ISpellVisualizer SpellVisualizer => spellVisualizer;
        public ICharacterHeadUI HeadUI => headUI;

        #endregion

        #region Equipments

        public List<IEquipment> Equipments { get; protected set; } = new List<IEquipment>();
        public IEquipment CurrentWeapon { get; protected set; }

        public Transform DefaultWeaponHolder => weaponHolder;
        public Transform DefaultEquipmentHolder => graphicHolder;
        public IAttackableUnit         HolderUnit => this;

        #endregion
        
        #region APIs

        /// <summary>
        /// Spells are locked in every state except Running and WaitForStart. In those two states
        /// they are unlocked only when a GameController exists and its game is not complete. The
        /// Start state also fires the start-of-game trigger on CharacterNFTSpell, so
        /// LoadCharacterData must have run by then.
        /// </summary>
        protected override void OnGameStateChanged(object e)
        {
            base.OnGameStateChanged(e);

            if (CurrentGameState != GameStates.Running && CurrentGameState != GameStates.WaitForStart)
            {
                LockAllSpells();
            }
            else if (GameController.Instance && !GameController.Instance.CompleteGame)
            {
                UnlockAllSpells();
            }

            if (CurrentGameState == GameStates.Start)
            {
                CharacterNFTSpell.TriggerAtStartGame();
            }
        }

        /// <summary>
        /// A dead unit skips both the base handling and the level-cleared trigger of
        /// CharacterNFTSpell.
        /// </summary>
        protected override void OnGameLevelCleared(object obj)
        {
            if (IsDead)
            {
                return;
            }
            base.OnGameLevelCleared(obj);
            CharacterNFTSpell.TriggerAtLevelCleared();
        }

        /// <summary>
        /// Null entries in the dictionary are skipped; UnlockAllSpells below does the same.
        /// </summary>
        protected virtual void LockAllSpells()
        {
            //Lock Spell  
            foreach (var pair in Spells.Values)
            {
                pair?.Lock();
            }
        }

        protected virtual void UnlockAllSpells()
        {
            foreach (var pair in Spells.Values)
            {
                pair?.Unlock();
            }
        }

        /// <summary>
        /// The base update always runs, but the per-component updates stop once the unit is dead.
        /// </summary>
        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);

            if (IsDead)
                return;

            UpdateComponents(deltaTime);
        }

        /// <summary>
        /// Order each frame: spells, equipment, buffs, stats, then the NFT spells, which tick only
        /// while the game state is Running.
        /// </summary>
        protected virtual void UpdateComponents(float deltaTime)
        {
            UpdateSpells(deltaTime);
            UpdateEquipments(deltaTime);
            CharacterBuff?.OnUpdate(deltaTime);
            Stats?.OnUpdate(deltaTime);

            //update CharacterSpell
            if (CurrentGameState == GameStates.Running)
            {
                CharacterNFTSpell.SpellsUpdate(deltaTime);
            }
        }

        protected virtual void UpdateSpells(float deltaTime)
        {
            foreach (var pair in Spells)
            {
                pair.Value?.OnUpdate(deltaTime);
            }
        }

        protected virtual void UpdateEquipments(float deltaTime)
        {
            foreach (var equipment in Equipments)
            {
                equipment.OnUpdate(deltaTime);
            }
        }

        /// <summary>
        /// Keeps the team tag on the head UI in step with the team set by the base class.
        /// </summary>
        public override void SetTeam(TeamId team)
        {
            base.SetTeam(team);
            HeadUI.SetTeamTag(team);
        }

        /// <summary>
        /// A forced move clears any active movement parameters first. Otherwise, while movement
        /// parameters are set (for example during a dash), plain move requests are ignored. Speed
        /// is the Total of the move_spd base stat.
        /// </summary>
        public override void MoveDirection(Vector3 direction, bool force = false)
        {
            if (force)
            {
                MoveController.MovementParameters = null;
            }

            if (MoveController.MovementParameters != null)
            {
                return;
            }

            base.MoveDirection(direction, Stats.GetBaseStat(BaseStatDefinitions.move_spd).Total, force);
        }

        /// <summary>
        /// A forced rotate clears movement parameters and clears rotation parameters only when they
        /// have CancelOnForceRotate set, such as those from ApplySoftLockRotation. Unforced
        /// rotation is ignored while movement faces its own direction or a rotation job is running.
        /// A fixed 25f is passed to the base rotation.
        /// </summary>
        public override void RotateTo(Vector3 angles, bool force = false)
        {
            if (force)
            {
                MoveController.MovementParameters = null;
                MoveController.RotationParameters = MoveController.RotationParameters is { CancelOnForceRotate: true } ? null : MoveController.RotationParameters;
            }

            if (MoveController.MovementParameters is { FaceToDirection: true })
            {
                return;
            }

            if (MoveController.RotationParameters != null)
            {
                return;
            }

            base.RotateTo(angles, 25f, force);
        }

        /// <summary>
        /// Movement also needs the unit to be alive and not under LockMovement or Stun; CanRotate
        /// checks LockRotation instead.
        /// </summary>
        public override bool CanMove()
        {
            return base.CanMove() && !IsDead && !Status.LockMovement.GetValue() && !Status.Stun.GetValue();
        }

        public override bool CanRotate()
        {
            return base.CanRotate() && !IsDead && !Status.LockRotation.GetValue() && !Status.Stun.GetValue();
        }

        /// <summary>
        /// Initializes the stat handler for this unit, then pushes current and max HP plus current
        /// and max virtual HP to the head UI so the bar is right from the start.
        /// </summary>
        public virtual void LoadCharacterStats(ICharacterStatsData characterStats)
        {
            Stats.InitCharacterStats(this, characterStats);
            var hp = Stats.CurrentHealthPoint;
            var maxHp = Stats.GetBaseStat(BaseStatDefinitions.hp).Total;
            var currentVirtualHp = Stats.CurrentHpVirtual;
            var maxVirtualHp = Stats.MaxHpVirtual;
            headUI.OnHPChange(hp, currentVirtualHp, maxHp, maxVirtualHp);
        }

        /// <summary>
        /// Resets status and buffs and turns colliders back on; Die turns colliders off, so a
        /// reused unit needs this before it can be hit again.
        /// </summary>
        public virtual void Initialize()
        {
            statusHandler.InitializeStatus();
            buffHandler.InitializeCharacterBuffs();
            ColliderController.SetAllColliderActive(true);
        }

        /// <summary>
        /// Must run before spells are added: AddSpell and InitializeSpells read
        /// CharData.NormalAttackSpellID, and the game-state, update and damage paths call into the
        /// CharacterNFTSpell created here.
        /// </summary>
        public virtual void LoadCharacterData(ICharacterData characterData)
        {
            CharData = characterData;
            HeadUI.ShowBulletBar(characterData.ShowBulletBar);
            VfxScale = characterData.VfxScale;
            InitNFTSpellData();
        }

        public void LoadMonsterData(IMonsterData monsterData)
        {
            MonsterData = monsterData;
        }

        /// <summary>
        /// A null config is ignored and the head UI keeps its current config.
        /// </summary>
        public virtual void ApplyHUDConfig(IHudConfig config)
        {
            if (config == null)
            {
                return;
            }

            headUI.LoadConfig(config);
        }
        /// <summary>
        /// The damage type is not used; damage is refused only when the IgnoreDamage status is on
        /// or GodMode is set.
        /// </summary>
        public bool CanTakeDamage(DamageType damageType)
        {
            return !Status.IgnoreDamage.GetValue() && !GodMode;
        }

        /// <summary>
        /// A spell can be cast when the unit is alive, the spell is not null, stun does not block
        /// it, and spell.AbleToCast agrees. If a different spell is current, its state decides: for
        /// example, a current spell in Casting with CantCancelWhileCasting set returns false. Any
        /// state other than Channeling, Casting or Dashing allows the new cast.
        /// </summary>
        public virtual bool CanCast(ISpell spell)
        {
            if (IsDead)
                return false;

            if (spell == null)
                return false;

            if (Status.Stun.GetValue() && !spell.AbleToExecuteWhenStunned())
                return false;

            if (!spell.AbleToCast(this))
                return false;

            if (CurrentSpell != null && spell != CurrentSpell)
            {
                return CurrentSpell.State switch
                {
                    SpellState.Channeling => !CurrentSpell.SpellData.CantCancelWhileChanneling,
                    SpellState.Casting => !CurrentSpell.SpellData.CantCancelWhileCasting,
                    SpellState.Dashing => !CurrentSpell.SpellData.CantCancelWhileDashing,
                    _ => true
                };
            }

            return true;
        }

        /// <summary>
        /// Returns a new list each call, with only the spells whose slot type is ActiveSlot;
        /// entries are not null-checked here.
        /// </summary>
        public IEnumerable<ISpell> GetActiveSlotSpells()
        {
            var list = new List<ISpell>();

            foreach (var spell in Spells.Values)
            {
                if (spell.SpellData.SpellSlotType == SpellSlotType.ActiveSlot)
                {
                    list.Add(spell);
                }
            }

            return list;
        }

        public ISpell GetSpellBySlot(byte slot)
        {
            return Spells.TryGetValue(slot, out var spell) ? spell : null;
        }

        /// <summary>
        /// HasSpell runs first as a cheap guard, and the loop then returns the first non-null spell
        /// with a matching ID.
        /// </summary>
        public ISpell GetSpellByID(int spellID)
        {
            if (!HasSpell(spellID))
                return null;

            foreach (var spell in Spells.Values)
            {
                if (spell != null && spell.SpellData.SpellID == spellID)
                {
                    return spell;
                }
            }

            return null;
        }
        
        
        /// <summary>
        /// Two passes: the normal attack spell is added first so it takes the lowest free slot, and
        /// then the others. Example: IDs [5, 2] with normal attack 2 puts 2 in slot 0 and 5 in slot
        /// 1.
        /// </summary>
        public void InitializeSpells(int[] spellIDs)
        {
            foreach (var spellID in spellIDs)
            {
                if (spellID == CharData.NormalAttackSpellID)
                {
                    AddSpell(spellID);
                }
            }

            foreach (var spellID in spellIDs)
            {
                if (spellID != CharData.NormalAttackSpellID)
                {
                    AddSpell(spellID);
                }
            }
        }

        /// <summary>
        /// Adds by ID: duplicates and IDs that SpellCreator cannot build return false. The spell
        /// gets an owner and is activated in the lowest free slot, is moved to slot 0 if it is the
        /// normal attack, and then listeners get CharacterSpellsChange.
        /// </summary>
        public bool AddSpell(int spellID)
        {
            if (HasSpell(spellID))
                return false;

            var spell = CreateSpell(spellID);

            if (spell == null)
                return false;

            int addPos = GetFreeSpellSlot();
            spell.SetOwner(this);
            Spells.Add((byte)addPos, spell);
            spell.Active();

            //Swap normal attack spell to index = 0
            if (spell.SpellData.SpellID == CharData.NormalAttackSpellID || spell.UseNormalAttackDamageLogic)
            {
                var currentSpellIn0 = Spells[0];
                Spells[(byte)addPos] = currentSpellIn0;
                Spells[0] = spell;
                NormalAttackSpell = spell;
                NormalAttackSpell.UseNormalAttackDamageLogic = true;
            }

            APIEventManager.Dispatcher.PostEvent(EventID.CharacterSpellsChange, this);

            return true;
        }

        /// <summary>
        /// Places a spell in an explicit slot; an occupied slot is overwritten only when
        /// allowReplace is true. A replaced spell is not disabled or un-owned here.
        /// </summary>
        public bool AddSpell(byte slot, ISpell spell, bool allowReplace)
        {
            if (spell == null)
                return false;

            if (Spells.ContainsKey(slot) && !allowReplace)
                return false;
            
            spell.SetOwner(this);
            Spells[slot] = spell;
            spell.Active();

            //Swap normal attack spell to index = 0
            if (spell.SpellData.SpellID == CharData.NormalAttackSpellID || spell.UseNormalAttackDamageLogic)
            {
                var currentSpellIn0 = Spells[0];
                Spells[slot]       = currentSpellIn0;
                Spells[0]          = spell;
                NormalAttackSpell  = spell;
                NormalAttackSpell.UseNormalAttackDamageLogic = true;
            }

            APIEventManager.Dispatcher.PostEvent(EventID.CharacterSpellsChange, this);
            return true;
        }

        /// <summary>
        /// Adds a ready-made spell. If a spell with the same ID is present, it fails unless
        /// allowReplace is set, in which case the new instance takes the slot of the first match.
        /// Otherwise it goes to the lowest free slot. Either way the normal-attack swap into slot 0
        /// follows.
        /// </summary>
        public bool AddSpell(ISpell spell, bool allowReplace)
        {
            if (spell == null)
                return false;

            byte addedSlot = 0;
            if (HasSpell(spell.SpellData.SpellID))
            {
                if (!allowReplace)
                {
                    return false;
                }

                spell.SetOwner(this);
                spell.Active();
                foreach (var pair in Spells)
                {
                    if (pair.Value.SpellData.SpellID == spell.SpellData.SpellID)
                    {
                        addedSlot = pair.Key;
                        Spells[pair.Key] = spell;
                        break;
                    }
                }
            }
            else
            {
                spell.SetOwner(this);
                spell.Active();
                addedSlot = GetFreeSpellSlot();
                Spells.Add(addedSlot, spell);
            }


            //Swap normal attack spell to index = 0
            if (spell.SpellData.SpellID == CharData.NormalAttackSpellID || spell.UseNormalAttackDamageLogic)
            {
                var currentSpellIn0   = Spells[0];
                Spells[addedSlot] = currentSpellIn0;
                Spells[0]          = spell;
                NormalAttackSpell  = spell;
                NormalAttackSpell.UseNormalAttackDamageLogic = true;
            }

            APIEventManager.Dispatcher.PostEvent(EventID.CharacterSpellsChange, this);
            return true;
        }

        /// <summary>
        /// Clears the owner of the first spell with this ID, disables it, removes its slot and
        /// posts CharacterSpellsChange; any other spells keep their slots, so gaps can appear and
        /// later be refilled by GetFreeSpellSlot.
        /// </summary>
        public bool RemoveSpell(int spellID)
        {
            if (!HasSpell(spellID))
                return false;

            foreach (var pair in Spells)
            {
                if (pair.Value.SpellData.SpellID == spellID)
                {
                    pair.Value.SetOwner(null);
                    pair.Value.Disable();
                    Spells.Remove(pair.Key);
                    APIEventManager.Dispatcher.PostEvent(EventID.CharacterSpellsChange, this);
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Disables and un-owns every non-null spell before the dictionary is cleared; one
        /// CharacterSpellsChange event is posted even when there were no spells.
        /// </summary>
        public void RemoveAllSpells()
        {
            foreach (var spell in Spells.Values)
            {
                if (spell != null)
                {
                    spell.Disable();
                    spell.SetOwner(null);
                }
            }

            Spells.Clear();

            APIEventManager.Dispatcher.PostEvent(EventID.CharacterSpellsChange, this);
        }

        public bool HasSpell(int spellID)
        {
            foreach (var pair in Spells)
            {
                if (pair.Value!= null && pair.Value.SpellData.SpellID == spellID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks up spell data by ID in ContentManager and builds the spell through SpellCreator
        /// with this unit as the caster.
        /// </summary>
        private ISpell CreateSpell(int spellID)
        {
            var spellData = ContentManager.Instance.GetSpellData(spellID);
            return SpellCreator.CreateSpell(this, spellData, null);
        }

        /// <summary>
        /// Lowest slot key not in use: with keys {0, 1, 3} it returns 2.
        /// </summary>
        private byte GetFreeSpellSlot()
        {
            byte slot = 0;
            while (Spells.ContainsKey(slot))
                slot++;
            return slot;
        }

        /// <summary>
        /// Subtracts the absolute value of the def stat, so a def of -10 also reduces damage by 10:
        /// 50 damage becomes 40. The result can go below zero, for example 5 damage against def 10
        /// gives -5.
        /// </summary>
        public float ResistPhysicDamage(float physicDamage)
        {
            var damageResist = Mathf.Abs(Stats.GetBaseStat(BaseStatDefinitions.def).Total);
            return physicDamage - damageResist;
        }

        /// <summary>
        /// Magic damage passes through unchanged.
        /// </summary>
        public float ResistMagicDamage(float magicDamage)
        {
            return magicDamage;
        }

        /// <summary>
        /// Only PhysicDamage is applied. Missed or blocked hits leave HP alone but still run the
        /// death check, the body-shield check, the GotHurt buff event, the NFT take-damage trigger
        /// and the hit animation.
        /// </summary>
        public async void TakeDamage(IDamageInfo damageInfo)
        {
            var previousHp = Stats.CurrentHealthPoint;
            var damage     = damageInfo.PhysicDamage;
            if (!damageInfo.IsMissed && !damageInfo.IsBlocked)
            {
                // Virtual HP absorbs first. Example: virtual 30 and damage 50 leaves virtual at
                // -20, so damage becomes -20 and both virtual values drop to 0; real HP then loses
                // 20 through Mathf.Abs. With damage 20, virtual falls to 10 and damage becomes 0.
                if (Stats.CurrentHpVirtual > 0)
                {
                    Stats.CurrentHpVirtual -= damage;
                    if (Stats.CurrentHpVirtual < 0)
                    {
                        damage = Stats.CurrentHpVirtual;
                        Stats.CurrentHpVirtual = 0;
                        Stats.MaxHpVirtual = 0;
                    }
                    else
                    {
                        damage = 0;
                    }
                }

                // HP is clamped at 0, and the change event carries both the real and the virtual
                // values so that listeners can redraw both bars.
                Stats.CurrentHealthPoint = Mathf.Max(0, Stats.CurrentHealthPoint - Mathf.Abs(damage));
                var maxHp = Stats.GetBaseStat(BaseStatDefinitions.hp).Total;
                APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange, 
                    new CharacterHpChangeEventData(this, previousHp, Stats.CurrentHealthPoint, maxHp, Stats.CurrentHpVirtual, Stats.MaxHpVirtual));
            }

            // ShouldBeDead is checked before the hurt reactions, so a lethal hit runs Die and
            // skips the GotHurt event, the triggers and the hit animation.
            if (ShouldBeDead())
            {
                Die(new CharacterDieParameters(damageInfo.FromUnit, this));
                return;
            }

            if (damageInfo.Metadata.IsBlockedFromBodyShield)
            {
                DisableBodyShield();
            }
            
            GameplayHelper.TriggerBuffEventProcess(new ProcessBuffEventInfo(this, BuffEventType.GotHurt));
            
            // The damage passed on is the amount after virtual-HP absorption, so it can be 0 or
            // negative.
            object[] values = { damageInfo.FromUnit, damage };
            CharacterNFTSpell.SetTakeDamgeAdditionalData(values);
            CharacterNFTSpell.TriggerAtTakeDamage();
            
            // The hit trigger is reset only after the awaited hit effect, so the animation has
            // time to start; without a feedback component it is reset at once.
            PlayAnimation(AnimationStates.hit.ToString(), 1f);

            if (VisualEffectFeedback != null)
                await VisualEffectFeedback.PlayHitEffectAsync(this);

            AnimationController.ResetTriggerAnimation(AnimationStates.hit.ToString());
        }

        /// <summary>
        /// HP below 1 counts as dead, so fractional HP such as 0.5 kills. IsUndying keeps the unit
        /// alive at any HP.
        /// </summary>
        protected virtual bool ShouldBeDead()
        {
            return Stats.CurrentHealthPoint < 1 && !IsUndying;
        }
        
        /// <summary>
        /// Healing at full HP does nothing and posts no event. Otherwise HP is capped at max: HP 90
        /// of 100 healed by 25 becomes 100.
        /// </summary>
        public void TakeHeal(IHealInfo healInfo)
        {
            var previousHp = Stats.CurrentHealthPoint;
            var maxHp      = Stats.GetBaseStat(BaseStatDefinitions.hp).Total;
            if (previousHp == maxHp)
                return;

            Stats.CurrentHealthPoint = Mathf.Min(maxHp, Stats.CurrentHealthPoint + healInfo.HealAmount);
                APIEventManager.Dispatcher.PostEvent(EventID.CharacterHpChange, 
                    new CharacterHpChangeEventData(this, previousHp, Stats.CurrentHealthPoint, maxHp, Stats.CurrentHpVirtual, Stats.MaxHpVirtual));
        }

        /// <summary>
        /// Buffs are refused after death; the call forwards the buff ID, source, target, spell,
        /// event flag and override duration to the buff handler.
        /// </summary>
        public void TakeBuff(IBuffInfo buffInfo, ISpell spell)
        {
            if (IsDead)
                return;

            CharacterBuff?.AddBuff(buffInfo.BuffID, buffInfo.From, buffInfo.Target, spell, buffInfo.IsEventBuff, buffInfo.OverrideDuration);
        }

        public void EndBuff(int buffId)
        {
            
            if (IsDead)
                return;
            
            CharacterBuff?.EndBuff(buffId);
        }

        /// <summary>
        /// Runs the spell. Spells without normal-attack damage logic fire the CastSkill buff event,
        /// and spells outside the normal attack slot also go through CheckBuffOnCastSpellEvent.
        /// HoldCastingSpell below follows the same steps.
        /// </summary>
        public virtual void Cast(ISpell spell, IAttackableUnit unit, Vector3 direct)
        {
            spell.Execute(unit, direct);

            if (!spell.UseNormalAttackDamageLogic)
            {
                GameplayHelper.TriggerBuffEventProcess(new ProcessBuffEventInfo(this, BuffEventType.CastSkill));
            }

            if (spell.SpellData.SpellSlotType != SpellSlotType.NormalAttackSlot)
            {
                CheckBuffOnCastSpellEvent(spell.SpellData.SpellID);
            }
        }

        public virtual void HoldCastingSpell(ISpell spell, IAttackableUnit unit, Vector3 direct)
        {
            spell.Execute(unit, direct);
            
            if (!spell.UseNormalAttackDamageLogic)
            {
                GameplayHelper.TriggerBuffEventProcess(new ProcessBuffEventInfo(this, BuffEventType.CastSkill));
            }

            if (spell.SpellData.SpellSlotType != SpellSlotType.NormalAttackSlot)
            {
                CheckBuffOnCastSpellEvent(spell.SpellData.SpellID);
            }
        }

        /// <summary>
        /// For each buff tied to the Attack event, a first cookie below 0 matches any spell;
        /// otherwise the cookie must equal this spell ID. Example: a trigger cookie of -1 fires on
        /// every non-normal-attack cast, while 7 fires only for spell 7. The same rule decides when
        /// a buff ends.
        /// </summary>
        protected void CheckBuffOnCastSpellEvent(int spellID)
        {
            if (CharacterBuff == null)
            {
                return;
            }

            var buffList = CharacterBuff.Buffs;
            // Indexed loop over the live buff list, since triggering or ending a buff may act on
            // that list while the loop runs.
            for (int i = 0; i < buffList.Count; i++)
            {
                var buff = buffList[i];
                if (buff.BuffData.TriggerType == BuffEventType.Attack)
                {
                    if (buff.BuffData.TriggerCookies[0] < 0 || buff.BuffData.TriggerCookies[0] == spellID)
                    {
                        buff.Trigger(BuffEventType.Attack);
                    }
                }

                if (buff.BuffData.EndType == BuffEventType.Attack)
                {
                    if (buff.BuffData.EndCookies[0] < 0 || buff.BuffData.EndCookies[0] == spellID)
                    {
                        buff.End(BuffEventType.Attack);
                    }
                }
            }
        }

        /// <summary>
        /// Also sends OnCharacterDie to the buffs before the die sound. The sound uses the SFX play
        /// data for CharData.DieSfxID and attaches to this unit when the data says so.
        /// </summary>
        protected virtual void PlayDieSfx()
        {
            CharacterBuff?.ProcessEvents(BuffEventType.OnCharacterDie, null);
            if (CharacterDataHelper.HasDieSfx(CharData))
            {
                var data = ContentManager.Instance.GetSfxPlayData(CharData.DieSfxID);
                if (data != null)
                {
                    SfxManager.Instance.PlaySfx(data.SfxID, new SfxPlayParameters()
                    {
                        AttachGameObject = data.AttachToObject ? this : null,
                        Delay            = data.Delay,
                        Duration         = data.Duration,
                        Loop             = data.Loop,
                        Pitch            = data.Pitch,
                        Volume           = data.Volume,
                    });
                }
            }
        }

        /// <summary>
        /// IsDead is set before any await, so repeated calls while the death effect plays return at
        /// once. Movement and dash stop and colliders turn off so the body is no longer hit, and
        /// then the die event, sound and animation run. The die VFX spawns only after the awaited
        /// death effect.
        /// </summary>
        public virtual async void Die(ICharacterDieParameter dieParameter)
        {
            if (IsDead || IsUndying)
                return;

            IsDead = true;

            StopMovement();
            StopDashing();
            ColliderController.SetAllColliderActive(false);

            APIEventManager.Dispatcher.PostEvent(EventID.CharacterDie, dieParameter);

            PlayDieSfx();

            // Pauses the stun animation and clears any pending hit trigger so that neither
            // overrides the die animation.
            AnimationController?.PauseBoolAnimation(AnimationStates.stun.ToString(), 1f);
            AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
            PlayAnimation(AnimationStates.die.ToString(), 1f);

            if (VisualEffectFeedback != null)
                await VisualEffectFeedback.PlayDeathEffectAsync(dieParameter);

            if (CharacterDataHelper.HasDieVfx(CharData))
            {
                VfxManager.Instance.VisualizeVfx(CharData.DieVfxID, Position, Quaternion.identity, this);
            }
        }
        public void AddStatModifier(ICharacterStatModifier statModifier)
        {
            Stats?.AddModifier(statModifier);
        }

        public void RemoveStatModifier(ICharacterStatModifier statModifier)
        {
            Stats?.RemoveModifier(statModifier);
        }

        /// <summary>
        /// A dash needs CanMove unless forced; it clears the hit trigger so the dash animation
        /// plays at once.
        /// </summary>
        public void DashToDirection(IDashParameter parameter, bool force = false)
        {
            if (!CanMove() && !force)
            {
                return;
            }

            AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
            PlayAnimation(parameter.Animation, 1f);
            MoveController.DoDashingJob(parameter);
        }

        public void StopDashing()
        {
            MoveController.StopDashing();
        }

        public void CancelCurrentSpell()
        {
            CurrentSpell?.Interrupt();
        }

        /// <summary>
        /// A timed rotation marked CancelOnForceRotate, so a forced RotateTo ends it early.
        /// </summary>
        public void ApplySoftLockRotation(Vector3 angles, float time)
        {
            MoveController.DoForceRotate(new ForceRotationParameter()
            {
                Angles = angles,
                Time = time,
                CancelOnForceRotate = true
            });
        }

        #endregion

        #region OVERRIDES

        /// <summary>
        /// Kills both tweens first so that repeated removals do not stack. An intermediate removal
        /// goes back to the pool at once; otherwise the body stays for CharData.DelayDeadTime,
        /// sinks over 3 seconds and then goes back to the pool.
        /// </summary>
        public override void OnRemoved(bool intermediate = false)
        {
            delayRelease?.Kill();
            shrinkTween?.Kill();
            
            if (intermediate)
            {
                PoolRelease();
                return;
            }
            
            delayRelease = GameHelper.DelayAction(CharData.DelayDeadTime, () =>
            {
                shrinkTween = ShrinkToGround(3f).OnComplete(() => PoolRelease());
            }, true);
        }
        
        /// <summary>
        /// Pooled units are reused, so the death and vulnerability flags are reset, the head UI is
        /// shown again and any pending shrink is stopped before the base init.
        /// </summary>
        public override void Init(Vector3 position, Quaternion rotation, object additionalData)
        {
            IsDead = false;
            IsForcedDie = false;
            isVulnerable = false;
            IsUndying = false;
            HeadUI.Show();
            shrinkTween?.Kill();
            base.Init(position, rotation, additionalData);
        }

        /// <summary>
        /// Tears down in order: buffs, the current spell, spell visuals, equipment, then spells,
        /// and status last. Equipment comes before RemoveAllSpells because unequipping removes the
        /// weapon spells by ID.
        /// </summary>
        public override void Release(bool shouldDestroy = false)
        {
            base.Release(shouldDestroy);
            delayRelease?.Kill();

            buffHandler.Clear();
            CurrentSpell = null;
            SpellVisualizer?.Clear();
            UnEquipAllEquipments();
            RemoveAllSpells();
            Status?.Clear();
        }
        #endregion

        #region Equipments
        /// <summary>
        /// Null is ignored. A weapon becomes CurrentWeapon, and a later weapon replaces it without
        /// unequipping the first. A primary spell is added with replacement and becomes the normal
        /// attack with full ammo, and the head UI bullet bar is refreshed; an optional spell is
        /// added as well.
        /// </summary>
        public void EquipEquipment(IEquipment equipment)
        {
            if (equipment == null)
            {
                return;
            }

            equipment.Equip(this);
            Equipments.Add(equipment);

            if (equipment.EquipmentData.EquipmentType == EquipmentType.Weapon)
            {
                CurrentWeapon = equipment;
            }

            if (EquipmentDataHelper.HasPrimarySpell(equipment.EquipmentData))
            {
                AddSpell(equipment.PrimarySpell, true);

                NormalAttackSpell                            = equipment.PrimarySpell;
                NormalAttackSpell.CurrentAmmo                = NormalAttackSpell.SpellData.MaxAmmoCount;
                headUI.OnBulletChange(equipment.PrimarySpell.CurrentAmmo, equipment.PrimarySpell.SpellData.MaxAmmoCount, false);
            }

            if (EquipmentDataHelper.HasOptionalSpell(equipment.EquipmentData))
            {
                AddSpell(equipment.OptionalSpell, true);
            }
        }

        /// <summary>
        /// Reverses EquipEquipment: it clears CurrentWeapon for weapons, removes the item, lets it
        /// detach from this unit, and removes its spells by ID, then refreshes the bullet bar with
        /// that spell's ammo.
        /// </summary>
        public void UnEquipEquipment(IEquipment equipment)
        {
            if (equipment == null)
            {
                return;
            }

            if (equipment.EquipmentData.EquipmentType == EquipmentType.Weapon)
            {
                CurrentWeapon = null;
            }

            Equipments.Remove(equipment);
            equipment.UnEquip(this);
            
            if (EquipmentDataHelper.HasPrimarySpell(equipment.EquipmentData))
            {
                RemoveSpell(equipment.PrimarySpell.SpellData.SpellID);
                headUI.OnBulletChange(equipment.PrimarySpell.CurrentAmmo, equipment.PrimarySpell.SpellData.MaxAmmoCount, false);
            }
            
            if (EquipmentDataHelper.HasOptionalSpell(equipment.EquipmentData))
            {
                RemoveSpell(equipment.OptionalSpell.SpellData.SpellID);
            }
        }

        /// <summary>
        /// A blank name or an unknown bone falls back to the serialized weapon holder;
        /// GetEquipmentHolder falls back to the graphic holder instead.
        /// </summary>
        public virtual Transform GetWeaponHolder(string boneName)
        {
            if (string.IsNullOrEmpty(boneName) || string.IsNullOrWhiteSpace(boneName))
            {
                return DefaultWeaponHolder;
            }

            Transform bone = FindBone(boneName);
            if (bone == null)
            {
                return DefaultWeaponHolder;
            }

            return bone;
        }

        public Transform GetEquipmentHolder(string boneName)
        {
            if (string.IsNullOrEmpty(boneName) || string.IsNullOrWhiteSpace(boneName))
            {
                return DefaultEquipmentHolder;
            }

            Transform bone = FindBone(boneName);
            if (bone == null)
            {
                return DefaultEquipmentHolder;
            }

            return bone;
        }
        
        /// <summary>
        /// Iterates a copy because UnEquipEquipment removes items from Equipments during the loop.
        /// </summary>
        public void UnEquipAllEquipments()
        {
            foreach (var equipment in Equipments.Select(e => e).ToList())
            {
                UnEquipEquipment(equipment);
            }
            
            Equipments.Clear();
        }

        #endregion

        #region Helper

        /// <summary>
        /// Spawn effect: the behavior tree is turned off and the unit hidden at zero scale, one VFX
        /// plays, and after 300 ms the unit scales up over 0.2 s with a second VFX. The AI comes
        /// back on 200 ms later, so it does not act while the unit is appearing.
        /// </summary>
        public override async void Appear(Vector3 pos, Quaternion rotate)
        {
            BehaviorTree bt = GetComponent<BehaviorTree>();
            if (bt != null)
            {
                bt.DisableBehavior();
            }
            
            transform.localScale = Vector3.zero;
            
            var vfxManager = VfxManager.Instance;
            vfxManager.VisualizeVfx(109, pos, rotate);
            
            await UniTask.Delay(300);
            
            transform.DOScale(Vector3.one, 0.2f);
            vfxManager.VisualizeVfx(108, pos, rotate);
            
            await UniTask.Delay(200);
            if (bt != null)
            {
                bt.enabled = true;
                bt.EnableBehavior();
            }
        }
        
        /// <summary>
        /// Turning the behavior tree off also stops movement, so the unit does not keep moving from
        /// its last AI order.
        /// </summary>
        public void ActiveBehaviorTree(bool isActive)
        {
            var behaviorTree = GetComponent<BehaviorTree>();
            if (behaviorTree == null)
                return;
            
            if (isActive)
            {
                behaviorTree.EnableBehavior();
            }
            else
            {
                behaviorTree.DisableBehavior();
                StopMovement();
            }
        }

        public const int SKILL_BODY_SHIELD_ID = 19;
        
        /// <summary>
        /// Interrupts the spell with SKILL_BODY_SHIELD_ID, if present; TakeDamage calls this when a
        /// hit was blocked by the body shield.
        /// </summary>
        public void DisableBodyShield()
        {
            if (HasSpell(SKILL_BODY_SHIELD_ID))
            {
                Debug.Log("disable body shield");
                GetSpellByID(SKILL_BODY_SHIELD_ID).Interrupt();
            }
        }
        /// <summary>
        /// Champions get spell ID 8 in their NFT spell list, and other character types get an empty
        /// list. Any earlier CharacterNFTSpell instance is replaced.
        /// </summary>
        private void InitNFTSpellData()
        {
            List<int> nftSpellList = new List<int>();
            if (CharData.CharacterType == CharacterType.Champion)
            {
                nftSpellList.Add(8);
            }
            
            CharacterNFTSpell = new CharacterNFTSpell(this, nftSpellList);
        }
        
        #endregion
    }
}
